using System;
using System.Threading;
using DataAccess.Context;

namespace BusinessObjects.service
{
    /// <summary>
    /// Checks the stock balances of every database when the service starts. A stock card whose
    /// movements leave its balance negative cannot be recalculated (FichaDeEstoqueBO.Recalcula
    /// refuses the exit beyond the balance), so every later save on it fails; each such balance is
    /// written to the log, with a closing line per database.
    /// </summary>
    public class SaldoDeEstoqueService
    {
        /// <summary>
        /// Runs the check on a thread of its own, so the start of the service does not wait for it.
        /// </summary>
        public void Inicializa()
        {
            new Thread(verificaSaldos) { IsBackground = true, Name = "SaldoDeEstoqueService" }.Start();
        }

        private void verificaSaldos()
        {
            foreach (var databaseName in new ContextParametersService().Read().DatabaseNames)
            {
                try
                {
                    WorkingUnit.InitWithoutSession(databaseName);
                    var negativos = new Repositorio().SaldosDeEstoque.ListaSaldosNegativos();
                    foreach (var saldo in negativos)
                    {
                        LoggerWriter.Write($"{databaseName} - Saldo de estoque negativo do item {saldo.IdItem} no local {saldo.IdLocal}{(saldo.IdLote == null ? "" : " lote " + saldo.IdLote)}: {saldo.Quantidade:0.####}");
                    }
                    LoggerWriter.Write($"{databaseName} - Saldos de estoque verificados: {negativos.Count} negativo(s).");
                }
                catch (Exception ex)
                {
                    LoggerWriter.Write($"Falha na verificação dos saldos de estoque - {databaseName} - {ex.Message}");
                }
                finally
                {
                    WorkingUnit.FinalizeWork();
                }
            }
        }
    }
}
