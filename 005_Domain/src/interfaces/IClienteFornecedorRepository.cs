using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IClienteFornecedorRepository
    {
        ClienteFornecedorBO Consulta(int idClienteFornecedor);

        /// <summary>
        /// The client or supplier with that CNPJ (or, without one, that CPF) and, when one is
        /// given, that state registration on one of its addresses; null when there is none.
        /// </summary>
        ClienteFornecedorBO ConsultaPeloCnpjCpfInscricaoEstadual(string cnpj, string cpf, string inscricaoEstadual);

        void Salva(ClienteFornecedorBO clienteFornecedor);
    }
}
