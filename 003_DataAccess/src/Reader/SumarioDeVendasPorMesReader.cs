using DataAccess.Context;
using DataTransfer.DTO;
using Domain.entity;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    /// <summary>
    /// Caches MesDeReferencia, the month before the agricultural year's starting month, which comes
    /// from a system parameter read on first access.
    /// </summary>
    public class SumarioDeVendasPorMesReader : BasicReader, Domain.interfaces.ISumarioDeVendasPorMesReader
    {
        private readonly Repositorio repositorio = new Repositorio();

        private int? mesDeReferencia;

        public int MesDeReferencia
        {
            get
            {
                if (mesDeReferencia == null)
                {
                    mesDeReferencia = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("MES_INICIAL_DO_ANO_AGRICOLA");
                    // For example, a stored 1 becomes 12 and a stored 7 becomes 6.
                    this.mesDeReferencia = this.mesDeReferencia > 1 ? this.mesDeReferencia - 1 : 12;
                }

                return mesDeReferencia.Value;
            }
        }
    }
}
