/*
 * Lists the credits recorded against one receivable, identified by its id.
 */
using System.Collections.Generic;
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface ICreditoDeContaAReceberRepository
    {
        List<CreditoDeContaAReceberBO> ListaCreditosDeContaAReceber(int idContaAReceber);
    }
}
