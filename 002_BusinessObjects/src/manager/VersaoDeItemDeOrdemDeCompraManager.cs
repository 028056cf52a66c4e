/*
 * Passes the order id to the static VersaoDeItemDeOrdemDeCompraDAO.Lista and returns its list as
 * is.
 */
using DataAccess.DAO;
using DataTransfer.DTO;
using Domain.entity;
using System.Collections.Generic;

namespace BusinessObjects.manager
{
    public class VersaoDeItemDeOrdemDeCompraManager
    {
        public List<VersaoDeItemDeOrdemDeCompra> Lista(int idOrdem)
            => VersaoDeItemDeOrdemDeCompraDAO.Lista(idOrdem);
    }
}
