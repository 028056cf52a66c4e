namespace Domain.interfaces
{
    public interface ILancamentoIRPFRepository
    {
        /// <summary>
        /// Deletes the income-tax postings made from the accounting entry idLancamentoDeOrigem.
        /// </summary>
        void ExcluiLancamentoDaOrigem(int idLancamentoDeOrigem);
    }
}
