/*
 * Looks up the year record for the rateio's reference date, builds one LancamentoContabilBO per
 * origin, and saves them all through one shared Repositorio.
 */
using DataAccess.Context;
using Domain.ContabilidadeGerencial;
using System;

namespace BusinessObjects.service
{
    public class RateioService
    {
        public void ExecutaRateio(DataTransfer.DTO.RateioDTO rateio)
        {
            Repositorio repositorio = new Repositorio();

            AnoAgricolaBO anoAgricolaBO = repositorio.AnosAgricolas.ConsultaAno(rateio.DataDeReferencia);
            // With no year matching the date, it throws before any entry is built or saved.
            if(anoAgricolaBO == null)
            {
                throw new Exception("Ano não cadastrado!");
            }
            anoAgricolaBO.Repositorio = repositorio;
            rateio.IdAnoAgricola = anoAgricolaBO.Id;

            LancamentoContabil1Factory lcf = new LancamentoContabil1Factory();

            foreach (var origem in rateio.Origens)
            {

                LancamentoContabilBO lancamento = lcf.Cria(rateio, origem);
                repositorio.LancamentosContabeis.Salva(lancamento);
            }
            // This runs only after every origin is processed, so an exception inside the loop
            // skips it.
            repositorio.SubmitChanges();

        }
    }
}
