/*
 * Reads production pallets through one shared query that joins each pallet to its production order
 * and, where one matches, to its technical sheet, then flattens them into DTOs. The list lookup
 * and the single-pallet lookup both filter that shared query. The single lookup then runs a second
 * query to attach the pallet's boxes. The last-number lookup queries the tables directly, since it
 * needs only a maximum.
 */
using DataAccess.Entity;
using DataTransfer.DTO;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    /// <summary>
    /// Reads the pallets of the production orders, with their technical sheet's description and
    /// box weight.
    /// </summary>
    public class PalletDaProducaoPackingReader : BasicReader
    {
        /// <summary>
        /// Deferred query that nothing runs until a caller filters and materialises it, so each use
        /// issues its own database query with the caller's filter added.
        /// </summary>
        private IQueryable<PalletDaProducaoPackingDTO> QueryPallets
        {
            get
            {
                // The order join is inner, so a pallet whose order row is missing is left out. The
                // sheet join is left outer, so a pallet with no matching sheet still appears, with
                // a null description.
                return from pallet in Db.GetTable<PalletDaProducaoPackingEntity>()
                       join ordem in Db.GetTable<OrdemDeProducaoPackingEntity>() on pallet.IdOrdemDeProducao equals ordem.Id
                       join ficha in Db.GetTable<FichaTecnicaPackingEntity>() on pallet.IdFichaTecnica equals ficha.Id into fichas
                       from ficha in fichas.DefaultIfEmpty()
                       select new PalletDaProducaoPackingDTO
                       {
                           // IdPackingHouse falls back to 0 when the order has none. The weight
                           // falls back to 0 when no sheet matched, and the nullable cast lets the
                           // coalesce apply to the outer-joined value. CaixasDetalhadas is not
                           // filled here.
                           Id = pallet.Id,
                           TimeStamp = pallet.TimeStamp,
                           IdPackingHouse = ordem.IdPackingHouse ?? 0,
                           IdOrdemDeProducao = pallet.IdOrdemDeProducao,
                           NumeroDoPallet = pallet.NumeroDoPallet,
                           IdFichaTecnica = pallet.IdFichaTecnica,
                           DescricaoDaFichaTecnica = ficha.Descricao,
                           PesoDaFichaTecnica = (decimal?)ficha.PesoLiquido ?? 0,
                           Caixas = pallet.Caixas,
                           Volume = pallet.Volume,
                           IdUltimoEvento = pallet.IdUltimoEvento,
                           DataDaConfirmacao = pallet.DataDaConfirmacao,
                           NotaFiscalDeRemessa = pallet.IdNotaFiscalDeRemessa == null ? null : new PalletDaProducaoPackingDTO.NotaFiscalDeRemessaDTO { Id = pallet.IdNotaFiscalDeRemessa.Value }
                       };
            }
        }

        /// <summary>
        /// The highest pallet number among the orders of the packing house; 0 when it has none.
        /// </summary>
        public int ConsultaNumeroDoUltimoPallet(int idPackingHouse)
        {
            // Casting to int? makes Max return null over an empty set instead of failing, so a
            // packing house with no pallets yields 0. For example, pallets numbered 3 and 7 give
            // 7.
            return (from pallet in Db.GetTable<PalletDaProducaoPackingEntity>()
                    join ordem in Db.GetTable<OrdemDeProducaoPackingEntity>() on pallet.IdOrdemDeProducao equals ordem.Id
                    where ordem.IdPackingHouse == idPackingHouse
                    select (int?)pallet.NumeroDoPallet).Max() ?? 0;
        }

        /// <summary>
        /// The pallets of the order by number, without their boxes.
        /// </summary>
        public List<PalletDaProducaoPackingDTO> ListaPalletsDaProducao(int idOrdem)
        {
            // The filter is added to the shared query, so it runs in the database; an order with
            // no pallets gives an empty list.
            return QueryPallets.Where(p => p.IdOrdemDeProducao == idOrdem).OrderBy(p => p.NumeroDoPallet).ToList();
        }

        /// <summary>
        /// The pallet with its boxes in scan order; null when no pallet has this id.
        /// </summary>
        public PalletDaProducaoPackingDTO ConsultaPalletDaProducao(int idPallet)
        {
            // Takes the first row with this id, or null when there is none.
            var pallet = QueryPallets.Where(p => p.Id == idPallet).FirstOrDefault();
            if (pallet == null)
            {
                return null;
            }
            // Boxes are loaded only once the pallet is known to exist. Boxes scanned at the same
            // moment are ordered by id, so their order is stable.
            pallet.CaixasDetalhadas = Db.GetTable<CaixaPackingEntity>()
                .Where(c => c.IdPalletDaProducao == idPallet)
                .OrderBy(c => c.DataEHoraDaBipagem)
                .ThenBy(c => c.Id)
                .Select(c => new PalletDaProducaoPackingDTO.CaixaDTO
                {
                    Id = c.Id,
                    IdEmbaladeira = c.IdEmbaladeira,
                    DataEHoraDaBipagem = c.DataEHoraDaBipagem
                })
                .ToList();
            return pallet;
        }
    }
}
