/*
 * Filters manifests by registration and issue date, then loads each one in full through
 * MDFeReader, in issue-date order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>The manifests issued in a period by the registrations asked for.</summary>
    public class MDFesReader : BasicReader
    {
        public List<MDFeDTO> ListaMDFes(FiltroDeMDFesDTO filtro)
        {
            var ids = filtro.IdsInscricoesEstaduais ?? new List<int>();
            // A null period turns both date bounds off, so only the registration filter applies.
            var periodo = filtro.Periodo ?? new BasicPeriodoDTO { ConsiderarDataInicial = false, ConsiderarDataFinal = false };
            var considerarInicio = periodo.ConsiderarDataInicial;
            var considerarFim = periodo.ConsiderarDataFinal;
            var inicio = periodo.DataInicial.Date;
            // The end bound is exclusive and falls on the day after DataFinal, so any time on the
            // last day counts.
            var fim = periodo.DataFinal.Date.AddDays(1);
            var idsMDFes = Db.GetTable<MDFeEntity>()
                .Where(m => (!filtro.IsFiltrarInscricoesEstaduais || ids.Contains(m.IdInscricaoEstadual))
                            && (!considerarInicio || m.DataDeEmissao >= inicio) && (!considerarFim || m.DataDeEmissao < fim))
                .OrderBy(m => m.DataDeEmissao).ThenBy(m => m.Id).Select(m => m.Id).ToList();
            var reader = new MDFeReader();
            // Each id is loaded by its own ConsultaMDFe call, so every listed manifest costs extra
            // queries. The order of issue date, then id, is kept.
            return idsMDFes.Select(reader.ConsultaMDFe).ToList();
        }
    }
}
