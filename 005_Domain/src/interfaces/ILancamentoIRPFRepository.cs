namespace Domain.interfaces
{
    public interface ILancamentoIRPFRepository
    {
        /// <summary>
        /// Deletes the income-tax postings made from the accounting entry idLancamentoDeOrigem.
        /// </summary>
        void ExcluiLancamentoDaOrigem(int idLancamentoDeOrigem);

        /// <summary>
        /// Writes a new IRPF entry with its partidas at once (the entry is submitted to get its
        /// key before the partidas are queued).
        /// </summary>
        void Salva(Domain.IRPF.LancamentoIRPFBO lancamento);
    }
}
