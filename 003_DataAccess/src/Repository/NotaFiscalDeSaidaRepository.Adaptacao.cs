/*
 * Maps sale-invoice business objects (NotaFiscalDeSaidaBO and its nested types) onto data-access
 * entities and keeps a note's child tables in step with the object. The salva* methods share one
 * pattern. They load the note's existing rows into a dictionary keyed by Id, insert children whose
 * Id is 0, update those found by Id, remove each match from the dictionary, and queue whatever is
 * left for deletion. Each adapta overload copies fields in one direction, from business object to
 * entity. After copying, PropertyChanged handlers are wired both ways between the pair. Inserts
 * and deletes are only queued on Db and reach the database when the context is submitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Queries;
using Domain;
using Domain.Helper;
using Domain.interfaces;
using Domain.Vendas;
using Infra.TypeExtension;

namespace DataAccess.Repository
{
    public partial class NotaFiscalDeSaidaRepository : RepositoryBase, INotaFiscalDeSaidaRepository
    {
        private readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// Builds one error from a set of refused notes by reporting only the first one, ordered by
        /// DataDeEmissao and then by NumeroNotaFiscal. For example, notes 20 (day 1), 12 (day 2)
        /// and 15 (day 2) report note 20; without note 20, note 12 is reported.
        /// </summary>
        internal static void lancaErroDeNotaRecusada(IEnumerable<NotaFiscalDeSaidaEntity> notasRecusadas, string motivo)
        {
            var nota = notasRecusadas.OrderBy(n => n.DataDeEmissao)
                .ThenBy(n => n.NumeroNotaFiscal)
                .FirstOrDefault();

            // An empty sequence yields null, so the method returns without throwing; callers can
            // pass the result of a filter that found nothing.
            if (nota != null)
                throw new Exception("Nota " + nota.NumeroNotaFiscal + "/" + nota.SerieNotaFiscal + ": " + motivo + "!");

        }

        /// <summary>
        /// Brings the stored events of the note in line with nota.Eventos. Nothing is written here;
        /// rows are only queued for insert or delete on Db, and updates are applied to entities the
        /// context already tracks.
        /// </summary>
        private void salvaEventos(NotaFiscalDeSaidaBO nota)
        {
            //** carrega os eventos já registrados no banco **
            var eventosNoBanco = Db.GetTable<EventoNotaFiscalDeSaidaEntity>().Where(e => e.IdNota == nota.Id).ToDictionary(i => i.Id);

            //** insere/atualiza eventos presentos no objeto da entidade de negócios **
            foreach (var e in nota.Eventos)
            {
                // An Id of 0 marks an event that has no database row yet; any other value must
                // match a row already stored for this note.
                if (e.Id == 0)
                {
                    var entity = new EventoNotaFiscalDeSaidaEntity();
                    adapta(e, entity);
                    // Handlers are attached after adapta, so the property assignments made while
                    // copying do not raise them; only later changes travel between entity and
                    // business object.
                    entity.PropertyChanged += e.EntityChanged;
                    e.PropertyChanged += entity.BOChanged;
                    // Queues the insert; the row is only written when Db's changes are submitted.
                    Db.GetTable<EventoNotaFiscalDeSaidaEntity>().InsertOnSubmit(entity);
                }
                else
                {
                    #region Verifica se existe registro no banco

                    // The lookup covers only rows whose IdNota equals nota.Id. An event Id that
                    // belongs to another note, or that no longer exists, is therefore treated as
                    // not found.
                    var entity = eventosNoBanco.ContainsKey(e.Id)
                        ? eventosNoBanco[e.Id]
                        : null;

                    // Stops the whole save on the first unknown Id; inserts queued earlier in this
                    // loop are still pending in the context and have not been written by this
                    // method.
                    if (entity == null)
                        throw new Exception("Evento de nota fiscal não encontrado!");

                    // Removing each matched Id leaves the dictionary holding only rows with no
                    // counterpart in the business object. Example: stored 5, 6, 7 and object 5, 7
                    // plus one new event give updates to 5 and 7, one insert, and deletion of 6.
                    eventosNoBanco.Remove(e.Id);

                    #endregion

                    adapta(e, entity);
                    entity.PropertyChanged += e.EntityChanged;
                    e.PropertyChanged += entity.BOChanged;
                }
            }

            //** deleta os eventos excedentes **
            if (eventosNoBanco.Values.Any())
            {
                // Stored events that are absent from nota.Eventos are queued for deletion, so an
                // empty Eventos list removes every stored event of the note.
                Db.GetTable<EventoNotaFiscalDeSaidaEntity>().DeleteAllOnSubmit(eventosNoBanco.Values);
            }
        }

        /// <summary>
        /// Same insert, update and delete reconciliation as salvaEventos, applied to
        /// nota.NotasReferenciadas and NotaFiscalDeSaidaReferenciadaEntity rows filtered by IdNota.
        /// </summary>
        private void salvaNotasReferenciadas(NotaFiscalDeSaidaBO nota)
        {
            //** carrega as notas referenciadas já registradas no banco **
            var notasReferenciadasNoBanco = Db.GetTable<NotaFiscalDeSaidaReferenciadaEntity>().Where(e => e.IdNota == nota.Id).ToDictionary(e => e.Id);

            //** insere/atualiza notas referenciadas presentos no objeto da entidade de negócios **
            foreach (var e in nota.NotasReferenciadas)
            {
                if (e.Id == 0)
                {
                    var entity = new NotaFiscalDeSaidaReferenciadaEntity();
                    adapta(e, entity);
                    entity.PropertyChanged += e.EntityChanged;
                    e.PropertyChanged += entity.BOChanged;
                    Db.GetTable<NotaFiscalDeSaidaReferenciadaEntity>().InsertOnSubmit(entity);
                }
                else
                {
                    #region Verifica se existe registro no banco

                    // Checks the key before indexing, because indexing a missing key would throw
                    // KeyNotFoundException instead of this message naming the Id.
                    if (!notasReferenciadasNoBanco.ContainsKey(e.Id))
                        throw new Exception($"O registro da nota referenciada {e.Id} não foi encontrado!");

                    var entity = notasReferenciadasNoBanco[e.Id];

                    // Matched rows leave the dictionary; what remains is deleted below.
                    notasReferenciadasNoBanco.Remove(e.Id);

                    #endregion

                    adapta(e, entity);
                    entity.PropertyChanged += e.EntityChanged;
                    e.PropertyChanged += entity.BOChanged;
                }
            }

            //** deleta as notas referenciadas excedentes **
            if (notasReferenciadasNoBanco.Any())
            {
                // Any() on the dictionary itself tests the same thing as Values.Any() in the
                // sibling methods.
                Db.GetTable<NotaFiscalDeSaidaReferenciadaEntity>().DeleteAllOnSubmit(notasReferenciadasNoBanco.Values);
            }
        }

        /// <summary>
        /// Reconciles nota.Retencoes with the stored RetencaoEmNotaFiscalDeSaidaEntity rows of the
        /// note, using the same Id-0-means-new and delete-the-rest pattern.
        /// </summary>
        private void salvaRetencoes(NotaFiscalDeSaidaBO nota)
        {
            //** carrega as retenções já registradas no banco **
            var retencoesNoBanco = Db.GetTable<RetencaoEmNotaFiscalDeSaidaEntity>().Where(r => r.IdNota == nota.Id).ToDictionary(r => r.Id);

            //** insere/atualiza retenções presentos no objeto da entidade de negócios **
            foreach (var r in nota.Retencoes)
            {
                if (r.Id == 0)
                {
                    var entity = new RetencaoEmNotaFiscalDeSaidaEntity();
                    adapta(r, entity);
                    entity.PropertyChanged += r.EntityChanged;
                    r.PropertyChanged += entity.BOChanged;
                    Db.GetTable<RetencaoEmNotaFiscalDeSaidaEntity>().InsertOnSubmit(entity);
                }
                else
                {
                    #region Verifica se existe registro no banco

                    // A null from this lookup means the Id has no stored row for this note, which
                    // aborts the save.
                    var entity = retencoesNoBanco.ContainsKey(r.Id)
                        ? retencoesNoBanco[r.Id]
                        : null;

                    if (entity == null)
                        throw new Exception("Retenção não encontrada!");

                    retencoesNoBanco.Remove(r.Id);

                    #endregion

                    adapta(r, entity);
                    entity.PropertyChanged += r.EntityChanged;
                    r.PropertyChanged += entity.BOChanged;
                }
            }

            //** deleta os ítens excedentes **
            if (retencoesNoBanco.Values.Any())
            {
                // Retentions dropped from the business object are queued for deletion here.
                Db.GetTable<RetencaoEmNotaFiscalDeSaidaEntity>().DeleteAllOnSubmit(retencoesNoBanco.Values);
            }
        }

        /// <summary>
        /// Copies the invoice header onto its entity; it handles only scalar and foreign-key
        /// fields, while the child collections are handled by the salva* methods.
        /// </summary>
        private void adapta(NotaFiscalDeSaidaBO nota, NotaFiscalDeSaidaEntity entity)
        {
            entity.Finalidade = nota.Finalidade;
            entity.IdCliente = nota.IdCliente;
            entity.IdEmpresa = nota.IdEmpresa;
            entity.IdLocalDeEntrega = nota.IdLocalDeEntrega;
            entity.IdNaturezaDeOperacao = nota.IdNaturezaDeOperacao;
            entity.IdPedido = nota.IdPedido;
            entity.InformacoesAdicionaisFisco = nota.InformacoesAdicionaisFisco;
            entity.InformacoesComplementares = nota.InformacoesComplementares;
            entity.IsConsumidorFinal = nota.IsConsumidorFinal;
            entity.ChaveDeAcesso = nota.ChaveDeAcesso;
            entity.DataDeCarregamento = nota.DataDeCarregamento;
            entity.DataDeEmissao = nota.DataDeEmissao;
            entity.DataDeSaida = nota.DataDeSaida;
            entity.DataPrevistaDeEntrega = nota.DataPrevistaDeEntrega;
            entity.NumeroNotaFiscal = nota.NumeroNotaFiscal;
            entity.NumeroReciboSefaz = nota.NumeroReciboSefaz;
            entity.Observacoes = nota.Observacoes;
            entity.SerieNotaFiscal = nota.SerieNotaFiscal;
            entity.SituacaoNFe = nota.SituacaoNFe;
            entity.ValorAcrescimosEDescontos = nota.ValorAcrescimosEDescontos;
            entity.ValorLiquido = nota.ValorLiquido;
            entity.ValorTotalDosProdutos = nota.ValorTotalDosProdutos;
            entity.ValorTotalDasRetencoes = nota.ValorTotalDasRetencoes;
            entity.ValorTotalParaRecebimento = nota.ValorTotalParaRecebimento;
            entity.IdAnoAgricola = nota.IdAnoAgricola;
            entity.IdInscricaoEstadual = nota.IdInscricaoEstadual;
            entity.IdPesagem = nota.IdPesagem;
            // Reads Tipo.Id, so nota.Tipo must be non-null or this throws NullReferenceException.
            entity.IdTipo = nota.Tipo.Id;
            entity.DispensaConfirmacao = nota.DispensaConfirmacao;
            entity.CodigoSituacaoSefaz = nota.CodigoSituacaoSefaz;
            entity.MotivoRejeicaoSefaz = nota.MotivoRejeicaoSefaz;
            entity.IdTransportadora = nota.IdTransportadora;
            entity.PlacaDoVeiculo = nota.PlacaDoVeiculo;
            entity.IdUnidadeDaFederacaoDoVeiculo = nota.IdUnidadeDaFederacaoDoVeiculo;
            entity.PlacaDoReboque = nota.PlacaDoReboque;
            entity.IdUnidadeDaFederacaoDoReboque = nota.IdUnidadeDaFederacaoDoReboque;
            entity.ModalidadeFrete = nota.ModalidadeFrete;
            // When the business object carries no XML, the entity keeps the XML it already has, so
            // a save without XML does not erase the stored file.
            entity.ArquivoXml = nota.ArquivoXml ?? entity.ArquivoXml;
            entity.TipoDeNotaFiscal = nota.TipoDeNotaFiscal;
            // The agricultural data is kept as JSON text via Newtonsoft.Json; a null object stores
            // null rather than the string "null".
            entity.DadosAgropecuarios = nota.DadosAgropecuarios == null
                ? null
                : Newtonsoft.Json.JsonConvert.SerializeObject(nota.DadosAgropecuarios);

            Copia(nota.TimeStamp, entity.TimeStamp);
        }

        /// <summary>
        /// Copies one invoice item. Accounting codings are split into a credit side
        /// (CodificacaoDoCredito) and a debit side (CodificacaoDoDebito), and either may be null.
        /// </summary>
        private void adapta(NotaFiscalDeSaidaBO.Item item, ItemDeNotaFiscalDeSaidaEntity entity)
        {
            Copia(item.TimeStamp, entity.TimeStamp);

            // A CFOP of 0 is stored as null, so an unset code does not become a stored value of 0.
            entity.CfopSaida = item.CfopSaida == 0 ? null : item.CfopSaida;
            entity.CodigoBeneficioFiscalUF = item.CodigoBeneficioFiscalUF;
            entity.Especificacoes = item.Especificacoes;
            // The null-conditional operator gives null cost-centre and business-unit ids when the
            // credit coding is missing.
            entity.IdCentroDeCusto = item.CodificacaoDoCredito?.IdCentroDeCusto;
            entity.IdCentroDeCustoDebito = item.CodificacaoDoDebito?.IdCentroDeCusto;
            // Both a missing coding and an account id of 0 give null. Example: when
            // CodificacaoDoDebito is null, the test null == 0 is false, so null is assigned; when
            // IdContaContabil is 0, the test is true and null is assigned.
            entity.IdContaDebito = item.CodificacaoDoDebito?.IdContaContabil == 0 ? null : item.CodificacaoDoDebito?.IdContaContabil;
            entity.IdContaDeReceita = item.CodificacaoDoCredito?.IdContaContabil == 0 ? null : item.CodificacaoDoCredito?.IdContaContabil;
            entity.IdItem = item.IdItem;
            entity.IdNota = item.IdNota;
            entity.IdImovelRural = item.IdImovelRural;
            entity.IdLocalDeArmazenagem = item.IdLocalDeArmazenagem;
            entity.InformacoesAdicionais = item.InformacoesAdicionais;
            entity.IdRomaneio = item.IdRomaneio;
            entity.IdUnidadeDeMedida = item.IdUnidadeDeMedida;
            // The business unit comes from the credit coding and the debit business unit from the
            // debit coding, mirroring the cost-centre pair above.
            entity.IdUnidadeDeNegocio = item.CodificacaoDoCredito?.IdUnidadeDeNegocio;
            entity.IdUnidadeDeNegocioDebito = item.CodificacaoDoDebito?.IdUnidadeDeNegocio;
            entity.IsIsentoDeRetencoes = item.IsIsentoDeRetencoes;
            entity.IdLote = item.IdLote;
            entity.PercDiferimentoIcms = item.PercDiferimentoIcms;
            entity.Quantidade = item.Quantidade;
            entity.ValorAcrescimosEDescontos = item.ValorAcrescimosEDescontos;
            entity.ValorCofins = item.ValorCofins;
            entity.ValorCofinsSt = item.ValorCofinsSt;
            entity.ValorDesconto = item.ValorDesconto;
            entity.ValorFrete = item.ValorFrete;
            entity.ValorIcms = item.ValorIcms;
            entity.ValorIcmsSt = item.ValorIcmsSt;
            entity.ValorIcmsUfDestino = item.ValorIcmsUfDestino;
            entity.ValorIcmsDesonerado = item.ValorIcmsDesonerado;
            entity.ValorIpi = item.ValorIpi;
            entity.ValorLiquido = item.ValorLiquido;
            entity.ValorOutrasDespesas = item.ValorOutrasDespesas;
            entity.ValorPis = item.ValorPis;
            entity.ValorPisSt = item.ValorPisSt;
            entity.ValorSeguro = item.ValorSeguro;
            entity.ValorTotal = item.ValorTotal;
            entity.ValorUnitario = item.ValorUnitario;
            entity.IdContratoDeServicos = item.IdContratoDeServicos;
            entity.CstIcms = item.CstIcms;
            entity.CstPis = item.CstPis;
            entity.CstCofins = item.CstCofins;
            entity.Csosn = item.Csosn;
            entity.ModalidadeBcIcms = item.ModalidadeBcIcms;
            entity.ModalidadeBcIcmsSt = item.ModalidadeBcIcmsSt;
            entity.ValorBcIcms = item.ValorBcIcms;
            entity.ValorBcIcmsSt = item.ValorBcIcmsSt;
            entity.ValorBcIcmsUfDestino = item.ValorBcIcmsUfDestino;
            entity.ValorBcIcmsDesonerado = item.ValorBcIcmsDesonerado;
            entity.ValorBcPis = item.ValorBcPis;
            entity.ValorBcPisSt = item.ValorBcPisSt;
            entity.ValorBcCofins = item.ValorBcCofins;
            entity.ValorBcCofinsSt = item.ValorBcCofinsSt;
            entity.AliquotaIcms = item.AliquotaIcms;
            entity.AliquotaIcmsSt = item.AliquotaIcmsSt;
            entity.AliquotaIcmsUfDestino = item.AliquotaIcmsUfDestino;
            entity.AliquotaIcmsInterestadual = item.AliquotaIcmsInterestadual;
            entity.AliquotaIcmsDesonerado = item.AliquotaIcmsDesonerado;
            entity.AliquotaPis = item.AliquotaPis;
            entity.AliquotaPisSt = item.AliquotaPisSt;
            entity.AliquotaCofins = item.AliquotaCofins;
            entity.AliquotaCofinsSt = item.AliquotaCofinsSt;
            entity.MotivoDesoneracaoIcms = item.MotivoDesoneracaoIcms;
            entity.PercReducaoBcIcms = item.PercReducaoBcIcms;
            entity.CEnqIpi = item.CEnqIpi;
            entity.CstIpi = item.CstIpi;
            entity.AliquotaIpi = item.AliquotaIpi;

            //** NT 2025.002 **
            entity.IdCstIS = item.IdCstIS;
            entity.IdClassTribIS = item.IdClassTribIS;
            entity.ValorBcIs = item.ValorBcIs;
            entity.AliquotaIs = item.AliquotaIs;
            entity.AliquotaIsEspecifica = item.AliquotaIsEspecifica;
            entity.UTribIs = item.UTribIs;
            entity.QuantidadeTributavelIs = item.QuantidadeTributavelIs;
            entity.ValorIs = item.ValorIs;
        }

        /// <summary>
        /// Copies a source-field share of an item: which lavoura it comes from, its percentage and
        /// its quantity.
        /// </summary>
        private void adapta(NotaFiscalDeSaidaBO.LavouraDeOrigem lavoura, LavouraDeOrigemDeNotaFiscalDeSaidaEntity entity)
        {
            entity.IdItemDeNota = lavoura.IdItemDeNota;
            entity.IdLavoura = lavoura.IdLavoura;
            entity.Percentagem = lavoura.Percentagem;
            entity.Quantidade = lavoura.Quantidade;

            Copia(lavoura.TimeStamp, entity.TimeStamp);
        }

        /// <summary>
        /// Copies an item's allocation to a sales contract with its quantity and values.
        /// </summary>
        private void adapta(NotaFiscalDeSaidaBO.ApropriacaoAContrato apropriacao, ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity entity)
        {
            entity.IdItemDeNota = apropriacao.IdItemDeNota;
            entity.IdContrato = apropriacao.IdContrato;
            entity.Quantidade = apropriacao.Quantidade;
            entity.ValorTotal = apropriacao.ValorTotal;
            entity.ValorLiquido = apropriacao.ValorLiquido;

            Copia(apropriacao.TimeStamp, entity.TimeStamp);
        }

        /// <summary>
        /// Fills a receivable (ContaAReceber) for one duplicata, taking header data from the note
        /// and amounts and due date from the duplicata.
        /// </summary>
        private void adapta(NotaFiscalDeSaidaBO nota, NotaFiscalDeSaidaBO.Duplicata duplicata, Domain.entity.ContaAReceber entity)
        {
            // Only the date part of the emission timestamp is kept.
            entity.DataEmissao = nota.DataDeEmissao.Date;
            // The cash-flow date equals the due date.
            entity.DataFluxoDeCaixa = duplicata.DataVencimento;
            entity.DataVencimento = duplicata.DataVencimento;
            // IdAnoAgricola.Value throws InvalidOperationException when the note has no
            // agricultural year, so one is required before receivables are generated.
            entity.IdAnoAgricola = nota.IdAnoAgricola.Value;
            entity.IdCliente = nota.IdCliente;
            entity.IdEmpresa = nota.IdEmpresa;
            entity.IdNotaFiscal = duplicata.IdNota;
            entity.IdMoeda = 1; //real
            // IdOrigem points back to the note itself, while IdNotaFiscal is taken from the
            // duplicata.
            entity.IdOrigem = nota.Id;
            entity.IdPrevisao = duplicata.IdPrevisao;
            entity.IdUnidadeDeNegocio = duplicata.IdUnidadeDeNegocio;
            // Builds the document number from the note number and the trimmed series; for example,
            // number 123 with series " 1 " gives "123/1". A null series would throw here.
            entity.NumeroDocumento = nota.NumeroNotaFiscal + "/" + nota.SerieNotaFiscal.Trim();
            entity.NumeroParcela = duplicata.NumeroParcela;
            entity.Origem = "NF Saída";
            entity.Tipo = "Titulo";
            entity.ValorPrincipal = duplicata.ValorPrincipal;
            entity.ValorDasRetencoes = duplicata.ValorDasRetencoes;
            // Additions to receive and discounts to apply are taken from the duplicata only when
            // the note has an order (IdPedido). Otherwise the entity keeps whatever values it
            // already holds.
            entity.ValorDeOutrosAcrescimosAReceber = nota.IdPedido.HasValue ? duplicata.ValorDosAcrescimosAReceber : entity.ValorDeOutrosAcrescimosAReceber;
            entity.ValorDosDescontosAAplicar = nota.IdPedido.HasValue ? duplicata.ValorDosDescontosAAplicar : entity.ValorDosDescontosAAplicar;
            entity.Observacoes = nota.Observacoes.Truncate(150);
        }

        /// <summary>
        /// Copies a transport volume: species, gross and net weight, and count.
        /// </summary>
        private void adapta(NotaFiscalDeSaidaBO.Volume volume, VolumeDeNotaFiscalDeSaidaEntity entity)
        {
            entity.IdNota = volume.IdNota;
            entity.Especie = volume.Especie;
            entity.PesoBruto = volume.PesoBruto;
            entity.PesoLiquido = volume.PesoLiquido;
            entity.Quantidade = volume.Quantidade;
        }

        /// <summary>
        /// Copies an event record: its XML, status code, timestamp, name, protocol number and type.
        /// </summary>
        private void adapta(NotaFiscalDeSaidaBO.Evento evento, EventoNotaFiscalDeSaidaEntity entity)
        {
            entity.IdNota = evento.IdNota;
            entity.ArquivoXml = evento.ArquivoXml;
            entity.CodigoSituacao = evento.CodigoSituacao;
            entity.DataEHora = evento.DataEHora;
            entity.NomeEvento = evento.NomeEvento;
            entity.NumeroProtocolo = evento.NumeroProtocolo;
            entity.TipoDeEvento = evento.TipoDeEvento;
        }

        /// <summary>
        /// A referenced note is stored only as its access key linked to the owning note.
        /// </summary>
        private void adapta(NotaFiscalDeSaidaBO.NotaReferenciada notaReferenciada, NotaFiscalDeSaidaReferenciadaEntity entity)
        {
            entity.IdNota = notaReferenciada.IdNota;
            entity.ChaveDeAcesso = notaReferenciada.ChaveDeAcesso;
        }

        /// <summary>
        /// Copies a retention: debit account, name, percentage and value.
        /// </summary>
        private void adapta(NotaFiscalDeSaidaBO.RetencaoBO retencao, RetencaoEmNotaFiscalDeSaidaEntity entity)
        {
            entity.IdContaDebito = retencao.IdContaDebito;
            entity.IdNota = retencao.IdNota;
            entity.NomeDaRetencao = retencao.NomeDaRetencao;
            entity.Percentagem = retencao.Percentagem;
            entity.Valor = retencao.Valor;
        }

        /// <summary>
        /// Plain property holder that pairs an invoice (fatura) Id with its note's Id, state
        /// registration, NF-e status and emission date; it contains no logic.
        /// </summary>
        public class Fatura
        {
            public int IdFatura { get; set; }
            public int IdNota { get; set; }
            public int IdInscricaoEstadual { get; set; }
            public string SituacaoNFe { get; set; }
            public DateTime DataDeEmissao { get; set; }
        }
    }
}
