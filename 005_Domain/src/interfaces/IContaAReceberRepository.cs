/*
 * Reads receivables by id, by a list of ids or by their origin pair (origem, idOrigem). It saves
 * them singly or in batches and deletes them by ids or by objects.
 */
using System.Collections.Generic;
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IContaAReceberRepository
    {
        ContaAReceberBO Consulta(int idConta);

        List<ContaAReceberBO> Lista(IEnumerable<int> idsContas);

        List<ContaAReceberBO> ListaContasDaOrigem(string origem, int idOrigem);

        void Exclui(IEnumerable<int> idsContas);

        void Exclui(IEnumerable<ContaAReceberBO> contas);

        void Salva(ContaAReceberBO conta);

        void Salva(IEnumerable<ContaAReceberBO> contas);
    }
}
