using System.Linq;
using DataAccess.DBView;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// Reads the ingredient consumption of a feed batch, ordered for display and then normalized by
    /// the DTO.
    /// </summary>
    public class ConsumoDeLoteDeIngredientesDeRacoesReader : BasicReader
    {
        public ConsumoDeLoteDeIngredientesDeRacoesDTO ListaConsumo(int idLote)
        {
            // Ordering by production date and then batch number fixes the sequence of the items
            // before Normaliza runs.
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

            // The DTO is a single field instance, so every call overwrites and returns the same
            // object; results from an earlier call change when this method is called again on the
            // same reader.
            consumo.Itens = objBatelada.ToList();
            consumo.Normaliza();

            return consumo;
        }

        private readonly ConsumoDeLoteDeIngredientesDeRacoesDTO consumo = new ConsumoDeLoteDeIngredientesDeRacoesDTO();
    }
}
