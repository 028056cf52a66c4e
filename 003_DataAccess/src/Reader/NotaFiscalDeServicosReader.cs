/*
 * Builds service invoice DTOs (notas fiscais de serviços) from the database and attaches each
 * invoice's items, revenues, taxes, reimbursements and, in some paths, IBS/CBS data. Each public
 * listing method follows the same path. It first materialises the matching invoices. It then runs
 * one query per child type filtered by the invoice ids and groups the rows by IdNota into lookups.
 * Finally it assigns each invoice its groups and turns the reimbursements' JSON columns into
 * objects. The private ids helper splits long id lists into chunks of 2000 for the methods that
 * query in batches.
 */
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.DTO.IbsCbsIsDTO;
using Domain.entity;
using Domain.vo;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Linq;

namespace DataAccess.Reader {
    /// <summary>
    /// Reads through Db and through the QueryNotas, QueryItens and QueryReceitas queries, which
    /// this class uses but does not declare.
    /// </summary>
    public class NotaFiscalDeServicosReader : BasicReader {
        /// <summary>
        /// Composable query that joins each per-invoice tax row to its tax master record, so
        /// callers can add a Where on IdNota before anything runs.
        /// </summary>
        public IQueryable<NotaFiscalDeServicosDTO.Imposto> QueryImpostos {
            get {
                // An inner join, so a tax row whose IdImposto has no matching Imposto record does
                // not appear in the result.
                return from impostoSobreNota in Db.GetTable<ImpostoSobreNotaFiscalEntity>()
                        join imposto in Db.GetTable<Imposto>() on impostoSobreNota.IdImposto equals imposto.Id
                        select new NotaFiscalDeServicosDTO.Imposto() {
                            // All values come from the per-invoice row except NomeDoImposto and
                            // ValorMinimoRetencao, which come from the tax master record.
                            Aliquota = impostoSobreNota.Aliquota,
                            AliquotaFormacaoDePreco = impostoSobreNota.AliquotaFormacaoDePreco,
                            BaseDeCalculoDaRetencao = impostoSobreNota.BaseDeCalculoDaRetencao,
                            BaseDeCalculoDoImposto = impostoSobreNota.BaseDeCalculoDoImposto,
                            Id = impostoSobreNota.Id,
                            IdImposto = impostoSobreNota.IdImposto,
                            IdNota = impostoSobreNota.IdNota,
                            NomeDoImposto = imposto.Nome,
                            PercentagemRetencao = impostoSobreNota.PercentagemRetencao,
                            TimeStamp = impostoSobreNota.TimeStamp,
                            TipoDeNota = impostoSobreNota.TipoDeNota,
                            ValorDevido = impostoSobreNota.ValorDevido,
                            ValorFormacaoDePreco = impostoSobreNota.ValorFormacaoDePreco,
                            ValorMinimoRetencao = imposto.ValorMinimoRetencao,
                            ValorRetido = impostoSobreNota.ValorRetido,
                        };
            }
        }

        /// <summary>
        /// Composable query for reimbursements that copies the four JSON columns as raw strings
        /// into the *Serialized properties.
        /// </summary>
        public IQueryable<NotaFiscalDeServicosDTO.Reembolso> QueryReembolsos {
            get {
                // The Fornecedor, DFeNacional and OutroDoc* objects stay unset here;
                // desserializaReembolsos fills them after the rows are loaded.
                return from reembolso in Db.GetTable<ReembolsoDeNotaFiscalDeServicosEntity>()
                       select new NotaFiscalDeServicosDTO.Reembolso() {
                           Descricao = reembolso.Descricao,
                           Id = reembolso.Id,
                           IdNota = reembolso.IdNota,
                           ValorDoDesconto = reembolso.ValorDoDesconto,
                           ValorDoReembolso = reembolso.ValorDoReembolso,
                           ValorLiquido = reembolso.ValorLiquido,
                           DataDeEmissaoDoDocumento = reembolso.DataDeEmissaoDoDocumento,
                           DataDeCompetenciaDoDocumento = reembolso.DataDeCompetenciaDoDocumento,
                           TipoDeReembolso = reembolso.TipoDeReembolso,
                           FornecedorSerialized = reembolso.Fornecedor,
                           DFeNacionalSerialized = reembolso.DFeNacional,
                           OutroDocFiscalSerialized = reembolso.OutroDocFiscal,
                           OutroDocNaoFiscalSerialized = reembolso.OutroDocNaoFiscal
                       };
            }
        }

