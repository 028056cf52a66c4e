/*
 * Builds a herd-movement statement for one location within a date range, limited to the companies
 * in the allowed-company list. ListaMovimentos first composes four deferred queries: the opening
 * balance, the period's movements, the linked supplier invoices and the linked outgoing invoices.
 * It then fills the shared movimentos instance in a fixed order. The opening-balance row goes
 * first, then the dated movements, then each movement gets its invoices matched by movement id.
 * Last, the DTO's CalculaSaldos runs over the finished list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataAccess.DBView;
using DataAccess.Repository;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class MovimentosDeRebanhoReader : BasicReader
    {
        #region Propriedades

        /// <summary>
        /// Each read creates a new EmpresaRepository and asks it for the list again.
        /// </summary>
        private List<int> IdsEmpresasPermitidas => new EmpresaRepository().ListaIdsDasEmpresasPermitidas();

        private IQueryable<MovimentosDeRebanhoDTO.Movimento> QueryMovimentosDeRebanho
        {
            get
            {
                // Rows of the animal-movement view that share every key field (date, movement,
                // location, lot, type, nature, GTA, document, transfer, weighing) collapse into
                // one Movimento with their counts and weights summed, e.g. two rows of one
                // movement with 10 and 5 animals in give NumeroDeAnimaisEntrada 15.
                var movimentos =
                    Db.GetTable<MovimentoDeAnimalDBView>()
                        .Where(movimento => IdsEmpresasPermitidas.Contains(movimento.IdEmpresa))
                        .GroupBy(movimento => new
                        {
                            movimento.Data, movimento.IdMovimentoDeRebanho,
                            movimento.IdLocal, movimento.IdLote, movimento.NomeDoLocal,
                            movimento.NumeroDoLote, movimento.IdTipoDeMovimento, movimento.Natureza,
                            movimento.NumeroDaGTA, movimento.IdEmpresaGTA, movimento.NomeDaEmpresaGTA, movimento.NumeroDocumento, movimento.IdTransferencia,
                            movimento.IdPesagemVacinacao
                        })
                        .Select(grupo => new MovimentosDeRebanhoDTO.Movimento
                        {
                            Data = grupo.Key.Data,
                            IdEmpresaGTA = grupo.Key.IdEmpresaGTA,
                            IdMovimento = grupo.Key.IdMovimentoDeRebanho,
                            IdLocal = grupo.Key.IdLocal,
                            IdLote = grupo.Key.IdLote,
                            NomeDoLocal = grupo.Key.NomeDoLocal,
                            NumeroDoLote = grupo.Key.NumeroDoLote,
                            IdTipoDeMovimento = grupo.Key.IdTipoDeMovimento,
                            Natureza = grupo.Key.Natureza,
                            IdTransferencia = grupo.Key.IdTransferencia,
                            IdPesagemVacinacao = grupo.Key.IdPesagemVacinacao,
                            NumeroDaGTA = grupo.Key.NumeroDaGTA,
                            NomeDaEmpresaGTA = grupo.Key.NomeDaEmpresaGTA,
                            NumeroDocumento = grupo.Key.NumeroDocumento,
                            NumeroDeAnimaisEntrada = grupo.Sum(m => m.NumeroDeAnimaisEntrada),
                            NumeroDeAnimaisSaida = grupo.Sum(m => m.NumeroDeAnimaisSaida),
                            PesoEntrada = grupo.Sum(m => m.PesoEntrada),
                            GanhoDePeso = grupo.Sum(m => m.GanhoDePeso),
                            PesoSaida = grupo.Sum(m => m.PesoSaida)
                        });
                return movimentos;
            }
        }

        /// <summary>
        /// Same repository call as IdsEmpresasPermitidas, also rebuilt on each read; the two
        /// invoice filters use this one.
        /// </summary>
        public List<int> IdsDasEmpresasPermitidas => new EmpresaRepository().ListaIdsDasEmpresasPermitidas();

        #endregion Propriedades

        /// <summary>
        /// Reused across calls: each ListaMovimentos starts it over with a fresh list of rows,
        /// so the opening balance and movements of an earlier call are not carried over.
        /// </summary>
        private readonly MovimentosDeRebanhoDTO movimentos = new MovimentosDeRebanhoDTO { Movimentos = new List<MovimentosDeRebanhoDTO.Movimento>() };

        #region métodos

        /// <summary>
        /// idLocal is always matched, while idLote 0 and idEmpresaGTA 0 mean any lot or any GTA
        /// company; the four queries below are only composed here and run inside the carrega
        /// methods.
        /// </summary>
        public MovimentosDeRebanhoDTO ListaMovimentos(int idLocal, int idLote, int idEmpresaGTA, DateTime dataInicial, DateTime dataFinal)
        {
            
            var querySaldoInicial = recuperaSaldoInicial(idLocal, idLote, idEmpresaGTA, dataInicial);

            var queryMovimentosDoPeriodo = recuperaMovimentosDoPeriodo(idLocal, idLote, idEmpresaGTA, dataInicial, dataFinal);

            var queryNotasDeFornecedoresVinculadas = recuperaNotasDeFornecedoresVinculadas(idLocal, idLote, idEmpresaGTA, dataInicial, dataFinal);

            var queryNotasDeSaidaVinculadas = recuperaNotasDeSaidaVinculadas(idLocal, idLote, idEmpresaGTA, dataInicial, dataFinal);

            movimentos.Movimentos = new List<MovimentosDeRebanhoDTO.Movimento>();
            // The opening balance is added right after the list is reset, so it becomes the first
            // row ahead of the date-ordered movements.
            carregaSaldoInicial(querySaldoInicial, dataInicial);

            carregaMovimentosDoPeriodo(queryMovimentosDoPeriodo);

            carregaNotasDeFornecedores(queryNotasDeFornecedoresVinculadas);

            carregaNotasDeSaida(queryNotasDeSaidaVinculadas);

            movimentos.CalculaSaldos();

            return movimentos;
        }

        #region Métodos auxiliares

        /// <summary>
        /// Adds up every movement strictly before dataInicial into a single row dated dataInicial,
        /// treating null counts and weights as zero, e.g. 100 animals in and 30 out earlier give
        /// one row with 100 and 30; grouping by IdLocal yields at most one group because the filter
        /// already fixes IdLocal, and no earlier movements yield no row.
        /// </summary>
        private IQueryable<MovimentosDeRebanhoDTO.Movimento> recuperaSaldoInicial(int idLocal, int idLote, int idEmpresaGTA, DateTime dataInicial)
        {
            return
                this.QueryMovimentosDeRebanho.Where(
                    m => m.IdLocal == idLocal && (idLote == 0 || m.IdLote == idLote) && m.Data < dataInicial && (idEmpresaGTA == 0 || m.IdEmpresaGTA == idEmpresaGTA))
                    .GroupBy(m => m.IdLocal)
                    .Select(grupo => new MovimentosDeRebanhoDTO.Movimento
                    {
                        Data = dataInicial,
                        NumeroDeAnimaisEntrada = (int?)grupo.Sum(m => (m.NumeroDeAnimaisEntrada ?? 0)),
                        NumeroDeAnimaisSaida = (int?)grupo.Sum(m => (m.NumeroDeAnimaisSaida ?? 0)),
                        PesoEntrada = (decimal?)grupo.Sum(m => (m.PesoEntrada ?? 0)),
                        GanhoDePeso = (decimal?)grupo.Sum(m => (m.GanhoDePeso ?? 0)),
                        PesoSaida = (decimal?)grupo.Sum(m => (m.PesoSaida ?? 0))
                    });
        }

        /// <summary>
        /// Both date bounds are inclusive and compared as full DateTime values, and the result is
        /// ordered by date so rows are appended chronologically.
        /// </summary>
        private IQueryable<MovimentosDeRebanhoDTO.Movimento> recuperaMovimentosDoPeriodo(int idLocal, int idLote, int idEmpresaGTA, DateTime dataInicial, DateTime dataFinal)
        {
            return
                this.QueryMovimentosDeRebanho.Where(
                    m => m.IdLocal == idLocal && (idLote == 0 || m.IdLote == idLote) && m.Data >= dataInicial && m.Data <= dataFinal && (idEmpresaGTA == 0 || m.IdEmpresaGTA == idEmpresaGTA))
                .OrderBy(m => m.Data);
        }

        private IQueryable<MovimentosDeRebanhoDTO.NotaFiscalVinculada> recuperaNotasDeFornecedoresVinculadas(int idLocal, int idLote, int idEmpresaGTA, DateTime dataInicial, DateTime dataFinal)
        {
            // Keeps invoices of allowed companies at this location dated within the inclusive
            // range, optionally narrowed to one GTA company, ordered by date.
            return
                this.QueryNotasDeFornecedoresVinculadas.Where(
                    nota => IdsDasEmpresasPermitidas.Contains(nota.IdEmpresa) && nota.IdLocal == idLocal && nota.Data >= dataInicial && nota.Data <= dataFinal && (idEmpresaGTA == 0 || nota.IdEmpresaGTA == idEmpresaGTA))
                                .OrderBy(nota => nota.Data);
        }

        private IQueryable<MovimentosDeRebanhoDTO.NotaFiscalVinculada> recuperaNotasDeSaidaVinculadas(int idLocal, int idLote, int idEmpresaGTA, DateTime dataInicial, DateTime dataFinal)
        {
            // Applies the same company, location, date and GTA filters as the supplier-invoice
            // query, to outgoing invoices.
            return
                this.QueryNotasDeSaidaVinculadas.Where(
                                    nota => IdsDasEmpresasPermitidas.Contains(nota.IdEmpresa) && nota.IdLocal == idLocal && nota.Data >= dataInicial && nota.Data <= dataFinal && (idEmpresaGTA == 0 || nota.IdEmpresaGTA == idEmpresaGTA))
                                .OrderBy(nota => nota.Data);
        }
        
        private void carregaSaldoInicial(IQueryable<MovimentosDeRebanhoDTO.Movimento> querySaldoInicial, DateTime dataInicial)
        {
            // FirstOrDefault runs the opening-balance query; it returns null when there was no
            // movement before dataInicial.
            var saldoInicial = querySaldoInicial.FirstOrDefault();
            if (saldoInicial == null)
            {
                // With no earlier movements, an empty row carrying only dataInicial is added
                // instead, so the list always starts with an opening-balance row.
                saldoInicial = new MovimentosDeRebanhoDTO.Movimento();
                saldoInicial.Data = dataInicial;
            }
            movimentos.Movimentos.Add(saldoInicial);
        }

        private void carregaMovimentosDoPeriodo(IQueryable<MovimentosDeRebanhoDTO.Movimento> queryMovimentosDoPeriodo)
        {
            // AddRange enumerates the query, which runs it against the database and appends the
            // period's movements after the opening balance.
            movimentos.Movimentos.AddRange(queryMovimentosDoPeriodo);
        }

        private void carregaNotasDeFornecedores(IQueryable<MovimentosDeRebanhoDTO.NotaFiscalVinculada> queryNotasDeFornecedores)
        {
            // ToLookup runs the query once and groups invoices by IdMovimento, so several invoices
            // for one movement all land on that movement.
            var notasAgrupadasPorMovimento = queryNotasDeFornecedores.ToLookup(n => n.IdMovimento);
            foreach (var movimento in movimentos.Movimentos)
            {
                // Movements with no matching invoice get null rather than an empty list, so
                // readers of NotasDeFornecedores must check for null.
                movimento.NotasDeFornecedores =
                    notasAgrupadasPorMovimento.Contains(movimento.IdMovimento)
                        ? notasAgrupadasPorMovimento[movimento.IdMovimento].ToList()
                        : null;
            }
        }

        private void carregaNotasDeSaida(IQueryable<MovimentosDeRebanhoDTO.NotaFiscalVinculada> queryNotasDeSaida)
        {
            // Matches outgoing invoices to movements the same way as carregaNotasDeFornecedores,
            // leaving NotasDeSaida null where none match.
            var notasAgrupadasPorMovimento = queryNotasDeSaida.ToLookup(n => n.IdMovimento);
            foreach (var movimento in movimentos.Movimentos)
            {
                movimento.NotasDeSaida =
                    notasAgrupadasPorMovimento.Contains(movimento.IdMovimento)
                        ? notasAgrupadasPorMovimento[movimento.IdMovimento].ToList()
                        : null;
            }
        }
        #endregion Métodos auxiliares

        #endregion métodos

    }
}
