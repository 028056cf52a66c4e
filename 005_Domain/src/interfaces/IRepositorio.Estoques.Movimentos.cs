namespace Domain.interfaces
{
    /// <summary>
    /// Stock movements and the balances computed from them.
    /// </summary>
    public partial interface IRepositorio
    {
        IMovimentoDeEstoqueRepository MovimentosDeEstoque { get; }

        ISaldoDeEstoqueRepository SaldosDeEstoque { get; }
    }
}
