/*
 * Adds repositories for packing production orders, raw material entries, packing shipments and
 * LancamentosIRPF. As with the other getters of Repositorio, each one creates its repository the
 * first time it is read, keeps it in a private field, and returns that same instance on later
 * reads.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private OrdemDeProducaoPackingRepository ordemDeProducaoPacking;
        private EntradaDeMateriaPrimaPackingRepository entradaDeMateriaPrimaPacking;
        private ExpedicaoPackingRepository expedicaoPacking;
        private LancamentoIRPFRepository lancamentosIRPF;

        public IOrdemDeProducaoPackingRepository OrdemDeProducaoPacking
        {
            get
            {
                return ordemDeProducaoPacking ?? (ordemDeProducaoPacking = new OrdemDeProducaoPackingRepository());
            }
        }

        public IEntradaDeMateriaPrimaPackingRepository EntradaDeMateriaPrimaPacking
        {
            get
            {
                return entradaDeMateriaPrimaPacking ?? (entradaDeMateriaPrimaPacking = new EntradaDeMateriaPrimaPackingRepository());
            }
        }

        public IExpedicaoPackingRepository ExpedicaoPacking
        {
            get
            {
                return expedicaoPacking ?? (expedicaoPacking = new ExpedicaoPackingRepository());
            }
        }

        public ILancamentoIRPFRepository LancamentosIRPF
        {
            get
            {
                // LancamentosIRPF follows the same lazy pattern, although its repository type,
                // LancamentoIRPFRepository, is not a packing one.
                return lancamentosIRPF ?? (lancamentosIRPF = new LancamentoIRPFRepository());
            }
        }
    }
}
