using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    /// <summary>
    /// Repositories several areas share: customers and suppliers, storage contracts.
    /// </summary>
    public partial class Repositorio
    {
        private ClienteFornecedorRepository clientesFornecedores;
        private ContratoDeArmazenagemRepository contratosDeArmazenagem;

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
    }
}
