/*
 * Exposes two query projections over outgoing notes and two private helpers used when removing
 * data tied to them. The item projection builds an accounting coding only when an account id is
 * stored. The fatura projection links faturas to notes through fatura items whose origin type is
 * the constant below. One helper loads the context-tracked note entities behind a set of
 * receivables. The other marks foreign-currency documents for deletion and passes the same ids to
 * the accounting entries repository. Beside the repository part, a query class hands a loaded note
 * its repository, and a rule class checks for receivables to decide whether changing a note's
 * instalments needs approval.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.ContabilidadeGerencial;
using Domain.entity;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    public partial class NotaFiscalDeSaidaRepository : RepositoryBase, INotaFiscalDeSaidaRepository
    {
        /// <summary>
        /// Fatura items store this text in TipoDeOrigem to say their IdOrigem is an outgoing note's
        /// id, so QueryFaturas only matches if it equals the stored value exactly.
        /// </summary>
        private const string OrigemDeFatura = "NF DE SAÍDA";

        /// <summary>
        /// The items of the notes with their accounting codings (none when no account is stored) and their taxes.
        /// </summary>
        public IQueryable<NotaFiscalDeSaidaBO.Item> QueryItens => Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>().Select(item => new NotaFiscalDeSaidaBO.Item
        {
            Id = item.Id,
            TimeStamp = item.TimeStamp,
            IdNota = item.IdNota,
            IdItem = item.IdItem,
            IdUnidadeDeMedida = item.IdUnidadeDeMedida,
            IdLocalDeArmazenagem = item.IdLocalDeArmazenagem,
            IdLote = item.IdLote,
            IdRomaneio = item.IdRomaneio,
            IdImovelRural = item.IdImovelRural,
            IdContratoDeServicos = item.IdContratoDeServicos,
            CfopSaida = item.CfopSaida,
            Especificacoes = item.Especificacoes,
            InformacoesAdicionais = item.InformacoesAdicionais,
            Quantidade = item.Quantidade,
            ValorUnitario = item.ValorUnitario,
            ValorTotal = item.ValorTotal,
            ValorDesconto = item.ValorDesconto,
            ValorFrete = item.ValorFrete,
            ValorSeguro = item.ValorSeguro,
            ValorOutrasDespesas = item.ValorOutrasDespesas,
            ValorAcrescimosEDescontos = item.ValorAcrescimosEDescontos,
            ValorLiquido = item.ValorLiquido,
            CodificacaoDoCredito = item.IdContaDeReceita == null ? null : new CodificacaoContabilBO { IdContaContabil = item.IdContaDeReceita.Value, IdCentroDeCusto = item.IdCentroDeCusto, IdUnidadeDeNegocio = item.IdUnidadeDeNegocio },
            CodificacaoDoDebito = item.IdContaDebito == null ? null : new CodificacaoContabilBO { IdContaContabil = item.IdContaDebito.Value, IdCentroDeCusto = item.IdCentroDeCustoDebito, IdUnidadeDeNegocio = item.IdUnidadeDeNegocioDebito },
            IsIsentoDeRetencoes = item.IsIsentoDeRetencoes,
            CstIcms = item.CstIcms,
            CstPis = item.CstPis,
            CstCofins = item.CstCofins,
            CstIpi = item.CstIpi,
            Csosn = item.Csosn,
            CEnqIpi = item.CEnqIpi,
            ModalidadeBcIcms = item.ModalidadeBcIcms,
            ModalidadeBcIcmsSt = item.ModalidadeBcIcmsSt,
            MotivoDesoneracaoIcms = item.MotivoDesoneracaoIcms,
            CodigoBeneficioFiscalUF = item.CodigoBeneficioFiscalUF,
            PercReducaoBcIcms = item.PercReducaoBcIcms,
            PercDiferimentoIcms = item.PercDiferimentoIcms,
            ValorBcIcms = item.ValorBcIcms,
            ValorBcIcmsSt = item.ValorBcIcmsSt,
            ValorBcIcmsUfDestino = item.ValorBcIcmsUfDestino,
            ValorBcIcmsDesonerado = item.ValorBcIcmsDesonerado,
            ValorBcPis = item.ValorBcPis,
            ValorBcPisSt = item.ValorBcPisSt,
            ValorBcCofins = item.ValorBcCofins,
            ValorBcCofinsSt = item.ValorBcCofinsSt,
            AliquotaIcms = item.AliquotaIcms,
            AliquotaIcmsSt = item.AliquotaIcmsSt,
            AliquotaIcmsUfDestino = item.AliquotaIcmsUfDestino,
            AliquotaIcmsInterestadual = item.AliquotaIcmsInterestadual,
            AliquotaIcmsDesonerado = item.AliquotaIcmsDesonerado,
            AliquotaPis = item.AliquotaPis,
            AliquotaPisSt = item.AliquotaPisSt,
            AliquotaCofins = item.AliquotaCofins,
            AliquotaCofinsSt = item.AliquotaCofinsSt,
            AliquotaIpi = item.AliquotaIpi,
            ValorIcms = item.ValorIcms,
            ValorIcmsSt = item.ValorIcmsSt,
            ValorIcmsUfDestino = item.ValorIcmsUfDestino,
            ValorIcmsDesonerado = item.ValorIcmsDesonerado,
            ValorIpi = item.ValorIpi,
            ValorPis = item.ValorPis,
            ValorPisSt = item.ValorPisSt,
            ValorCofins = item.ValorCofins,
            ValorCofinsSt = item.ValorCofinsSt,
            IdCstIS = item.IdCstIS,
            IdClassTribIS = item.IdClassTribIS,
            ValorBcIs = item.ValorBcIs,
            AliquotaIs = item.AliquotaIs,
            AliquotaIsEspecifica = item.AliquotaIsEspecifica,
            UTribIs = item.UTribIs,
            QuantidadeTributavelIs = item.QuantidadeTributavelIs,
            ValorIs = item.ValorIs
        });

        /// <summary>
        /// One row per fatura that bills a note (a fatura billing it in several items counts once), with the note's inscription, NF-e situation and issue date.
        /// </summary>
        public IQueryable<Fatura> QueryFaturas => (from item in Db.GetTable<ItemDeFaturaEntity>()
                                                  join nota in Db.GetTable<NotaFiscalDeSaidaEntity>() on item.IdOrigem equals nota.Id
                                                  where item.TipoDeOrigem == OrigemDeFatura
                                                  select new Fatura
                                                  {
                                                      // Distinct compares all five fields, so a fatura
                                                      // with three items pointing at note 12 yields a
                                                      // single row; a note with no inscription shows
                                                      // IdInscricaoEstadual as 0 rather than null.
                                                      IdFatura = item.IdFatura,
                                                      IdNota = nota.Id,
                                                      IdInscricaoEstadual = nota.IdInscricaoEstadual ?? 0,
                                                      SituacaoNFe = nota.SituacaoNFe,
                                                      DataDeEmissao = nota.DataDeEmissao
                                                  }).Distinct();

        /// <summary>
        /// The notes (tracked entities) that generated the given receivables, each once.
        /// </summary>
        private List<NotaFiscalDeSaidaEntity> filtraNotasQueGeraramParcelas(IEnumerable<ContaAReceber> contas)
        {
            // Receivables without an origin are skipped and repeated origins collapse, e.g.
            // origins 5, 5, null, 8 give [5, 8].
            var idsNotas = contas.Where(c => c.IdOrigem != null).Select(c => c.IdOrigem.Value).Distinct().ToList();
            // With no ids there is nothing to match, so the database is not queried at all.
            if (!idsNotas.Any())
            {
                // Callers get an empty list, never null.
                return new List<NotaFiscalDeSaidaEntity>();
            }
            // Contains becomes an IN over the ids, and the entities come from the context's table,
            // so deletes or edits made on them go out with the next submit.
            return Db.GetTable<NotaFiscalDeSaidaEntity>().Where(n => idsNotas.Contains(n.Id)).ToList();
        }

        /// <summary>
        /// Queues the deletion of the foreign-currency records of the documents (TipoDeDocumento, IdDocumento) and of the
        /// exchange-variation entries posted for them (Origem, IdOrigem = the document's id). Nothing happens for no ids.
        /// </summary>
        private void ExcluiDependenciasDeMoedaEstrangeira(string tipoDeDocumento, string origemDaVariacaoCambial, IEnumerable<int> idsDocumentos)
        {
            // Each document id is matched and passed on once, even when the caller repeats it.
            var ids = idsDocumentos.Distinct().ToList();
            // An empty or all-duplicate-free-but-empty input returns before either table is
            // touched.
            if (!ids.Any())
            {
                return;
            }
            // The document type is part of the filter, so a record of another type that shares the
            // same IdDocumento is left alone.
            var documentos = Db.GetTable<DocumentoEmMoedaEstrangeiraEntity>().Where(d => d.TipoDeDocumento == tipoDeDocumento && ids.Contains(d.IdDocumento)).ToList();
            // The rows are only marked; they leave the database when the context submits its
            // changes.
            Db.GetTable<DocumentoEmMoedaEstrangeiraEntity>().DeleteAllOnSubmit(documentos);
            // The same distinct ids, under the given origin, select the exchange-variation entries
            // handed to the accounting entries repository.
            repositorio.LancamentosContabeis.Exclui(origemDaVariacaoCambial, ids);
        }
    }

    /// <summary>
    /// Loads one outgoing note in full, attached to the repository its lazy loads go through.
    /// </summary>
    public class NotaFiscalDeSaidaConsulta
    {
        /// <summary>
        /// The source of the note and, once loaded, the repository the note is given.
        /// </summary>
        private readonly IRepositorio repositorio;

        public NotaFiscalDeSaidaConsulta(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// Returns null when the repository has no note with this id, otherwise that note with
        /// Repositorio set.
        /// </summary>
        public NotaFiscalDeSaidaBO Consulta(int idNota)
        {
            var nota = repositorio.NotasFiscaisDeSaida.Consulta(idNota);
            // Skipping the assignment for a missing note keeps an unknown id from throwing here.
            if (nota != null)
            {
                nota.Repositorio = repositorio;
            }
            return nota;
        }
    }

    /// <summary>
    /// Whether changing the instalments of a note needs a superior's approval: it does when the note's instalments are
    /// already receivables (ContaAReceber of origin "NF Saída"), which the change removes.
    /// </summary>
    public class RegraAlterarDuploNfsaida
    {
        /// <summary>
        /// Queried directly for receivables, so the check sees rows stored in the database even
        /// when the note's own duplicatas do not link to them.
        /// </summary>
        private readonly Context.AppDataContext db;
        private readonly IRepositorio repositorio;
        private readonly NotaFiscalDeSaidaBO nota;

        public RegraAlterarDuploNfsaida(Context.AppDataContext db, IRepositorio repositorio, NotaFiscalDeSaidaBO nota)
        {
            this.db = db;
            this.repositorio = repositorio;
            this.nota = nota;
        }

        /// <summary>
        /// Without a note there is nothing to protect, so the answer is false. Otherwise either
        /// check is enough: the in-memory duplicatas are looked at first and, through ||, the
        /// database is only queried when none has a receivable id. Example: note 42 whose
        /// duplicatas all have IdContaAReceber 0, but a receivable exists with origin "NF Saída"
        /// and IdOrigem 42, gives true.
        /// </summary>
        public bool RequerAprovacao()
        {
            if (nota == null)
            {
                return false;
            }
            var idNota = nota.Id;
            // "NF Saída" marks receivables and is a different text from OrigemDeFatura, which
            // marks fatura items.
            return nota.Duplicatas.Any(d => d.IdContaAReceber != 0)
                || db.GetTable<ContaAReceber>().Any(c => c.Origem == "NF Saída" && c.IdOrigem == idNota);
        }
    }
}