        //*** EMISSÃO EM LOTE ******************
        public List<NotaFiscalDeServicosDTO> ListaNotasDoLote(int idLoteDeRPS) {
            // The query is only defined here; it runs twice below, once for the full DTOs and once
            // for the id list.
            var notaQuery = QueryNotas.Where(nota => nota.IdLoteDeRPS == idLoteDeRPS);

            List<NotaFiscalDeServicosDTO> notas = notaQuery.ToList();
            // The id list feeds every child query as an IN filter. An empty batch gives an empty
            // list, and then every lookup below is empty too.
            List<int> idsNotas = notaQuery.Select(n => n.Id).ToList();

            // These four queries do not run until the ToLookup calls below enumerate them.
            var itensQ = QueryItens.Where(item => idsNotas.Contains(item.IdNota));
            var receitasQ = QueryReceitas.Where(receita => idsNotas.Contains(receita.IdNota));
            var impostosQ = QueryImpostos.Where(imposto => idsNotas.Contains(imposto.IdNota));
            var reembolsosQ = QueryReembolsos.Where(reembolso => idsNotas.Contains(reembolso.IdNota));

            // Each ToLookup runs its query once. A lookup's indexer returns an empty sequence for
            // a missing key, so an invoice with no children gets an empty list instead of an
            // exception.
            var itens = itensQ.ToLookup(i => i.IdNota);
            var receitas = receitasQ.ToLookup(i => i.IdNota);
            var impostos = impostosQ.ToLookup(i => i.IdNota);
            var reembolsos = reembolsosQ.ToLookup(i => i.IdNota);

            // ToDictionary throws if two IBS/CBS records share the same IdOrigem, so there must be
            // at most one per invoice.
            Dictionary<int, IbsCbsDTO> ibsCbs = new IbsCbsReader().Lista("NFSe", idsNotas).ToDictionary(i => i.IdOrigem);
            //vincula as entidades conforme hierarquia de relacionamento
            foreach (NotaFiscalDeServicosDTO nota in notas) {
                //nota, item, receita, imposto e reembolso estão validados por nota.Validacao()

                nota.Itens = new BindingList<NotaFiscalDeServicosDTO.Item>(itens[nota.Id].ToList());
                // Each invoice receives new BindingList instances built from its lookup group, so
                // the lists are not shared between invoices.
                nota.Receitas = new BindingList<NotaFiscalDeServicosDTO.Receita>(receitas[nota.Id].ToList());
                nota.Impostos = new BindingList<NotaFiscalDeServicosDTO.Imposto>(impostos[nota.Id].ToList());
                nota.Reembolsos = reembolsos[nota.Id].ToList();
                // IbsCbsIs stays null when the invoice has no IBS/CBS record.
                nota.IbsCbsIs = !ibsCbs.ContainsKey(nota.Id) ? null : new IbsCbsIsDTO() { IbsCbs = ibsCbs[nota.Id] };

                // This must run after Reembolsos is assigned, because it reads the serialized
                // strings on those same objects.
                desserializaReembolsos(nota.Reembolsos);
            }

            return notas;
        }

