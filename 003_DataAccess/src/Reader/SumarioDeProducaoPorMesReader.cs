/*
 * Builds a monthly production summary for one producer, agricultural year and crop by joining
 * Romaneio rows to stock items, grouping by the year and month of the entry date and summing the
 * final destination net weight, in chronological order. MesDeReferencia is separate: it reads a
 * system parameter once, turns it into the month before it, and caches it.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataTransfer.DTO;
using DataAccess.Entity;
using Domain.entity;

namespace DataAccess.Reader
{
    public class SumarioDeProducaoPorMesReader : BasicReader, Domain.interfaces.ISumarioDeProducaoPorMesReader
    {
        /// <summary>
        /// Its own Repositorio instance, used only to read the system parameter behind
        /// MesDeReferencia.
        /// </summary>
        private readonly Repositorio repositorio = new Repositorio();

        /// <summary>
        /// Stays null until the first MesDeReferencia read, and holds the computed month
        /// afterwards.
        /// </summary>
        private int? mesDeReferencia;

        public int MesDeReferencia
        {
            get
            {
                if (mesDeReferencia == null)
                {
                    mesDeReferencia = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("MES_INICIAL_DO_ANO_AGRICOLA");
                    // Gives the month before the starting month, wrapping to 12: a parameter of 3
                    // gives 2, and a parameter of 1 gives 12.
                    this.mesDeReferencia = this.mesDeReferencia > 1 ? this.mesDeReferencia - 1 : 12;
                }

                return mesDeReferencia.Value;
            }
        }

        /// <summary>
        /// Months with no matching Romaneio are absent from the result, not returned with zero.
        /// </summary>
        public List<SumarioDeProducaoPorMesDTO> ListaSumarios(int idEmpresa, int idAnoAgricola, int idCultura)
        {
            // The composite join key pairs the requested crop with the item's crop, so only items
            // of idCultura match; an item with a null crop counts as 0 and matches only when
            // idCultura is 0.
            return this.Db.GetTable<Romaneio>()
                .Join(Db.GetTable<ItemDeEstoqueEntity>(),
                      romaneio => new { romaneio.IdItemDeEstoque, IdCultura = idCultura },
                      itemDeEstoque => new { IdItemDeEstoque = itemDeEstoque.Id, IdCultura = itemDeEstoque.IdCultura ?? 0 },
                      (romaneio, itemDeEstoque) => new { romaneio, itemDeEstoque })
                .Where(
                    r => r.romaneio.IdProdutor == idEmpresa &&
                    r.romaneio.IdAnoAgricola == idAnoAgricola &&
                    r.romaneio.IdLavoura != null)
                .GroupBy(
                    r => new { Ano = r.romaneio.DataDaEntrada.Year, Mes = r.romaneio.DataDaEntrada.Month },
                    (romaneio) => romaneio.romaneio)
                .OrderBy(grupo => grupo.Key.Ano)
                .ThenBy(grupo => grupo.Key.Mes)
                .Select(grupo => new SumarioDeProducaoPorMesDTO
                {
                    Ano = grupo.Key.Ano,
                    Mes = grupo.Key.Mes,
                    Quantidade = grupo.Sum(romaneio => romaneio.PesoLiquidoFinalDestino)
                }).ToList();
        }
    }
}
