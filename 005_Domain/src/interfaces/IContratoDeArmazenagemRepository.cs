/*
 * Reads, saves and deletes storage contracts, and checks whether a contract already has calculated
 * costs.
 */
using System.Collections.Generic;
using Domain.Estoques;
using Domain.Graos;

namespace Domain.interfaces
{
    public interface IContratoDeArmazenagemRepository
    {
        ContratoDeArmazenagemBO Consulta(int idContrato);

        /// <summary>
        /// The nullable result lets the caller tell that the location has no contract other than
        /// idContratoIgnorado.
        /// </summary>
        int? ConsultaIdDoContratoDoLocal(int idLocalDeArmazenagem, int idContratoIgnorado);

        void Salva(ContratoDeArmazenagemBO contrato);

        void Exclui(int idContrato);

        bool ExistemCustosCalculados(ContratoDeArmazenagemBO contrato);

        /// <summary>
        /// movimentosOriginais defaults to null, so a caller validating only new movements can omit
        /// it.
        /// </summary>
        void ValidaLimitesDeQuantidade(IEnumerable<MovimentoDeEstoqueBO> novosMovimentos, IEnumerable<MovimentoDeEstoqueBO> movimentosOriginais = null);
    }
}
