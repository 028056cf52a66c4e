/*
 * Every public method runs QueryFichas with its own filter and order and materializes the sheets.
 * It then hands the list to completaItens, which loads the items of all those sheets in one
 * further query and attaches them by sheet id. A call thus costs at most two queries, plus one for
 * the production order in ListaFichasTecnicasDaOrdem. Each returned sheet has Itens set, empty
 * when the sheet has no items.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// Reads the technical sheets of the packing house with the names of their product and items.
    /// </summary>
    public class FichaTecnicaPackingReader : BasicReader
    {
        /// <summary>
        /// The left join keeps a sheet even when its product row is absent.
        /// </summary>
        private IQueryable<FichaTecnicaPackingDTO> QueryFichas
        {
            get
            {
                return from ficha in Db.GetTable<FichaTecnicaPackingEntity>()
                       join produto in Db.GetTable<ItemDeEstoqueEntity>() on ficha.IdProduto equals produto.Id into produtos
                       from produto in produtos.DefaultIfEmpty()
                       select new FichaTecnicaPackingDTO
                       {
                           Id = ficha.Id,
                           TimeStamp = ficha.TimeStamp,
                           Descricao = ficha.Descricao,
                           IdProduto = ficha.IdProduto,
                           NomeDoProduto = produto.Nome,
                           PesoLiquido = ficha.PesoLiquido
                       };
            }
        }

        /// <summary>
        /// Fills the items of the sheets, read in one query.
        /// </summary>
        private List<FichaTecnicaPackingDTO> completaItens(List<FichaTecnicaPackingDTO> fichas)
        {
            var ids = fichas.Select(f => f.Id).ToList();
            // An empty list returns at once, so no query is sent with an empty id list.
            if (!ids.Any())
            {
                return fichas;
            }
            // The left join keeps items whose stock item is absent. Sorting by item id fixes the
            // order of each sheet's items. ToLookup groups the items by sheet.
            var itens = (from item in Db.GetTable<ItemDeFichaTecnicaPackingEntity>()
                         join itemDeEstoque in Db.GetTable<ItemDeEstoqueEntity>() on item.IdItemDeEstoque equals itemDeEstoque.Id into itensDeEstoque
                         from itemDeEstoque in itensDeEstoque.DefaultIfEmpty()
                         where ids.Contains(item.IdFichaTecnica)
                         orderby item.Id
                         select new { item.IdFichaTecnica, Item = new FichaTecnicaPackingDTO.ItemDTO { Id = item.Id, IdItemDeEstoque = item.IdItemDeEstoque, NomeDoItemDeEstoque = itemDeEstoque.Nome, Quantidade = item.Quantidade } })
                        .ToLookup(i => i.IdFichaTecnica, i => i.Item);
            foreach (var ficha in fichas)
            {
                // The lookup indexer yields an empty sequence for a sheet with no items, so Itens
                // is never left null.
                ficha.Itens = itens[ficha.Id].ToList();
            }
            return fichas;
        }

        /// <summary>
        /// All sheets, by description.
        /// </summary>
        public List<FichaTecnicaPackingDTO> ListaFichasTecnicas()
        {
            return completaItens(QueryFichas.OrderBy(f => f.Descricao).ToList());
        }

        public List<FichaTecnicaPackingDTO> ListaFichasTecnicasPeloProduto(int idProduto)
        {
            return completaItens(QueryFichas.Where(f => f.IdProduto == idProduto).OrderBy(f => f.Descricao).ToList());
        }

        /// <summary>
        /// The (up to three) sheets of a production order.
        /// </summary>
        public List<FichaTecnicaPackingDTO> ListaFichasTecnicasDaOrdem(int idOrdem)
        {
            // An unknown order id gives an empty list rather than null.
            var ordem = Db.GetTable<OrdemDeProducaoPackingEntity>().Cast<OrdemDeProducaoPackingEntity>().Where(o => o.Id == idOrdem).FirstOrDefault();
            if (ordem == null)
            {
                return new List<FichaTecnicaPackingDTO>();
            }
            // Only the filled slots are used. For example, slots 5, null and 9 give ids [5, 9]. A
            // sheet named in two slots is still returned once.
            var ids = new[] { ordem.IdFichaTecnica1, ordem.IdFichaTecnica2, ordem.IdFichaTecnica3 }.Where(id => id.HasValue).Select(id => id.Value).ToList();
            return completaItens(QueryFichas.Where(f => ids.Contains(f.Id)).OrderBy(f => f.Descricao).ToList());
        }

        /// <summary>
        /// Null when no sheet has this id.
        /// </summary>
        public FichaTecnicaPackingDTO ConsultaFichaTecnica(int idFicha)
        {
            // With no match the list is empty, so FirstOrDefault returns null.
            return completaItens(QueryFichas.Where(f => f.Id == idFicha).ToList()).FirstOrDefault();
        }

        /// <summary>
        /// The sheet with exactly this description; null when there is none.
        /// </summary>
        public FichaTecnicaPackingDTO ConsultaFichaTecnicaPelaDescricao(string descricao)
        {
            // Take(1) without an ordering means that when several sheets share the description,
            // which one is returned is not fixed by this code.
            return completaItens(QueryFichas.Where(f => f.Descricao == descricao).Take(1).ToList()).FirstOrDefault();
        }
    }
}