        //*** EMISSÃO INDIVIDUAL ******************
        public List<NotaFiscalDeServicosDTO> ListaNotasIdentificadas(IEnumerable<int> idsNotas) {
            // Does the same work as ListaNotasDoLote, but for an explicit set of ids. idsNotas is
            // enumerated again by each query below, and the whole set goes into one IN filter
            // without splitting it into chunks.
            List<NotaFiscalDeServicosDTO> notas = QueryNotas.Where(nota => idsNotas.Contains(nota.Id)).ToList();

            var itensQ = QueryItens.Where(item => idsNotas.Contains(item.IdNota));
            var receitasQ = QueryReceitas.Where(receita => idsNotas.Contains(receita.IdNota));
            var impostosQ = QueryImpostos.Where(imposto => idsNotas.Contains(imposto.IdNota));
            var reembolsosQ = QueryReembolsos.Where(reembolso => idsNotas.Contains(reembolso.IdNota));

            var itens = itensQ.ToLookup(i => i.IdNota);
            var receitas = receitasQ.ToLookup(i => i.IdNota);
            var impostos = impostosQ.ToLookup(i => i.IdNota);
            var reembolsos = reembolsosQ.ToLookup(i => i.IdNota);

            Dictionary<int, IbsCbsDTO> ibsCbs = new IbsCbsReader().Lista("NFSe", idsNotas).ToDictionary(i => i.IdOrigem);
            //vincula as entidades conforme hierarquia de relacionamento
            foreach (NotaFiscalDeServicosDTO nota in notas) {
                //nota, item, receita, imposto e reembolso estão validados por nota.Validacao()

                nota.Itens = new BindingList<NotaFiscalDeServicosDTO.Item>(itens[nota.Id].ToList());
                nota.Receitas = new BindingList<NotaFiscalDeServicosDTO.Receita>(receitas[nota.Id].ToList());
                nota.Impostos = new BindingList<NotaFiscalDeServicosDTO.Imposto>(impostos[nota.Id].ToList());
                nota.Reembolsos = reembolsos[nota.Id].ToList();
                nota.IbsCbsIs = !ibsCbs.ContainsKey(nota.Id) ? null : new IbsCbsIsDTO() { IbsCbs = ibsCbs[nota.Id] };

                desserializaReembolsos(nota.Reembolsos);
            }

            return notas;
        }

        //*** CAMPOS BASE EXCEL ***************
        public List<NotaFiscalDeServicosDTO> ListaNotasDasFaturas(IEnumerable<int> idsFaturas) {
            //consulta c/ DTO problemática, então executa logo a query para pegar a lista de ids
            var idsNotasQuery = Db.GetTable<ItemDeFaturaEntity>().Where(itemDeFatura => itemDeFatura.TipoDeOrigem == "NOTA FISCAL DE SERVIÇOS" && idsFaturas.Contains(itemDeFatura.IdFatura))
                                                                 .Select(itemDeFatura => itemDeFatura.IdOrigem);
            // The ids are pulled into a list now, so the queries below filter on a list of plain
            // integers. Only invoice items with TipoDeOrigem equal to "NOTA FISCAL DE SERVIÇOS"
            // are included.
            List<int> idsNotas = idsNotasQuery.ToList();

            // An invoice referenced by several invoice items still appears only once here, because
            // Where on Contains does not repeat rows.
            List<NotaFiscalDeServicosDTO> notas = QueryNotas.Where(nota => idsNotas.Contains(nota.Id)).ToList();

            var itensQ = QueryItens.Where(item => idsNotas.Contains(item.IdNota));
            var receitasQ = QueryReceitas.Where(receita => idsNotas.Contains(receita.IdNota));
            var impostosQ = QueryImpostos.Where(imposto => idsNotas.Contains(imposto.IdNota));
            var reembolsosQ = QueryReembolsos.Where(reembolso => idsNotas.Contains(reembolso.IdNota));

            var itens = itensQ.ToLookup(i => i.IdNota);
            var receitas = receitasQ.ToLookup(i => i.IdNota);
            var impostos = impostosQ.ToLookup(i => i.IdNota);
            var reembolsos = reembolsosQ.ToLookup(i => i.IdNota);

            //vincula as entidades conforme hierarquia de relacionamento
            foreach (var nota in notas) {
                // This path does not set IbsCbsIs, so it keeps whatever value QueryNotas produced.
                nota.Itens = new BindingList<NotaFiscalDeServicosDTO.Item>(itens[nota.Id].ToList());
                nota.Receitas = new BindingList<NotaFiscalDeServicosDTO.Receita>(receitas[nota.Id].ToList());
                nota.Impostos = new BindingList<NotaFiscalDeServicosDTO.Imposto>(impostos[nota.Id].ToList());
                nota.Reembolsos = reembolsos[nota.Id].ToList();

                desserializaReembolsos(nota.Reembolsos);
            }

            return notas;
        }

