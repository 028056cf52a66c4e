/*
 * Picks transport-bill ids by state registration, emission day range and, optionally, lack of a
 * manifest, in emission date then id order. It then hands them to CTeReader to build the full
 * bills.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>The transport bills issued in a period by the registrations asked for.</summary>
    public class CTesReader : BasicReader
    {
        private List<int> idsFiltrados(FiltroDeCTesDTO filtro, bool apenasSemMDFe)
        {
            // With IsFiltrarInscricoesEstaduais set and no list given, no bill matches; a missing
            // period drops both date bounds.
            var ids = filtro.IdsInscricoesEstaduais ?? new List<int>();
            var periodo = filtro.Periodo ?? new BasicPeriodoDTO { ConsiderarDataInicial = false, ConsiderarDataFinal = false };
            var considerarInicio = periodo.ConsiderarDataInicial;
            var considerarFim = periodo.ConsiderarDataFinal;
            var inicio = periodo.DataInicial.Date;
            // The end bound is the day after the final date and is exclusive, so emissions at any
            // time on the final day are admitted.
            var fim = periodo.DataFinal.Date.AddDays(1);
            return Db.GetTable<CTeEntity>()
                .Where(c => (!filtro.IsFiltrarInscricoesEstaduais || ids.Contains(c.IdInscricaoEstadual))
                            && (!considerarInicio || c.DataDeEmissao >= inicio) && (!considerarFim || c.DataDeEmissao < fim)
                            && (!apenasSemMDFe || c.IdMDFe == null))
                .OrderBy(c => c.DataDeEmissao).ThenBy(c => c.Id).Select(c => c.Id).ToList();
        }

        public List<CTeDTO> ListaCTes(FiltroDeCTesDTO filtro)
        {
            return new CTeReader().ListaCTes(idsFiltrados(filtro, false));
        }

        /// <summary>The authorised bills of the filter that no manifest carries yet (those a new MDF-e may carry).</summary>
        public List<CTeDTO> ListaCTesSemMDFe(FiltroDeCTesDTO filtro)
        {
            // Only the situation text "Autorizado" is kept, and this happens after all matching
            // bills are loaded.
            return new CTeReader().ListaCTes(idsFiltrados(filtro, true)).Where(c => c.Situacao == "Autorizado").ToList();
        }
    }
}
