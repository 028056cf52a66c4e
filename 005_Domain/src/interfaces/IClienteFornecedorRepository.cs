using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IClienteFornecedorRepository
    {
        ClienteFornecedorBO Consulta(int idClienteFornecedor);

        void Salva(ClienteFornecedorBO clienteFornecedor);
    }
}
