using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IAdiantamentoAFornecedorRepository
    {
        /// <summary>
        /// The advance a fill-up charged to its asset's owner, or null.
        /// </summary>
        AdiantamentoAFornecedorBO ConsultaAdiantamentoVinculadoAAbastecimentoDeCombustivel(int idAbastecimento);

        /// <summary>
        /// The advance, or null.
        /// </summary>
        AdiantamentoAFornecedorBO Consulta(int idAdiantamento);

        void Salva(AdiantamentoAFornecedorBO adiantamento);

        void Exclui(int idAdiantamento);
    }
}
