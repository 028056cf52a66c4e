/*
 * Adds packing production orders, raw material entries and shipments, and IRPF postings to the
 * unit of work.
 */
namespace Domain.interfaces
{
    public partial interface IRepositorio
    {
        IOrdemDeProducaoPackingRepository OrdemDeProducaoPacking { get; }

        IEntradaDeMateriaPrimaPackingRepository EntradaDeMateriaPrimaPacking { get; }

        IExpedicaoPackingRepository ExpedicaoPacking { get; }

        ILancamentoIRPFRepository LancamentosIRPF { get; }
    }
}
