using System;
using System.Collections.Generic;
using Domain.Imobilizado;

namespace Domain.interfaces
{
    public interface IItemDeImobilizadoRepository
    {
        /// <summary>
        /// Null when no item has the id.
        /// </summary>
        ItemDeImobilizadoBO Consulta(int idItemDeImobilizado);

        List<ItemDeImobilizadoBO> Lista(IEnumerable<int> idsItens);

        /// <summary>
        /// The item with the fleet code, or null (the fuel syncs name vehicles by it).
        /// </summary>
        ItemDeImobilizadoBO ConsultaPorCodigoDeFrota(string codigoDeFrota);

        void Salva(ItemDeImobilizadoBO item);

        /// <summary>
        /// Refuses an item that has components, maintenances or depreciations.
        /// </summary>
        void Exclui(int idItemDeImobilizado);

        void SalvaZeramentoDeHorimetroOdometro(int idItemDeImobilizado, DateTime dataDeReferencia);

        /// <summary>
        /// The item's depreciations, of the year and of the date when given.
        /// </summary>
        List<DepreciacaoDeItemDeImobilizadoBO> ListaDepreciacoes(IEnumerable<int> idsItens, int? idAnoAgricola, DateTime? dataDeReferencia);

        void SalvaDepreciacao(DepreciacaoDeItemDeImobilizadoBO depreciacao);

        void ExcluiDepreciacoes(IEnumerable<int> idsDepreciacoes);

        /// <summary>
        /// Null when no maintenance has the id.
        /// </summary>
        ManutencaoDeAtivoFixoBO ConsultaManutencao(int idManutencao);

        void SalvaManutencao(ManutencaoDeAtivoFixoBO manutencao);

        void ExcluiManutencao(int idManutencao);
    }
}