        public List<NotaFiscalDeServicosDTO> ListaNotas(int idEmpresa, int ano, int mes) {
            // Filters on the year and month parts of DataDeEmissao. For example, ano 2024 and mes
            // 3 selects every invoice issued that March for the given company.
            var notaQuery = QueryNotas.Where(nota => nota.IdEmpresa == idEmpresa && nota.DataDeEmissao.Year == ano && nota.DataDeEmissao.Month == mes);

            List<NotaFiscalDeServicosDTO> notas = notaQuery.ToList();
            // A whole month can return many ids, so the child queries below run in chunks instead
            // of one IN list.
            List<int> idsNotas = notaQuery.Select(n => n.Id).ToList();

            // Each chunk runs as its own query and is materialised with ToList, and SelectMany
            // joins the results. For 4500 ids, that makes three queries for each child type: 2000,
            // 2000 and 500 ids.
            var itensQ = ids(idsNotas).SelectMany(lote => QueryItens.Where(item => lote.Contains(item.IdNota)).ToList());
            var receitasQ = ids(idsNotas).SelectMany(lote => QueryReceitas.Where(receita => lote.Contains(receita.IdNota)).ToList());
            var impostosQ = ids(idsNotas).SelectMany(lote => QueryImpostos.Where(imposto => lote.Contains(imposto.IdNota)).ToList());
            var reembolsosQ = ids(idsNotas).SelectMany(lote => QueryReembolsos.Where(reembolso => lote.Contains(reembolso.IdNota)).ToList());

            // Enumerating the SelectMany here is what actually runs the chunked queries.
            var itens = itensQ.ToLookup(i => i.IdNota);
            var receitas = receitasQ.ToLookup(i => i.IdNota);
            var impostos = impostosQ.ToLookup(i => i.IdNota);
            var reembolsos = reembolsosQ.ToLookup(i => i.IdNota);

            //vincula as entidades conforme hierarquia de relacionamento
            foreach (NotaFiscalDeServicosDTO nota in notas) {
                nota.Itens = new BindingList<NotaFiscalDeServicosDTO.Item>(itens[nota.Id].ToList());
                nota.Receitas = new BindingList<NotaFiscalDeServicosDTO.Receita>(receitas[nota.Id].ToList());
                nota.Impostos = new BindingList<NotaFiscalDeServicosDTO.Imposto>(impostos[nota.Id].ToList());
                nota.Reembolsos = reembolsos[nota.Id].ToList();

                desserializaReembolsos(nota.Reembolsos);
            }

            return notas;
        }

        public NotaFiscalDeServicosDTO ConsultaNota(int idNota) {
            // FirstOrDefault returns null when no invoice has this id, and the method then returns
            // null without querying any children.
            NotaFiscalDeServicosDTO nota = QueryNotas.Where(n => n.Id == idNota).FirstOrDefault();
            if (nota == null) {
                return null;
            }

            // Filters by a single id with equality instead of an IN list, so each child query runs
            // as soon as ToList is called below.
            var itensQ = QueryItens.Where(item => item.IdNota == idNota);
            var receitasQ = QueryReceitas.Where(receita => receita.IdNota == idNota);
            var impostosQ = QueryImpostos.Where(imposto => imposto.IdNota == idNota);
            var reembolsosQ = QueryReembolsos.Where(reembolso => reembolso.IdNota == idNota);

            //vincula as entidades conforme hierarquia de relacionamento
            nota.Itens = new BindingList<NotaFiscalDeServicosDTO.Item>(itensQ.ToList());
            nota.Receitas = new BindingList<NotaFiscalDeServicosDTO.Receita>(receitasQ.ToList());
            nota.Impostos = new BindingList<NotaFiscalDeServicosDTO.Imposto>(impostosQ.ToList());
            nota.Reembolsos = reembolsosQ.ToList();

            desserializaReembolsos(nota.Reembolsos);

            {
                // Takes a single record through Consulta, unlike the list methods, which call
                // Lista. A null result leaves IbsCbsIs unset.
                IbsCbsDTO ibsCbs = new IbsCbsReader().Consulta("NFSe", idNota);
                if (ibsCbs != null) {
                    nota.IbsCbsIs = new IbsCbsIsDTO() { IbsCbs = ibsCbs };
                }
            }

            return nota;
        }


