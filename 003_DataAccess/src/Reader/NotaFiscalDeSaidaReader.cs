/*
 * Reads outgoing invoices (notas fiscais de saída) from the database and assembles them into DTOs
 * together with their child records. Private query properties project each child table into a DTO
 * as a deferred query. The public lookups filter those queries by note id and attach the results
 * to each note and to each of its items. Related data such as operation nature, delivery location,
 * IBS/CBS values and contract descriptions comes from other readers. Smaller methods return stored
 * XML files, the highest invoice number of a state registration, and the revenue account last used
 * with a CFOP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.DTO.IbsCbsIsDTO;
using static DataTransfer.DTO.NotaFiscalDeSaidaDTO;
using DataTransfer.Proxy;
using Domain.Vendas;
using Infra.TypeExtension;
using Newtonsoft.Json;

namespace DataAccess.Reader
{
    public partial class NotaFiscalDeSaidaReader : BasicReader
    {
        #region Queries

        /// <summary>
        /// Inner-joins each appropriation to its invoice item and to its sales contract. The item
        /// supplies IdNota so callers can filter by note, and the contract supplies its number. An
        /// appropriation whose item or contract row is missing is dropped from the result.
        /// </summary>
        private IQueryable<ApropriacaoAContratoDTO> QueryApropriacoesAContratos
        {
            get
            {
                // Every access builds a fresh deferred query from Db. Nothing runs until a caller
                // filters and materializes it, so the Where clauses added by callers reach the
                // database.
                return
                    from apropriacao in
                        Db.GetTable<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>()
                    join itemDeNota in Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>()
                        on apropriacao.IdItemDeNota equals itemDeNota.Id
                    join contrato in Db.GetTable<ContratoDeVendaDeGraosEntity>()
                        on apropriacao.IdContrato equals contrato.Id
                    select
                        new ApropriacaoAContratoDTO
                        {
                            Id = apropriacao.Id,
                            IdNota = itemDeNota.IdNota,
                            IdItemDeNota = apropriacao.IdItemDeNota,
                            IdContrato = apropriacao.IdContrato,
                            NumeroDoContrato = contrato.Numero,
                            Quantidade = apropriacao.Quantidade,
                            ValorTotal = apropriacao.ValorTotal,
                            ValorLiquido = apropriacao.ValorLiquido
                        }
                        ;
            }
        }

        /// <summary>
        /// Plain projection of the volume table; callers add the note filter and the ordering.
        /// </summary>
        private IQueryable<VolumeDTO> QueryVolumes
        {
            get
            {
                return
                    from volume in Db.GetTable<VolumeDeNotaFiscalDeSaidaEntity>()
                    select new VolumeDTO
                    {
                        Especie = volume.Especie,
                        Id = volume.Id,
                        IdNota = volume.IdNota,
                        PesoBruto = volume.PesoBruto,
                        PesoLiquido = volume.PesoLiquido,
                        Quantidade = volume.Quantidade
                    }
                    ;
            }
        }

        /// <summary>
        /// Projection of invoice events, including the stored XML of each event, so materializing
        /// this query loads that XML too.
        /// </summary>
        private IQueryable<EventoDTO> QueryEventos
        {
            get
            {
                return
                    from evento in Db.GetTable<EventoNotaFiscalDeSaidaEntity>()
                    select new EventoDTO
                    {
                        Id = evento.Id,
                        IdNota = evento.IdNota,
                        ArquivoXml = evento.ArquivoXml,
                        CodigoSituacao = evento.CodigoSituacao,
                        DataEHora = evento.DataEHora,
                        NomeEvento = evento.NomeEvento,
                        NumeroProtocolo = evento.NumeroProtocolo,
                        TipoDeEvento = evento.TipoDeEvento
                    }
                    ;
            }
        }

        /// <summary>
        /// Projection of the access keys of the invoices this note references.
        /// </summary>
        private IQueryable<NotaReferenciadaDTO> QueryNotasReferenciadas
        {
            get
            {
                return
                    from nota in Db.GetTable<NotaFiscalDeSaidaReferenciadaEntity>()
                    select new NotaReferenciadaDTO
                    {
                        Id = nota.Id,
                        IdNota = nota.IdNota,
                        ChaveDeAcesso = nota.ChaveDeAcesso
                    }
                    ;
            }
        }

        /// <summary>
        /// Projection of withholdings, each carrying the debit account it is charged to.
        /// </summary>
        private IQueryable<RetencaoDTO> QueryRetencoes
        {
            get
            {
                return
                    from retencao in Db.GetTable<RetencaoEmNotaFiscalDeSaidaEntity>()
                    select new RetencaoDTO
                    {
                        Id = retencao.Id,
                        IdContaDebito = retencao.IdContaDebito,
                        IdNota = retencao.IdNota,
                        NomeDaRetencao = retencao.NomeDaRetencao,
                        Percentagem = retencao.Percentagem,
                        Valor = retencao.Valor
                    }
                    ;
            }
        }

        
        #endregion Queries

        /// <summary>
        /// Batch load: the notes and each kind of child row are read with one query per kind for
        /// the whole id set, and are then matched in memory instead of being queried note by note.
        /// idsNotas is enumerated once per query, so a lazy sequence is re-run each time.
        /// </summary>
        public List<NotaFiscalDeSaidaDTO> Lista(IEnumerable<int> idsNotas)
        {
            // Materialized now because the loop below mutates these DTOs and the nature lookup
            // needs their ids.
            var notas = QueryNotas.Where(n => idsNotas.Contains(n.Id)).OrderBy(n => n.DataDeEmissao).ThenBy(n => n.NumeroNotaFiscal).ToList();
            var itens = QueryItens
                .Where(i => idsNotas.Contains(i.IdNota))
                .OrderBy(i => i.Id)
                .ToLookup(i => i.IdNota);
            // Grouped by item id rather than note id because origin fields belong to items;
            // rateios below are grouped the same way.
            var lavouras = QueryLavourasDeOrigem
                .Where(l => idsNotas.Contains(l.IdNota))
                .OrderBy(l => l.Id)
                .ToLookup(l => l.IdItemDeNota);
            var rateios = QueryApropriacoesAContratos
                .Where(a => idsNotas.Contains(a.IdNota))
                .OrderBy(a => a.Id)
                .ToLookup(a => a.IdItemDeNota);
            // Installments are ordered by due date rather than by Id, so each note's list comes
            // out in payment order.
            var duplicatas = QueryDuplicatas
                .Where(d => idsNotas.Contains(d.IdNota))
                .OrderBy(d => d.DataVencimento)
                .ToLookup(d => d.IdNota);
            var volumes = QueryVolumes
                .Where(v => idsNotas.Contains(v.IdNota))
                .OrderBy(v => v.Id)
                .ToLookup(v => v.IdNota);
            var eventos = QueryEventos
                .Where(v => idsNotas.Contains(v.IdNota))
                .OrderBy(v => v.Id)
                .ToLookup(v => v.IdNota);
            var notasReferenciadas = QueryNotasReferenciadas
                .Where(v => idsNotas.Contains(v.IdNota))
                .OrderBy(v => v.Id)
                .ToLookup(v => v.IdNota);
            var retencoes = QueryRetencoes
                .Where(r => idsNotas.Contains(r.IdNota))
                .OrderBy(r => r.Id)
                .ToLookup(r => r.IdNota);
            // Distinct keeps repeated natures out of the batch read that follows.
            var idsNaturezasDeOperacao = notas.Select(n => n.IdNaturezaDeOperacao).Distinct();
            // ToDictionary throws if the nature reader returns two entries with the same Id.
            var naturezasDeOperacao = new NaturezaDeOperacaoReader().Lista(idsNaturezasDeOperacao)
                .ToDictionary(n => n.Id);
            foreach (var nota in notas)
            {
                // An ILookup indexer returns an empty sequence for a missing key, so a note with
                // no rows of a kind gets an empty list rather than null.
                nota.Itens = itens[nota.Id].ToList();
                nota.Duplicatas = duplicatas[nota.Id].ToList();
                nota.Volumes = volumes[nota.Id].ToList();
                nota.Eventos = eventos[nota.Id].ToList(); 
                nota.NotasReferenciadas = notasReferenciadas[nota.Id].ToList();
                nota.Retencoes = retencoes[nota.Id].ToList();

                // A nature id absent from the batch leaves the property null instead of throwing.
                nota.NaturezaDeOperacao = naturezasDeOperacao.ContainsKey(nota.IdNaturezaDeOperacao)
                    ? naturezasDeOperacao[nota.IdNaturezaDeOperacao]
                    : null;

                // Only the IBS/CBS data is fetched per item, one reader call each, so a call to
                // Lista with N items across all notes makes N such calls. This method does not
                // fill delivery location, agricultural data or contract descriptions; those are
                // set by Consulta(int).
                foreach (var item in nota.Itens)
                {
                    // The string names the kind of record that the IBS/CBS rows are attached to.
                    // The same literal is used in every lookup here.
                    var ibsCbs = new IbsCbsReader().Consulta("Item de NFe", item.Id);
                    // IbsCbsIs is set only when data exists; otherwise it keeps whatever value the
                    // DTO was created with.
                    if (ibsCbs != null)
                    {
                        item.IbsCbsIs = new IbsCbsIsDTO { IbsCbs = ibsCbs };
                    }

                    item.LavourasDeOrigem = lavouras[item.Id].ToList();
                    item.ApropriacoesAContratos = rateios[item.Id].ToList();
                }
            }
            return notas;
        }

        /// <summary>
        /// Single-note load by id, and the most complete of the lookups: besides the child rows it
        /// fills the delivery location, the deserialized agricultural data and the contract
        /// descriptions. It returns null when no note has this id.
        /// </summary>
        public NotaFiscalDeSaidaDTO Consulta(int idNota)
        {
            var nota = QueryNotas.FirstOrDefault(n => n.Id == idNota);
            if (nota == null)
            {
                return null;
            }
            // These stay deferred queries and run when ToList is called below, one round trip
            // each.
            var itens = QueryItens.Where(i => i.IdNota == nota.Id).OrderBy(i => i.Id);
            var duplicatas = QueryDuplicatas.Where(d => d.IdNota == nota.Id).OrderBy(d => d.DataVencimento);
            var volumes = QueryVolumes.Where(v => v.IdNota == nota.Id).OrderBy(v => v.Id);
            var eventos = QueryEventos.Where(v => v.IdNota == nota.Id).OrderBy(v => v.Id);
            var notasReferenciadas = QueryNotasReferenciadas.Where(v => v.IdNota == nota.Id).OrderBy(v => v.Id);
            var retencoes = QueryRetencoes.Where(r => r.IdNota == nota.Id).OrderBy(r => r.Id);
            // Unlike the other child queries, no OrderBy is applied here, so the order of each
            // item's origins is whatever the database returns.
            var lavouras = QueryLavourasDeOrigem
                .Where(l => l.IdNota == idNota)
                .ToLookup(l => l.IdItemDeNota);

            var rateios = QueryApropriacoesAContratos
                .Where(a => a.IdNota == idNota)
                .OrderBy(a => a.Id)
                .ToLookup(a => a.IdItemDeNota);
            // The client/supplier reader is called only when a delivery location id is stored.
            nota.LocalDeEntrega = nota.IdLocalDeEntrega == null
                ? null
                : new ClienteFornecedorReader().ConsultaClienteFornecedor(nota.IdLocalDeEntrega.Value);
            nota.Itens = itens.ToList();
            nota.Duplicatas = duplicatas.ToList();
            nota.Volumes = volumes.ToList();
            nota.Eventos = eventos.ToList();
            nota.NotasReferenciadas = notasReferenciadas.ToList();
            nota.Retencoes = retencoes.ToList();
            // The agricultural data is stored as JSON of the business object. It is deserialized
            // into that type and converted with ToDTO, and a null column yields null.
            nota.DadosAgropecuarios = nota.DadosAgropecuariosSerializados == null
                ? null
                : JsonConvert.DeserializeObject<NotaFiscalDeSaidaBO.DadosAgropecuariosNFeBO>(nota.DadosAgropecuariosSerializados)
                    .ToDTO();

            // One nature lookup for the one note, where Lista batches them.
            nota.NaturezaDeOperacao = new NaturezaDeOperacaoReader().Consulta(nota.IdNaturezaDeOperacao);
            foreach (var item in nota.Itens)
            {
                var ibsCbs = new IbsCbsReader().Consulta("Item de NFe", item.Id);
                if (ibsCbs != null)
                {
                    item.IbsCbsIs = new IbsCbsIsDTO { IbsCbs = ibsCbs };
                }
                item.LavourasDeOrigem = lavouras[item.Id].ToList();
                item.ApropriacoesAContratos = rateios[item.Id].ToList();
            }

            // Gathers the contract ids of every appropriation on every item. Distinct means a
            // contract shared by two items is fetched once, and the reader is skipped entirely
            // when there are none.
            var idsContratos = nota.Itens.SelectMany(i => i.ApropriacoesAContratos).Select(a => a.IdContrato).Distinct().ToList();
            if (idsContratos.Any())
            {
                // ToDictionary throws if the contract reader returns two contracts with the same
                // IdContrato.
                var contratos = new ContratoDeVendaDeGraosReader().ListaContratos(idsContratos)
                                   .ToDictionary(c => c.IdContrato);
                foreach (var apropriacao in nota.Itens.SelectMany(i => i.ApropriacoesAContratos))
                {
                    // An appropriation whose contract is not returned keeps DescricaoDoContrato
                    // unset instead of failing.
                    if (contratos.ContainsKey(apropriacao.IdContrato))
                    {
                        apropriacao.DescricaoDoContrato = contratos[apropriacao.IdContrato].Descricao;
                    }
                }
            }
            return nota;
        }

        /// <summary>
        /// A note matches either by access key or by the company, number and series triple. Either
        /// test alone is enough. The key test applies only when both the argument and the stored
        /// key are non-null, so a null key falls back to the triple. This method does not fill the
        /// delivery location or contract descriptions.
        /// </summary>
        public NotaFiscalDeSaidaDTO Consulta(string chaveDeAcesso, int idEmpresa, string numeroDaNota, string serieDaNota)
        {
            var notaQuery =
                QueryNotas.Where(
                    n =>
                        ((chaveDeAcesso != null && n.ChaveDeAcesso != null && n.ChaveDeAcesso == chaveDeAcesso) ||
                         (n.IdEmpresa == idEmpresa && n.NumeroNotaFiscal == numeroDaNota &&
                          n.SerieNotaFiscal == serieDaNota)));                     
            // No ordering precedes FirstOrDefault, so if one row matches by key and another by
            // number, which one is returned depends on the database.
            var nota = notaQuery.FirstOrDefault();
            
            if (nota == null)
            {
                return null;
            }
            var itens = QueryItens.Where(i => i.IdNota == nota.Id).OrderBy(i => i.Id);
            var duplicatas = QueryDuplicatas.Where(d => d.IdNota == nota.Id).OrderBy(d => d.DataVencimento);
            var volumes = QueryVolumes.Where(v => v.IdNota == nota.Id).OrderBy(v => v.Id);
            var eventos = QueryEventos.Where(v => v.IdNota == nota.Id).OrderBy(v => v.Id);
            var notasReferenciadas = QueryNotasReferenciadas.Where(v => v.IdNota == nota.Id).OrderBy(v => v.Id);
            var retencoes = QueryRetencoes.Where(r => r.IdNota == nota.Id).OrderBy(r => r.Id);
            // As in Consulta(int), origins are not ordered.
            var lavouras = QueryLavourasDeOrigem
                .Where(l => l.IdNota == nota.Id)
                .ToLookup(l => l.IdItemDeNota);
            var rateios = QueryApropriacoesAContratos
                .Where(a => a.IdNota == nota.Id)
                .OrderBy(a => a.Id)
                .ToLookup(a => a.IdItemDeNota);

            nota.Itens = itens.ToList();
            nota.Duplicatas = duplicatas.ToList();
            nota.Volumes = volumes.ToList();
            nota.Eventos = eventos.ToList();                                                                     
            nota.NotasReferenciadas = notasReferenciadas.ToList();
            nota.Retencoes = retencoes.ToList();
            // Same JSON round trip as in Consulta(int): a null column gives null agricultural
            // data.
            nota.DadosAgropecuarios = nota.DadosAgropecuariosSerializados == null
                ? null
                : JsonConvert.DeserializeObject<NotaFiscalDeSaidaBO.DadosAgropecuariosNFeBO>(nota.DadosAgropecuariosSerializados)
                    .ToDTO();

            nota.NaturezaDeOperacao = new NaturezaDeOperacaoReader().Consulta(nota.IdNaturezaDeOperacao);
            foreach (var item in nota.Itens)
            {
                var ibsCbs = new IbsCbsReader().Consulta("Item de NFe", item.Id);
                if (ibsCbs != null)
                {
                    item.IbsCbsIs = new IbsCbsIsDTO { IbsCbs = ibsCbs };
                }
                item.LavourasDeOrigem = lavouras[item.Id].ToList();
                item.ApropriacoesAContratos = rateios[item.Id].ToList();
            }

            return nota;

        }

        /// <summary>
        /// Finds the note carrying a given SEFAZ receipt number and loads the same child data as
        /// the key/number lookup. It returns null when no note has it.
        /// </summary>
        public NotaFiscalDeSaidaDTO Consulta(string numeroReciboSefaz)
        {
            // A null receipt is rejected up front with an exception instead of being sent into the
            // comparison below.
            if(numeroReciboSefaz==null){
                throw new Exception("Número do recibo da Sefaz não informado!");
            }
            // FirstOrDefault with no ordering: if several notes shared a receipt number, the row
            // picked depends on the database.
            var nota = QueryNotas.FirstOrDefault(n => n.NumeroReciboSefaz == numeroReciboSefaz);
            
            if (nota == null)
            {
                return null;
            }
            var itens = QueryItens.Where(i => i.IdNota == nota.Id).OrderBy(i => i.Id);
            var duplicatas = QueryDuplicatas.Where(d => d.IdNota == nota.Id).OrderBy(d => d.DataVencimento);
            var volumes = QueryVolumes.Where(v => v.IdNota == nota.Id).OrderBy(v => v.Id);
            var eventos = QueryEventos.Where(v => v.IdNota == nota.Id).OrderBy(v => v.Id);
            var notasReferenciadas = QueryNotasReferenciadas.Where(v => v.IdNota == nota.Id).OrderBy(v => v.Id);
            var retencoes = QueryRetencoes.Where(r => r.IdNota == nota.Id).OrderBy(r => r.Id);
            var lavouras = QueryLavourasDeOrigem
                .Where(l => l.IdNota == nota.Id)
                .ToLookup(l => l.IdItemDeNota);
            var rateios = QueryApropriacoesAContratos
                .Where(a => a.IdNota == nota.Id)
                .OrderBy(a => a.Id)
                .ToLookup(a => a.IdItemDeNota);

            nota.Itens = itens.ToList();
            nota.Duplicatas = duplicatas.ToList();
            nota.Volumes = volumes.ToList();
            nota.Eventos = eventos.ToList();
            nota.NotasReferenciadas = notasReferenciadas.ToList();
            nota.Retencoes = retencoes.ToList();
            // Agricultural data is deserialized exactly as in the other single-note lookups.
            nota.DadosAgropecuarios = nota.DadosAgropecuariosSerializados == null
                ? null
                : JsonConvert.DeserializeObject<NotaFiscalDeSaidaBO.DadosAgropecuariosNFeBO>(nota.DadosAgropecuariosSerializados)
                    .ToDTO();

            nota.NaturezaDeOperacao = new NaturezaDeOperacaoReader().Consulta(nota.IdNaturezaDeOperacao);
            foreach (var item in nota.Itens)
            {
                var ibsCbs = new IbsCbsReader().Consulta("Item de NFe", item.Id);
                if (ibsCbs != null)
                {
                    item.IbsCbsIs = new IbsCbsIsDTO { IbsCbs = ibsCbs };
                }
                item.LavourasDeOrigem = lavouras[item.Id].ToList();
                item.ApropriacoesAContratos = rateios[item.Id].ToList();
            }

            return nota;
        }

        /// <summary>
        /// Only the XML column is selected, so the rest of the row is not loaded. The result is
        /// null when the id does not exist, and also when the stored XML is null.
        /// </summary>
        public string ConsultaArquivoXml(int idNota)
        {
            return
                Db.GetTable<NotaFiscalDeSaidaEntity>()
                    .Where(nota => nota.Id == idNota)
                    .Select(nota => nota.ArquivoXml)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Returns one entry per existing id, with no ordering, and ids without a note are simply
        /// absent. The access key travels with each file so callers can tell the files apart
        /// without loading the notes.
        /// </summary>
        public ArquivosXmlDeNotasFiscaisDeSaidaDTO ListArquivosXml(IEnumerable<int> idsNotas)
        {
            var query =
                from nota in Db.GetTable<NotaFiscalDeSaidaEntity>()
                where idsNotas.Contains(nota.Id)
                select
                    new ArquivosXmlDeNotasFiscaisDeSaidaDTO.Nota
                    {
                        ArquivoXml = nota.ArquivoXml,
                        ChaveDeAcesso = nota.ChaveDeAcesso,
                        IdNota = nota.Id
                    };

            return new ArquivosXmlDeNotasFiscaisDeSaidaDTO { Notas = query.ToList() };
        }

        /// <summary>
        /// The invoice number is stored as text, so the values are brought into memory with
        /// AsEnumerable, converted with ToInt and compared as integers. For example, with "9" and
        /// "10" stored, a text comparison would give "9", while this gives 10.
        /// </summary>
        public int ConsultaUltimoNumeroNF(int idInscricaoEstadual)
        {
            var numeroNotas = Db.GetTable<NotaFiscalDeSaidaEntity>()
                .Where(n => n.IdInscricaoEstadual == idInscricaoEstadual)
                .Select(n => n.NumeroNotaFiscal);

            // Max on an empty sequence throws, so an inscription with no notes falls into the
            // catch and returns 0. Any exception raised while converting or enumerating also
            // returns 0.
            try
            {
                return numeroNotas.AsEnumerable().Select(n => n.ToInt()).Max();
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Looks for the revenue account most recently used on outgoing items with this CFOP. Items
        /// without an account are excluded. The rows are grouped by account and keep the latest
        /// emission day of each. The groups are then ordered newest first and the first account id
        /// is taken.
        /// </summary>
        public int? ConsultaUltimaClassificacaoContabilDoCfop(int idCfop)
        {
            // Emission dates are cut to their Date part, so uses on the same day count as equally
            // recent whatever their time.
            var agrupado =
                from item in Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>()
                join nota in Db.GetTable<NotaFiscalDeSaidaEntity>() on item.IdNota equals nota.Id
                where item.CfopSaida == idCfop && item.IdContaDeReceita != null
                group new { item.IdContaDeReceita.Value, DataDeEmissao = nota.DataDeEmissao.Date }
                    by item.IdContaDeReceita
                into grupo
                select new
                {
                    // The grouping key is the nullable account id. The where clause has already
                    // excluded nulls, so .Value is read here.
                    IdContaDeReceita = grupo.Key.Value,
                    DataDeEmissao = grupo.Max(i => i.DataDeEmissao)
                };

            // Example: account 7 last used on an earlier day and account 9 on a later day; 9 is
            // returned. If two accounts share the latest day, the order between them is not
            // defined, so either may be returned.
            return agrupado.OrderByDescending(item => item.DataDeEmissao)
                           .Select(item => item.IdContaDeReceita)
                           .FirstOrDefault();
        }
    }
}
