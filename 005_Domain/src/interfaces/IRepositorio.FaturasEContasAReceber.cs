namespace Domain.interfaces
{
    /// <summary>
    /// Repositories the outgoing notes read besides their own: faturas, grain sale contracts the taxes posted on sales, the receivables with their receipts and the credits a
    /// receipt is split across in the IRPF book.
    /// </summary>
    public partial interface IRepositorio
    {
        IFaturaRepository Faturas { get; }

        IContratoDeVendaDeGraosRepository ContratosDeVendaDeGraos { get; }

        IImpostoRepository Impostos { get; }

        IContaAReceberRepository ContasAReceber { get; }

        IRecebimentoDeTituloRepository RecebimentosDeTitulos { get; }

        ICreditoDeContaAReceberRepository CreditosDeContasAReceber { get; }

        IContaIRPFRepository ContasIRPF { get; }

        INotaDeDebitoRepository NotasDeDebito { get; }
    }
}
