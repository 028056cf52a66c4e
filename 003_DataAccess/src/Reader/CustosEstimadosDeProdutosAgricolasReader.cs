/*
 * Exposes the estimated costs of farm products as a deferred query. The query joins each cost row
 * to its stock item to pick up the product name, and callers filter or materialise it.
 */
using System.Linq;
using DataAccess.Entity;
using DataAccess.Repository;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class CustosEstimadosDeProdutosAgricolasReader : RepositoryBase
    {
        /// <summary>
        /// Each access builds a new query over Db's tables, and nothing runs until a caller
        /// enumerates or refines it.
        /// </summary>
        public IQueryable<CustoEstimadoDeProdutoAgricolaDTO> QueryCustos
        {
            get
            {
                // This is an inner join, so a cost whose IdProduto matches no stock item is left
                // out of the results. NomeProduto is taken from the joined stock item's Nome.
                var objCustoEstimado = from c in Db.GetTable<CustoEstimadoDeProdutoAgricolaEntity>()
                                       join produto in Db.GetTable<ItemDeEstoqueEntity>()
                                       on c.IdProduto equals produto.Id

                                       select new CustoEstimadoDeProdutoAgricolaDTO
                                                  {
                                                      Id = c.Id,
                                                      IdAnoAgricola = c.IdAnoAgricola,
                                                      IdProduto = c.IdProduto,
                                                      NomeProduto = produto.Nome,
                                                      Safra = c.Safra,
                                                      CustoUnitario = c.CustoUnitario,
                                                      TimeStamp = c.TimeStamp
                                                  };
                return objCustoEstimado;
            }
        }

    }
}
