/*
 * Lists a supplier's approved purchase orders that still have quantity to receive. It builds the
 * approved-orders query, asks OrdensDeComprasReader for the items with a positive balance, and
 * keeps the orders whose id appears among those items.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Administracao;

namespace DataAccess.Reader
{
    public class OrdemDeCompraComSaldoAReceberReader : BasicReader
    {
        /// <summary>
        /// The supplier's approved orders (of the company, when given) with an item not fully
        /// delivered yet.
        /// </summary>
        public List<OrdensDeComprasDTO.Ordem> ListaOrdens(int idFornecedor, int? idEmpresa)
        {
            var reader = new OrdensDeComprasReader();
            var ordens = OrdensAprovadas(Db, idFornecedor, idEmpresa);
            // The set holds the ids of orders that have at least one item with SaldoAReceber above
            // zero.
            var comSaldo = new HashSet<int>(reader.listaItens(ordens, null, true).Select(i => i.IdOrdem));
            return reader.lista(ordens).Where(o => comSaldo.Contains(o.Id)).ToList();
        }

        /// <summary>
        /// Builds the query without running it. A null idEmpresa means any company; otherwise only
        /// that company's orders are included.
        /// </summary>
        internal static IQueryable<OrdemDeCompraEntity> OrdensAprovadas(Context.AppDataContext db, int idFornecedor, int? idEmpresa)
        {
            int aprovada = (int)Enumeradores.OrdemDeCompraSituacao.Aprovada;
            return db.GetTable<OrdemDeCompraEntity>().Where(o => o.IdFornecedor == idFornecedor && o.Situacao == aprovada && (idEmpresa == null || o.IdEmpresa == idEmpresa));
        }
    }
}
