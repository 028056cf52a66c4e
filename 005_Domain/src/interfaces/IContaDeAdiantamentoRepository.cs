using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IContaDeAdiantamentoRepository
    {
        /// <summary>
        /// The active advance account of the holder in the company, or null.
        /// </summary>
        ContaDeAdiantamentoBO Consulta(int idEmpresa, int idTitular);

        void Salva(ContaDeAdiantamentoBO contaDeAdiantamento);
    }
}
