/*
 * Declares two nested helpers for the partial outgoing-invoice repository. Selectors holds static
 * delegate slots typed over the invoice business objects and entities, plus a shared instance
 * whose methods read an entity's Id or test an invoice's type. NotasQueryContext carries a batch
 * of invoices, accounts receivable and the repository, all filled in by the caller. Its methods
 * answer questions about that batch: which invoices appear on a fatura, which count as emitted,
 * which accounts have receipts or boletos, and which invoices those accounts came from. Every
 * method reads the context fields, so they must be set before any call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;

using Dezesseis;
using DataAccess.DBMapping;
using DataAccess.Entity;
using DataAccess.Utils;
using DataAccess.Factories;
using DataAccess.Repository.MySqlDatabase;
using DataAccess.Repository.SqlServer;

using Constants.VO;

using Domain.Logistica.PropriedadeRural;


using Domain.interfaces;

using Domain.Service;

using Domain.TabelasBasicas;

using Domain.entity;
using Domain.Vendas;

namespace DataAccess.Repository
{
    public partial class NotaFiscalDeSaidaRepository : RepositoryBase, INotaFiscalDeSaidaRepository
    {
        /// <summary>
        /// Groups delegate slots keyed by the child type they read (items, lavouras, apropriações,
        /// duplicatas, volumes, eventos, referenced notes, retenções, faturas, entities), with
        /// numbered variants sharing one signature.
        /// </summary>
        [Serializable]
        private sealed class Selectors
        {
            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Item, int> ItemIdSelector1;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.LavouraDeOrigem, int> LavouraIdSelector1;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.ApropriacaoAContrato, int> ApropriacaoIdSelector1;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Duplicata, int> DuplicataIdSelector1;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Volume, int> VolumeIdSelector1;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Evento, int> EventoIdSelector1;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.NotaReferenciada, int> NotaReferenciadaIdSelector1;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.RetencaoBO, int> RetencaoIdSelector1;

            public static Func<NotaFiscalDeSaidaRepository.Fatura, int> FaturaIdSelector1;

            public static Func<NotaFiscalDeSaidaRepository.Fatura, int> FaturaIdSelector2;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO, int> NotaIdSelector;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Item, int> ItemIdSelector2;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.LavouraDeOrigem, int> LavouraIdSelector2;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.ApropriacaoAContrato, int> ApropriacaoIdSelector2;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Duplicata, int> DuplicataIdSelector2;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Volume, int> VolumeIdSelector2;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Evento, int> EventoIdSelector2;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.NotaReferenciada, int> NotaReferenciadaIdSelector2;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.RetencaoBO, int> RetencaoIdSelector2;

            public static Func<NotaFiscalDeSaidaRepository.Fatura, int> FaturaIdSelector3;

            public static Func<NotaFiscalDeSaidaRepository.Fatura, int> FaturaIdSelector4;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Item, int> ItemIdSelector3;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.LavouraDeOrigem, int> LavouraIdSelector3;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.ApropriacaoAContrato, int> ApropriacaoIdSelector3;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Duplicata, int> DuplicataIdSelector3;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Volume, int> VolumeIdSelector3;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.Evento, int> EventoIdSelector3;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.NotaReferenciada, int> NotaReferenciadaIdSelector3;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.RetencaoBO, int> RetencaoIdSelector3;

            public static Func<NotaFiscalDeSaidaRepository.Fatura, int> FaturaIdSelector5;

            public static Func<NotaFiscalDeSaidaRepository.Fatura, int> FaturaIdSelector6;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.LavouraDeOrigem, int> LavouraIdSelector4;

            public static Func<Domain.Vendas.NotaFiscalDeSaidaBO.ApropriacaoAContrato, int> ApropriacaoIdSelector4;

            /// <summary>
            /// Filter slots take an invoice entity and return bool, while the selector slots beside
            /// them return its Id, a date or a string.
            /// </summary>
            public static Func<NotaFiscalDeSaidaEntity, bool> NotaEntityFilter1;

            public static Func<NotaFiscalDeSaidaEntity, int> NotaEntityIdSelector1;

            public static Func<Domain.entity.ContaAReceber, int> ContaIdSelector1;

            public static Func<NotaFiscalDeSaidaEntity, bool> NotaEntityFilter2;

            public static Func<NotaFiscalDeSaidaEntity, DateTime> NotaEntityDateSelector;

            public static Func<DataAccess.Entity.NotaFiscalDeSaidaEntity, string> NotaEntityStringSelector;

            public static Func<NotaFiscalDeSaidaEntity, bool> NotaEntityFilter3;

            public static Func<NotaFiscalDeSaidaEntity, int> NotaEntityIdSelector2;

            /// <summary>
            /// These two slots take the pair built in GetNotasEmitidas, which holds an invoice
            /// together with its NFe-enabled flag.
            /// </summary>
            public static Func<cip<NotaFiscalDeSaidaEntity, bool>, bool> EmiteNFeFilter;

            public static Func<cip<NotaFiscalDeSaidaEntity, bool>, NotaFiscalDeSaidaEntity> EmiteNFeNotaSelector;

            public static Func<NotaFiscalDeSaidaBO, IEnumerable<Domain.Vendas.NotaFiscalDeSaidaBO.Item>> ItensSelector;

            public static Func<NotaFiscalDeSaidaBO, Domain.Vendas.NotaFiscalDeSaidaBO.Item, int> ItemIdResultSelector;

            public static Func<ItemDeNotaFiscalDeSaidaEntity, int> ItemEntityIdSelector;

            public static Func<LavouraDeOrigemDeNotaFiscalDeSaidaEntity, int> LavouraEntityIdSelector;

            public static Func<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity, int> ApropriacaoEntityIdSelector;

            public static Func<Domain.entity.ContaAReceber, int> ContaIdSelector2;

            public static Func<VolumeDeNotaFiscalDeSaidaEntity, int> VolumeEntityIdSelector;

            public static Func<EventoNotaFiscalDeSaidaEntity, int> EventoEntityIdSelector;

            public static Func<NotaFiscalDeSaidaReferenciadaEntity, int> NotaReferenciadaEntityIdSelector;

            public static Func<RetencaoEmNotaFiscalDeSaidaEntity, int> RetencaoEntityIdSelector;

            /// <summary>
            /// Single shared instance through which the instance methods below are reached, since
            /// they are not static.
            /// </summary>
            public static readonly Selectors Instance = new Selectors();

            public Selectors()
            {
            }

            internal int GetNotaId(NotaFiscalDeSaidaEntity n)
            {
                return n.Id;
            }

            internal int GetContaId(Domain.entity.ContaAReceber c)
            {
                return c.Id;
            }

            /// <summary>
            /// True for every invoice whose IdTipo differs from the Id of
            /// TipoDeNotaFiscalDeSaidaVO.NotaFiscalFatura, so the fatura type itself is the only
            /// one excluded.
            /// </summary>
            internal bool IsNotNotaFiscalFatura(NotaFiscalDeSaidaEntity n)
            {
                return n.IdTipo != TipoDeNotaFiscalDeSaidaVO.NotaFiscalFatura.Id;
            }

            internal int GetItemId(ItemDeNotaFiscalDeSaidaEntity i)
            {
                return i.Id;
            }

            internal int GetLavouraId(LavouraDeOrigemDeNotaFiscalDeSaidaEntity e)
            {
                return e.Id;
            }

            internal int GetApropriacaoId(ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity e)
            {
                return e.Id;
            }

            internal int GetContaAReceberId(Domain.entity.ContaAReceber i)
            {
                return i.Id;
            }

            internal int GetVolumeId(VolumeDeNotaFiscalDeSaidaEntity i)
            {
                return i.Id;
            }

            internal int GetEventoId(EventoNotaFiscalDeSaidaEntity i)
            {
                return i.Id;
            }

            internal int GetNotaReferenciadaId(NotaFiscalDeSaidaReferenciadaEntity e)
            {
                return e.Id;
            }

            internal int GetRetencaoId(RetencaoEmNotaFiscalDeSaidaEntity r)
            {
                return r.Id;
            }
        }

        /// <summary>
        /// Per-call state bag: the caller fills the public fields, then calls the query methods,
        /// which read those fields and keep no other state.
        /// </summary>
        private sealed class NotasQueryContext
        {
            /// <summary>
            /// Invoice ids used as the IN list in GetNotasComFatura.
            /// </summary>
            public List<int> idsNotas;

            public NotaFiscalDeSaidaRepository repository;
            /// <summary>
            /// Lookup by invoice Id; every id a query returns must be present, or enumerating that
            /// query throws KeyNotFoundException.
            /// </summary>
            public Dictionary<int, NotaFiscalDeSaidaEntity> notasDic;
            public List<NotaFiscalDeSaidaEntity> notas;
            /// <summary>
            /// Account ids searched by the receipt and boleto queries; when empty, those methods
            /// return an empty list without touching the database.
            /// </summary>
            public List<int> idsContas;
            public List<Domain.entity.ContaAReceber> contas;

            public NotasQueryContext()
            {
            }

            /// <summary>
            /// Finds the invoices of this batch that appear as the origin of at least one fatura
            /// item, returning each invoice once even if several items point to it.
            /// </summary>
            internal IEnumerable<NotaFiscalDeSaidaEntity> GetNotasComFatura()
            {
                // Only items whose TipoDeOrigem equals the literal "NF DE SAÍDA" count, because
                // IdOrigem alone does not say which table the id belongs to.
                List<int> idsDeNotasDeFatura = (from i in repository.Db.GetTable<ItemDeFaturaEntity>()
                                                where i.TipoDeOrigem == "NF DE SAÍDA"
                                                where idsNotas.Contains(i.IdOrigem)
                                                select i.IdOrigem).Distinct().ToList();
                // The id list is loaded now, but the dictionary lookup is deferred until the
                // caller enumerates the result.
                return idsDeNotasDeFatura.Select(delegate (int id)
                {
                    return notasDic[id];
                });
            }

            /// <summary>
            /// Decides per invoice whether it counts as emitted, using one database query for all
            /// of their state registrations.
            /// </summary>
            internal IEnumerable<NotaFiscalDeSaidaEntity> GetNotasEmitidas()
            {
                // Distinct ids keep the IN list short when many invoices share one registration;
                // invoices with no registration are left out here.
                List<int> idsInscricoes = (from n in notas
                                           where n.IdInscricaoEstadual.HasValue
                                           select n.IdInscricaoEstadual.Value).Distinct().ToList();
                var b = from i in repository.Db.GetTable<InscricaoEstadualEntity>()
                        where idsInscricoes.Contains(i.Id)
                        where i.IsEmissaoDeNFeHabilitada
                        select new
                        {
                            i.Id
                        };
                // Holds only the registrations that have NFe issuance enabled.
                List<int> inscricoesComNFe = b.Select((a) => a.Id).ToList();

                // With NFe enabled, an invoice counts only if SituacaoNFe is "Autorizada";
                // otherwise, including when it has no registration, it counts if DataDeEmissao is
                // before today. Example: registration 7 enabled, status "Autorizada": included. No
                // registration, issued yesterday: included. No registration, issued today:
                // excluded. The query runs over the in-memory notas list each time it is
                // enumerated.
                return from a in (from n in notas
                                  select new cip<NotaFiscalDeSaidaEntity, bool>(n, n.IdInscricaoEstadual.HasValue && inscricoesComNFe.Contains(n.IdInscricaoEstadual.Value)))
                       where a.isEmiteNFe ? (a.n.SituacaoNFe == "Autorizada") : (a.n.DataDeEmissao < DateTime.Today)
                       select a.n;
            }

            /// <summary>
            /// Returns the distinct account ids that have at least one row in
            /// RecebimentoDeTituloDBView.
            /// </summary>
            internal List<int> GetIdsContasComRecebimento()
            {
                if (!Enumerable.Any(idsContas))
                    return new List<int>();

                return (from r in repository.Db.GetTable<DataAccess.DBView.RecebimentoDeTituloDBView>()
                        where idsContas.Contains(r.IdContaAReceber)
                        select r.IdContaAReceber).Distinct().ToList();
            }

            /// <summary>
            /// Same pattern as GetIdsContasComRecebimento, but it checks BoletoBancarioEntity rows
            /// for each account.
            /// </summary>
            internal List<int> GetIdsContasComBoleto()
            {
                if (!Enumerable.Any(idsContas))
                    return new List<int>();

                return (from b in repository.Db.GetTable<BoletoBancarioEntity>()
                        where idsContas.Contains(b.IdContaAReceber)
                        select b.IdContaAReceber).Distinct().ToList();
            }

            /// <summary>
            /// Maps the accounts whose Id is in the given list to their origin invoices through
            /// notasDic. Two accounts from one invoice yield that invoice twice. An account with a
            /// null IdOrigem makes .Value throw when the result is enumerated.
            /// </summary>
            internal IEnumerable<NotaFiscalDeSaidaEntity> GetNotasDasContas(List<int> idsDasContas)
            {
                return from c in contas
                       where idsDasContas.Contains(c.Id)
                       select notasDic[c.IdOrigem.Value];
            }
        }
    }
}
