/*
 * Reads and saves estimated unit costs of agricultural products, mapping between stored entities
 * and business objects. QueryCustos is the shared projection behind lookups. After CriaPool loads
 * one agricultural year and harvest into a dictionary keyed by product id, ConsultaCusto answers
 * from memory instead of querying. SalvaCustos routes each cost through adapta, queuing new ones
 * for insert and updating loaded ones in place.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Graos;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public partial class CustoEstimadoDeProdutoAgricolaRepository : RepositoryBase, ICustoEstimadoDeProdutoAgricolaRepository
    {
        /// <summary>
        /// The query is deferred, so filters added by callers run in the database, and the results
        /// are new business objects rather than tracked entities.
        /// </summary>
        public IQueryable<CustoEstimadoDeProdutoAgricolaBO> QueryCustos
        {
            get
            {
                return
                    from custo in Db.GetTable<CustoEstimadoDeProdutoAgricolaEntity>()
                    select new CustoEstimadoDeProdutoAgricolaBO
                           {
                               Id = custo.Id,
                               IdAnoAgricola = custo.IdAnoAgricola,
                               IdProduto = custo.IdProduto,
                               Safra = custo.Safra,
                               CustoUnitario = custo.CustoUnitario,
                               TimeStamp = custo.TimeStamp
                           };
            }
        }

        /// <summary>
        /// Null until CriaPool runs; after that, every ConsultaCusto call on this instance reads
        /// from it.
        /// </summary>
        private Dictionary<int, CustoEstimadoDeProdutoAgricolaBO> pool;

        public void CriaPool(int idAnoAgricola, string safra)
        {
            // ToDictionary throws if two listed costs share a product id.
            pool = ListaCustos(idAnoAgricola, safra).ToDictionary(c => c.IdProduto);
        }

        public CustoEstimadoDeProdutoAgricolaBO ConsultaCusto(int idProduto, int idAnoAgricola, string safra)
        {
            // With a pool, idAnoAgricola and safra are ignored: the lookup uses the product id
            // alone, and an absent id returns null.
            if(pool != null)
            {
                if(!pool.ContainsKey(idProduto))
                {
                    return null;
                }
                return pool[idProduto];
            }
            return QueryCustos.Where(c => c.IdProduto == idProduto
                                       && c.IdAnoAgricola == idAnoAgricola
                                       && c.Safra == safra).FirstOrDefault();
        }

        public void SalvaCustos(IEnumerable<CustoEstimadoDeProdutoAgricolaBO> custos)
        {
            // One query fetches every referenced existing row, keyed by id, so the loop needs no
            // query per cost.
            List<int> idsCustos = custos.Select(c => c.Id).ToList();
            Dictionary<int, CustoEstimadoDeProdutoAgricolaEntity> customizado = Db
                .GetTable<CustoEstimadoDeProdutoAgricolaEntity>().Cast<CustoEstimadoDeProdutoAgricolaEntity>()
                .Where(c => idsCustos.Contains(c.Id)).ToDictionary(c => c.Id);
            foreach(CustoEstimadoDeProdutoAgricolaBO custo in custos)
            {
                if(custo.Id == 0)
                {
                    CustoEstimadoDeProdutoAgricolaEntity novo = new CustoEstimadoDeProdutoAgricolaEntity();
                    // The id is assigned before adapta so the new entity gets the same id that the
                    // caller's object now carries.
                    custo.Id = IdProvider.NextId<CustoEstimadoDeProdutoAgricolaEntity>();
                    adapta(custo, novo);
                    // Subscribing lets the business object's EntityChanged handler see later
                    // changes to the entity's properties.
                    novo.PropertyChanged += custo.EntityChanged;
                    Db.GetTable<CustoEstimadoDeProdutoAgricolaEntity>().InsertOnSubmit(novo);
                    continue;
                }
                if (!customizado.ContainsKey(custo.Id))
                {
                    // A non-zero id with no stored row stops the save with an exception.
                    throw new System.Exception($"Custo unitário do produto {custo.IdProduto} não encontrado!");
                }
                CustoEstimadoDeProdutoAgricolaEntity alterado = customizado[custo.Id];
                adapta(custo, alterado);
                alterado.PropertyChanged += custo.EntityChanged;
            }
        }

        private void adapta(CustoEstimadoDeProdutoAgricolaBO bo, CustoEstimadoDeProdutoAgricolaEntity entity)
        {
            entity.Id = bo.Id;
            entity.IdAnoAgricola = bo.IdAnoAgricola;
            entity.IdProduto = bo.IdProduto;
            entity.Safra = bo.Safra;
            entity.CustoUnitario = bo.CustoUnitario;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
