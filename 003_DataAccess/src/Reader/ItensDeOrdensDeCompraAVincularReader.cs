using System.Collections.Generic;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ItensDeOrdensDeCompraAVincularReader : BasicReader
    {
        /// <summary>
        /// The items, not fully delivered, of the supplier's approved orders (of the stock item
        /// and of the company, when given) that an invoice item can be tied to.
        /// </summary>
        public List<OrdensDeComprasDTO.Item> Lista(int idFornecedor, int? idItemDeEstoque, int? idEmpresa)
        {
            return new OrdensDeComprasReader().listaItens(OrdemDeCompraComSaldoAReceberReader.OrdensAprovadas(Db, idFornecedor, idEmpresa), idItemDeEstoque, true);
        }
    }
}
