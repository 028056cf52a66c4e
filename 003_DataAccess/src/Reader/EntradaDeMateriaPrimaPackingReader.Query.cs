/*
 * Defines the query of raw-material intakes, one DTO per intake row with no joins. Callers add
 * filters and run it, so nothing is read here.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class EntradaDeMateriaPrimaPackingReader
    {
        /// <summary>
        /// Every raw material intake, by date of entry and then by number.
        /// </summary>
        private IQueryable<EntradaDeMateriaPrimaPackingDTO> QueryEntradas
        {
            get
            {
                // Intakes with the same date of entry are kept in a stable order by their id.
                return from entrada in Db.GetTable<EntradaDeMateriaPrimaPackingEntity>()
                       orderby entrada.DataDaEntrada, entrada.Id
                       select new EntradaDeMateriaPrimaPackingDTO
                       {
                           Id = entrada.Id,
                           TimeStamp = entrada.TimeStamp,
                           IdOrdemDeProducao = entrada.IdOrdemDeProducao,
                           IdLavoura = entrada.IdLavoura,
                           DataDaEntrada = entrada.DataDaEntrada,
                           NumeroDeContentores = entrada.NumeroDeContentores,
                           PesoMedioPorContentor = entrada.PesoMedioPorContentor,
                           PesoLiquido = entrada.PesoLiquido
                       };
            }
        }
    }
}