        /// <summary>
        /// Maps invoice id to its XML content. Ids whose invoice has no XML, or does not exist, are
        /// left out of the dictionary.
        /// </summary>
        public Dictionary<int, string> ListaArquivosXml(IEnumerable<int> idsNotas) {
            Dictionary<int, string> arquivosXml = new Dictionary<int, string>();


            //buscando as notas que possuem xml, cerceado de conjuntos de 2000 ids
            //devido ao limite do uso de "in" na versão do SQLServer
            foreach (var lote in ids(idsNotas.Distinct().ToList())) {
                //Search dos 2000 em 2000
                var notasQuery = Db.GetTable<NotaFiscalDeServicosEntity>()
                    .Where(nota => lote.Contains(nota.Id) && nota.ArquivoXml != null);

                // Only Id and ArquivoXml are selected, so the other entity columns are not loaded
                // for these rows.
                var notasDTO = notasQuery.Select(nota => new { nota.Id, nota.ArquivoXml });
                foreach (var nota in notasDTO) {
                    // The ids were made distinct before chunking, so the indexer assignment only
                    // ever writes a key once.
                    arquivosXml[nota.Id] = nota.ArquivoXml;
                }

            }

            // An empty input gives an empty dictionary, because ids yields no chunks and no query
            // runs.
            return arquivosXml;
        }

        /// <summary>
        /// Changes the given DTOs in place. A null list is ignored.
        /// </summary>
        private void  desserializaReembolsos(List<NotaFiscalDeServicosDTO.Reembolso> reembolsos) {
            if(reembolsos == null) {
                return;
            }
            foreach (var reembolso in reembolsos) {
                // Each serialized column is parsed as JSON into its nested DTO type, and a null
                // column leaves the matching object null. Malformed JSON makes DeserializeObject
                // throw, which stops the whole listing call.
                reembolso.Fornecedor = reembolso.FornecedorSerialized == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<NotaFiscalDeServicosDTO.Reembolso.FornecedorDTO>(reembolso.FornecedorSerialized);
                reembolso.DFeNacional = reembolso.DFeNacionalSerialized == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<NotaFiscalDeServicosDTO.Reembolso.DFeNacionalDTO>(reembolso.DFeNacionalSerialized);
                reembolso.OutroDocFiscal = reembolso.OutroDocFiscalSerialized == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<NotaFiscalDeServicosDTO.Reembolso.OutroDocFiscalDTO>(reembolso.OutroDocFiscalSerialized);
                reembolso.OutroDocNaoFiscal = reembolso.OutroDocNaoFiscalSerialized == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<NotaFiscalDeServicosDTO.Reembolso.OutroDocNaoFiscalDTO>(reembolso.OutroDocNaoFiscalSerialized);
            }
        }

        /// <summary>
        /// Splits the list lazily into consecutive ranges of at most 2000 ids, in their original
        /// order. An empty list yields no chunks.
        /// </summary>
        internal static IEnumerable<List<int>> ids(List<int> ids) {
            // Min keeps the last chunk inside the list. For 4500 ids, i takes the values 0, 2000
            // and 4000, giving chunk sizes of 2000, 2000 and 500.
            for (int i = 0; i < ids.Count; i += 2000)
                yield return ids.GetRange(i, System.Math.Min(2000, ids.Count - i));
        }

    }

}
