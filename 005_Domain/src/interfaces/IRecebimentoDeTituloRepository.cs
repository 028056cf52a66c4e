/*
 * Contract listing the receipts of a set of receivables, given by their ids.
 */
using System.Collections.Generic;
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IRecebimentoDeTituloRepository
    {
        List<RecebimentoDeTituloBO> ListaRecebimentosDosTitulos(IEnumerable<int> idsContasAReceber);
    }
}
