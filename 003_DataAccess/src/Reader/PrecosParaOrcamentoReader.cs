using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using static DataTransfer.DTO.PrecosParaOrcamentoDTO;

namespace DataAccess.Reader
{
    public class PrecosParaOrcamentoReader : BasicReader
    {
        /// <summary>
        /// Every active input of the accounting account (the stock items of its stock groups) with
        /// its unit price in the agricultural year and season, zero when none is stored; plus the
        /// inactive items that still have a price. By item name.
        /// </summary>
        public PrecosParaOrcamentoDTO ConsultaPrecos(int idContaContabil, int idAnoAgricola, string safra)
        {
            var precos = Db.GetTable<PrecoDeInsumoEntity>().Where(p => p.IdAnoAgricola == idAnoAgricola && p.Safra == safra);
            var itens = (from item in Db.GetTable<ItemDeEstoqueEntity>()
                         join grupo in Db.GetTable<GrupoDeEstoqueEntity>() on item.IdGrupoDeEstoque equals grupo.Id
                         join preco in precos on item.Id equals preco.IdItemDeEstoque into precosDoItem
                         from preco in precosDoItem.DefaultIfEmpty()
                         where grupo.IdContaContabil == idContaContabil && (item.Ativo || preco != null)
                         orderby item.Nome
                         select new ItemDTO()
                         {
                             IdItem = item.Id,
                             Nome = item.Nome,
                             Preco = preco == null ? decimal.Zero : preco.PrecoUnitario
                         }).ToList();
            return new PrecosParaOrcamentoDTO() { IdContaContabil = idContaContabil, Itens = itens };
        }
    }
}
