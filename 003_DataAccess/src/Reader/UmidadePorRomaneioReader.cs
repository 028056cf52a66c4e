using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// The moisture observed on the delivery slips received at storage locations, by fortnight,
    /// from which the reception costs are charged.
    /// </summary>
    public class UmidadePorRomaneioReader : BasicReader
    {
        /// <summary>
        /// The slips of the item delivered to one of the locations between the two dates
        /// (inclusive, by day); days 1 to 15 are the first fortnight of the month, the rest the
        /// second.
        /// </summary>
        public List<UmidadePorRomaneioDTO> ListaUmidadesPorRomaneio(List<int> idsLocaisDeArmazenagem, int idItemDeEstoque, DateTime dataInicial, DateTime dataFinal)
        {
            var inicio = dataInicial.Date;
            var fimExclusivo = dataFinal.Date.AddDays(1);
            var idsLocais = idsLocaisDeArmazenagem ?? new List<int>();

            return (from romaneio in Db.GetTable<Entity.RomaneioEntity>()
                    where romaneio.IdLocalDestino != null && idsLocais.Contains(romaneio.IdLocalDestino.Value)
                       && romaneio.IdItemDeEstoque == idItemDeEstoque
                       && romaneio.Data >= inicio && romaneio.Data < fimExclusivo
                    orderby romaneio.Data, romaneio.Id
                    select new UmidadePorRomaneioDTO
                    {
                        IdRomaneio = romaneio.Id,
                        IdLocalDestino = romaneio.IdLocalDestino.Value,
                        IdItemDeEstoque = romaneio.IdItemDeEstoque,
                        Ano = romaneio.Data.Year,
                        Mes = romaneio.Data.Month,
                        Quinzena = romaneio.Data.Day <= 15 ? 1 : 2,
                        PercentagemObservada = romaneio.PercentagemDeUmidade,
                        PesoLiquidoDestino = romaneio.PesoLiquidoDestino
                    }).ToList();
        }
    }
}
