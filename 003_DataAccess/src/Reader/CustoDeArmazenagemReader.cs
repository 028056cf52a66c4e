/*
 * Defines the storage-cost query joined to the names of its location and stock item. It also
 * provides a listing that narrows the query by whichever filter fields are set and sorts by names
 * and then chronologically.
 */
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// The calculated storage costs, with the names of their location and stock item.
    /// </summary>
    public class CustoDeArmazenagemReader : BasicReader
    {
        public IQueryable<CustoDeArmazenagemDTO> QueryCustos
        {
            get
            {
                // Inner joins drop a cost whose location or item row is missing.
                return from custo in Db.GetTable<Entity.CustoDeArmazenagemEntity>()
                       join local in Db.GetTable<Entity.LocalDeArmazenagemEntity>() on custo.IdLocalDeArmazenagem equals local.Id
                       join item in Db.GetTable<Entity.ItemDeEstoqueEntity>() on custo.IdItemDeEstoque equals item.Id
                       select new CustoDeArmazenagemDTO
                       {
                           Id = custo.Id,
                           IdLocalDeArmazenagem = custo.IdLocalDeArmazenagem,
                           NomeDoLocalDeArmazenagem = local.Nome,
                           IdItemDeEstoque = custo.IdItemDeEstoque,
                           NomeDoItemDeEstoque = item.Nome,
                           Ano = custo.Ano,
                           Mes = custo.Mes,
                           NumeroDaQuinzena = custo.NumeroDaQuinzena,
                           Entradas = custo.Entradas,
                           Saidas = custo.Saidas,
                           Estoque = custo.Estoque,
                           BaseDeCalculo = custo.BaseDeCalculo,
                           QuebraTecnica = custo.QuebraTecnica,
                           RetencaoRecepcao = custo.RetencaoRecepcao,
                           RetencaoArmazenagem = custo.RetencaoArmazenagem,
                           CustoRecepcao = custo.CustoRecepcao,
                           CustoArmazenagem = custo.CustoArmazenagem,
                           IdFaturavel = custo.IdFaturavel
                       };
            }
        }

        /// <summary>
        /// The costs the filter selects, by location name, item name and fortnight. The fortnights
        /// compare as Ano * 1000 + Mes * 10 + Numero (Quinzena.ToInteger).
        /// </summary>
        public List<CustoDeArmazenagemDTO> ListaCustos(FiltroDeCustosDeArmazenagemDTO filtro)
        {
            // Each condition is added only when its filter field is set. A filter with nothing set
            // returns every cost.
            var query = QueryCustos;
            if (filtro.IdItemDeEstoque != null)
            {
                // The value is copied to a local so the expression captures a plain int and not
                // the nullable filter member.
                int idItem = filtro.IdItemDeEstoque.Value;
                query = query.Where(c => c.IdItemDeEstoque == idItem);
            }
            // An empty location list is treated like null: no location condition and not zero
            // rows.
            if (filtro.IdsLocaisDeArmazenagem != null && filtro.IdsLocaisDeArmazenagem.Any())
            {
                var idsLocais = filtro.IdsLocaisDeArmazenagem;
                // Contains on the captured list is sent to the database as a set test on the
                // location id.
                query = query.Where(c => idsLocais.Contains(c.IdLocalDeArmazenagem));
            }
            if (filtro.QuinzenaInicial != null)
            {
                int inicial = filtro.QuinzenaInicial.ToInteger;
                // The bound is inclusive. Since Mes * 10 + NumeroDaQuinzena is at most 122, the
                // year dominates. For example, Ano 1, Mes 3, quinzena 2 gives 1032 and sorts below
                // any month of Ano 2.
                query = query.Where(c => c.Ano * 1000 + c.Mes * 10 + c.NumeroDaQuinzena >= inicial);
            }
            if (filtro.QuinzenaFinal != null)
            {
                int final = filtro.QuinzenaFinal.ToInteger;
                // The upper bound is inclusive too. An initial fortnight later than the final one
                // yields no rows.
                query = query.Where(c => c.Ano * 1000 + c.Mes * 10 + c.NumeroDaQuinzena <= final);
            }
            // Ano, Mes and NumeroDaQuinzena are sorted separately, which gives the same order as
            // the combined number.
            return query.OrderBy(c => c.NomeDoLocalDeArmazenagem)
                        .ThenBy(c => c.NomeDoItemDeEstoque)
                        .ThenBy(c => c.Ano).ThenBy(c => c.Mes).ThenBy(c => c.NumeroDaQuinzena)
                        .ToList();
        }
    }
}
