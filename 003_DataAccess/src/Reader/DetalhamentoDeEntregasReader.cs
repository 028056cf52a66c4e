/*
 * Lists the supplier invoice items linked to one purchase-order item, each paired with its
 * invoice's number, series and entry date.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class DetalhamentoDeEntregasReader : BasicReader
    {
        /// <summary>
        /// The supplier invoice items that delivered the order item, by entry date.
        /// </summary>
        public List<OrdensDeComprasDTO.Entrega> ListaEntregasDeItem(int idItemDeOrdemDeCompra)
        {
            // There is one entry per invoice item, so an invoice with two lines for the order item
            // appears twice. The inner join drops items whose invoice is missing, and the invoice
            // id breaks ties on the same entry date.
            return (from item in Db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>()
                    join nota in Db.GetTable<NotaFiscalDeFornecedorEntity>() on item.IdNota equals nota.Id
                    where item.IdItemDeOrdemDeCompra == idItemDeOrdemDeCompra
                    orderby nota.DataDeEntrada, nota.Id
                    select new OrdensDeComprasDTO.Entrega
                    {
                        IdNota = nota.Id, NumeroNotaFiscal = nota.NumeroNotaFiscal, SerieNotaFiscal = nota.SerieNotaFiscal,
                        DataDeEntrada = nota.DataDeEntrada, Quantidade = item.Quantidade, ValorLiquido = item.ValorLiquido
                    }).ToList();
        }
    }
}
