/*
 * Accounting entries are read, saved and deleted either by their own id or by an origin string
 * plus origin id. Salva and Exclui also have batch overloads.
 */
using System.Collections.Generic;
using Domain.ContabilidadeGerencial;

namespace Domain.interfaces
{
    public interface ILancamentoContabilRepository
    {
        LancamentoContabilBO Consulta(string origem, int idOrigem);

        List<LancamentoContabilBO> Lista(IEnumerable<int> idsLancamentos);

        void Salva(LancamentoContabilBO lancamento);

        void Salva(IEnumerable<LancamentoContabilBO> lancamentos);

        void Exclui(int idLancamento);

        void Exclui(string origem, int idOrigem);

        void Exclui(string origem, IEnumerable<int> idsOrigens);
    }
}
