/*
 * Sets the same kilogram target for every selected packer on every day of an inclusive date range.
 * Lanca checks the input and rejects outsourced packers. It then updates any targets that already
 * exist for those packers and days, creates the missing ones, and saves all of them with one
 * SubmitChanges.
 */
using DataTransfer.DTO;
using Domain.interfaces;
using Domain.Packing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Packing
{
    public class MetaDeEmbaladeiraService
    {
        private const int NumeroMaximoDeDias = 366;

        private readonly IRepositorio repositorio;

        public MetaDeEmbaladeiraService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        public void Lanca(LancamentoDeMetasDeEmbaladeirasDTO lancamento)
        {
            var dataInicial = lancamento.DataInicial.Date;
            var dataFinal = lancamento.DataFinal.Date;
            // Duplicates are removed so each packer is counted once in the existence check and
            // handled once per day. A null list becomes empty and fails the check below.
            var idsEmbaladeiras = (lancamento.IdsEmbaladeiras ?? new List<int>()).Distinct().ToList();

            if (dataInicial == DateTime.MinValue || dataFinal == DateTime.MinValue) throw new Exception("Período não informado!");
            if (dataFinal < dataInicial) throw new Exception("A data final não pode ser anterior à data inicial!");
            // The range is inclusive. For example, 1 Jan to 31 Dec of a leap year gives 365 + 1 =
            // 366 days, which passes, while one more day fails.
            if ((dataFinal - dataInicial).TotalDays + 1 > NumeroMaximoDeDias) throw new Exception($"O período não pode ter mais de {NumeroMaximoDeDias} dias!");
            if (!idsEmbaladeiras.Any()) throw new Exception("Nenhuma embaladeira selecionada!");
            if (lancamento.ProducaoKg < 0) throw new Exception("A meta não pode ser negativa!");

            var embaladeiras = repositorio.Embaladeiras.ListaEmbaladeiras(idsEmbaladeiras);
            if (embaladeiras.Count != idsEmbaladeiras.Count) throw new Exception("Embaladeira não encontrada!");

            // A packer with no employee id counts as outsourced, and all such names go into one
            // message.
            var embaladeirasTerceirizadas = embaladeiras.Where(e => !e.IdFuncionario.HasValue).Select(e => e.Nome).ToList();
            if (embaladeirasTerceirizadas.Any()) throw new Exception("Embaladeiras terceirizadas não têm metas: " + string.Join(", ", embaladeirasTerceirizadas));

            // Keys use the date part only, so stored times of day do not prevent a match in the
            // loop.
            var metasJaCadastradas = repositorio.MetasDeEmbaladeiras.ListaMetas(idsEmbaladeiras, dataInicial, dataFinal).ToDictionary(m => new { m.IdEmbaladeira, Data = m.DataDeReferencia.Date });
            var metasParaSalvar = new List<MetaDeEmbaladeiraBO>();

            for (var data = dataInicial; data <= dataFinal; data = data.AddDays(1))
            {
                foreach (var idEmbaladeira in idsEmbaladeiras)
                {
                    if (!metasJaCadastradas.TryGetValue(new { IdEmbaladeira = idEmbaladeira, Data = data }, out var meta))
                    {
                        meta = new MetaDeEmbaladeiraBO { IdEmbaladeira = idEmbaladeira, DataDeReferencia = data };
                    }

                    // Targets that already exist get the new value rather than being skipped.
                    meta.ProducaoKg = lancamento.ProducaoKg;
                    metasParaSalvar.Add(meta);
                }
            }

            repositorio.MetasDeEmbaladeiras.SalvaMetas(metasParaSalvar);
            repositorio.SubmitChanges();
        }
    }
}
