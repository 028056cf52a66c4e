/*
 * Loads the ingredient consumption recorded for one feed lot from a database view and wraps it in
 * a DTO. ListaConsumo filters the view by lot and orders the rows by production date, then batch
 * number. It copies each row into an Item, stores the list in the DTO and calls the DTO's
 * Normaliza before returning it.
 */
using System.Linq;
using DataAccess.DBView;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ConsumoDeLoteDeIngredientesDeRacoesReader : BasicReader
    {
        public ConsumoDeLoteDeIngredientesDeRacoesDTO ListaConsumo(int idLote)
        {
            // The query is deferred until the ToList below. Rows come out in production-date
            // order, and the batch number breaks ties between rows with the same date.
            IQueryable<ConsumoDeLoteDeIngredientesDeRacoesDTO.Item> objBatelada =
                from movimento in Db.GetTable<ConsumoDeIngredienteDeRacaoPorLoteDBView>()
                where movimento.IdLote == idLote
                orderby movimento.DataDeProducao, movimento.NumeroDaBatelada
                select new ConsumoDeLoteDeIngredientesDeRacoesDTO.Item
                           {
                               DataDeEmissaoDoPedido = movimento.DataDeEmissaoDoPedido,
                               DataDeProducao = movimento.DataDeProducao,
                               IdGranja = movimento.IdGranja,
                               IdIngrediente = movimento.IdIngrediente,
                               IdLote = movimento.IdLote,
                               IdProduto = movimento.IdProduto,
                               NomeDaGranja = movimento.NomeDaGranja,
                               NomeDoProduto = movimento.NomeDoProduto,
                               NumeroDaBatelada = movimento.NumeroDaBatelada,
                               IdPedido = movimento.IdPedido,
                               QuantidadeDeIngredienteUtilizada = movimento.QuantidadeDeIngredienteUtilizada,
                               QuantidadeProduzida = movimento.QuantidadeProduzida
                           };

            // Each call returns its own DTO, so a result kept from an earlier call stays as it was.
            var consumo = new ConsumoDeLoteDeIngredientesDeRacoesDTO();
            // Itens is set before Normaliza is called. A lot with no rows in the view gets an
            // empty list rather than null.
            consumo.Itens = objBatelada.ToList();
            consumo.Normaliza();

            return consumo;
        }
    }
}
