/*
 * Handles agricultural operations: lookup by id, and save and delete one operation at a time.
 */
using Domain.ControleAgricola;

namespace Domain.interfaces
{
    public interface IOperacaoAgricolaRepository
    {
        OperacaoAgricolaBO Consulta(int idOperacao);

        void SalvaOperacao(OperacaoAgricolaBO operacao);

        void ExcluiOperacao(int idOperacao);
    }
}
