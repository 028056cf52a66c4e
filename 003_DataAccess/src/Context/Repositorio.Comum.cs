using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    /// <summary>
    /// Repositories several areas share: customers and suppliers, storage contracts, the chart
    /// of accounts and the billing queue.
    /// </summary>
    public partial class Repositorio
    {
        private ClienteFornecedorRepository clientesFornecedores;
        private ContratoDeArmazenagemRepository contratosDeArmazenagem;
        private ContaContabilRepository contasContabeis;
        private FaturavelRepository faturaveis;

        public IClienteFornecedorRepository ClientesFornecedores
        {
            get
            {
                return clientesFornecedores ?? (clientesFornecedores = new ClienteFornecedorRepository());
            }
        }

        public IContratoDeArmazenagemRepository ContratosDeArmazenagem
        {
            get
            {
                return contratosDeArmazenagem ?? (contratosDeArmazenagem = new ContratoDeArmazenagemRepository());
            }
        }

        public IContaContabilRepository ContasContabeis
        {
            get
            {
                return contasContabeis ?? (contasContabeis = new ContaContabilRepository());
            }
        }

        public IFaturavelRepository Faturaveis
        {
            get
            {
                return faturaveis ?? (faturaveis = new FaturavelRepository());
            }
        }
    }
}
