/*
 * Reads one packing production order through the shared Projecao expression, then attaches the ids
 * of its outgoing invoices in ascending order. OrdensDeProducaoPackingReader reuses the same
 * projection for its lists.
 */
using DataAccess.Entity;
using DataTransfer.DTO;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace DataAccess.Reader
{
    /// <summary>
    /// Reads one packing production order with its outgoing invoices.
    /// </summary>
    public class OrdemDeProducaoPackingReader : BasicReader
    {
        /// <summary>
        /// Kept as an Expression rather than a delegate, so Select stays on IQueryable and the
        /// projection is translated into the database query. It does not set NotasFiscaisDeSaida;
        /// only ConsultaOrdem fills that.
        /// </summary>
        internal static readonly Expression<Func<OrdemDeProducaoPackingEntity, OrdemDeProducaoPackingDTO>> Projecao = ordem => new OrdemDeProducaoPackingDTO
        {
            Id = ordem.Id,
            TimeStamp = ordem.TimeStamp,
            IdPackingHouse = ordem.IdPackingHouse,
            IdLavouraDeOrigem1 = ordem.IdLavouraDeOrigem1,
            IdLavouraDeOrigem2 = ordem.IdLavouraDeOrigem2,
            IdCliente = ordem.IdCliente,
            IdProduto = ordem.IdProduto,
            IdFichaTecnica1 = ordem.IdFichaTecnica1,
            IdFichaTecnica2 = ordem.IdFichaTecnica2,
            IdFichaTecnica3 = ordem.IdFichaTecnica3,
            IdImportador = ordem.IdImportador,
            NomeImportador = ordem.NomeImportador,
            IdLocalDeArmazenagemEmbalagens = ordem.IdLocalDeArmazenagemEmbalagens,
            DataDeLancamento = ordem.DataDeLancamento
        };

        /// <summary>
        /// Null when no order has this id.
        /// </summary>
        public OrdemDeProducaoPackingDTO ConsultaOrdem(int idOrdem)
        {
            // The order is read first; an unknown id returns null without running the invoice
            // query.
            var ordem = Db.GetTable<OrdemDeProducaoPackingEntity>().Where(o => o.Id == idOrdem).Select(Projecao).FirstOrDefault();
            if (ordem == null)
            {
                return null;
            }
            // Each link row contributes only the invoice id.
            ordem.NotasFiscaisDeSaida = Db.GetTable<NotaFiscalDeSaidaDeOrdemDeProducaoPackingEntity>()
                .Where(n => n.IdOrdemDeProducao == idOrdem)
                .OrderBy(n => n.IdNotaFiscalDeSaida)
                .Select(n => new OrdemDeProducaoPackingDTO.NotaFiscalDeSaidaDTO { IdNotaFiscalDeSaida = n.IdNotaFiscalDeSaida })
                .ToList();
            return ordem;
        }
    }
}
