/*
 * Reads agricultural years by id, by date or as the current one, finds or creates one for a date,
 * saves them, and offers LimpaCache.
 */
using System;
using Domain.ContabilidadeGerencial;

namespace Domain.interfaces
{
    public interface IAnoAgricolaRepository
    {
        AnoAgricolaBO ConsultaAno(int idAnoAgricola);

        AnoAgricolaBO ConsultaAno(DateTime data);

        AnoAgricolaBO ConsultaAnoAtual();

        AnoAgricolaBO ConsultaOuCriaAno(DateTime data);

        void SalvaAno(AnoAgricolaBO ano);

        void LimpaCache();
    }
}
