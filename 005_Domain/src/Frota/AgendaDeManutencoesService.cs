using System;
using System.Collections.Generic;
using System.Linq;
using Domain.interfaces;

namespace Domain.Frota
{
    /// <summary>
    /// Keeps one pending maintenance per active rule of the maintenance plan, due IntervaloEmDias
    /// after the last one done (or after the rule's DataInicial when none was done yet).
    /// </summary>
    public class AgendaDeManutencoesService
    {
        private readonly IRepositorio repositorio;

        public AgendaDeManutencoesService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// The maintenances to save: new ones for rules without a pending maintenance, and pending
        /// ones whose due date moved. Unchanged pending maintenances are left out.
        /// </summary>
        public List<ManutencaoAgendadaBO> GeraProximasManutencoes()
        {
            var resultado = new List<ManutencaoAgendadaBO>();
            foreach (var regra in repositorio.ManutencoesAgendadas.ListaRegrasAtivas())
            {
                if (regra.IntervaloEmDias <= 0)
                    throw new Exception($"Regra de manutenção {regra.Id} sem intervalo em dias!");

                var agendadas = repositorio.ManutencoesAgendadas.ListaManutencoesDaRegra(regra.Id);
                var ultimaRealizada = agendadas.Where(m => m.DataRealizada.HasValue)
                                               .OrderByDescending(m => m.DataRealizada.Value)
                                               .FirstOrDefault();
                DateTime dataBase = ultimaRealizada?.DataRealizada.Value ?? regra.DataInicial;
                DateTime proxima = dataBase.Date.AddDays(regra.IntervaloEmDias);

                var pendente = agendadas.Where(m => !m.DataRealizada.HasValue)
                                        .OrderBy(m => m.DataPrevista)
                                        .FirstOrDefault();
                if (pendente == null)
                {
                    resultado.Add(new ManutencaoAgendadaBO
                    {
                        IdRegraDeManutencao = regra.Id,
                        IdItemDeImobilizado = regra.IdItemDeImobilizado,
                        Descricao = regra.Descricao,
                        DataPrevista = proxima
                    });
                }
                else if (pendente.DataPrevista != proxima)
                {
                    pendente.DataPrevista = proxima;
                    resultado.Add(pendente);
                }
            }
            return resultado;
        }
    }
}
