/*
 * Splits cost amounts from origin cost centers across destination cost centers, producing one
 * accounting entry per origin. Executa first checks that every destination center exists. It then
 * computes total capacity and total production over the distinct destination centers, and counts
 * how many destinations share each location. It calls contabiliza for each origin and validates
 * each resulting entry. contabiliza posts the origin amount on one side and a weighted share for
 * each destination on the other, then asks the entry to adjust that side to the entry value. When
 * no agricultural year id is given, the first origin may save a new year through the shared
 * repository.
 */
using DataTransfer.DTO;
using DataTransfer.Helper;
using Domain.interfaces;
using Domain.service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.ContabilidadeGerencial
{
    public class RateioPecuarioService : BasicService
    {
        public RateioPecuarioService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        public List<Domain.ContabilidadeGerencial.LancamentoContabilBO> Executa(RateioPecuarioDTO rateio)
        {
            List<Domain.ContabilidadeGerencial.LancamentoContabilBO> lancamentos = new List<LancamentoContabilBO>();

            repositorio.CentrosDeCustos.CriaPool();

            // Duplicates are removed because several destinations can share a center, and the
            // count check compares against distinct ids: destinations on centers 5, 5 and 7 expect
            // two centers back.
            List<int> idsCentrosDeCustos = rateio.Destinos.Select(d => d.IdCentroDeCusto).Distinct().ToList();
            List<CentroDeCustoBO> centrosDeCustos = this.repositorio.CentrosDeCustos.Lista(idsCentrosDeCustos);
            if (centrosDeCustos.Count != idsCentrosDeCustos.Count)
            {
                throw new Exception("Um ou mais centros de custos de destino não foram encontrados!");
            }

            // The totals are summed once per distinct center, while each destination later takes
            // its center's full share divided by its location's destination count. Each zero check
            // only stops the method that divides by that total.
            decimal capacidadeTotal = calculaCapacidadeTotal(centrosDeCustos);
            if (rateio.Metodo == "Capacidade" && capacidadeTotal == 0)
            {
                throw new Exception("Não foi possível calcular a capacidade total!");
            }

            decimal producaoTotal = calculaProducaoTotal(centrosDeCustos);
            if (rateio.Metodo == "Produção" && producaoTotal == 0)
            {
                throw new Exception("Não foi possível calcular a produção total!");
            }

            // Maps each location id to the number of destinations naming it, e.g. three lots at
            // location 4 give {4: 3}, so a location's share is split evenly among its lots.
            Dictionary<int, int> contagemDeLotesPorLocal = calculaContagemDeLotesPorLocal(rateio.Destinos);

            foreach (RateioPecuarioDTO.OrigemDTO origem in rateio.Origens)
            {
                Domain.ContabilidadeGerencial.LancamentoContabilBO lancamento = contabiliza(rateio, origem, capacidadeTotal, producaoTotal, contagemDeLotesPorLocal);
                lancamento.Valida();
                lancamentos.Add(lancamento);
            }

            return lancamentos;
        }

        private decimal calculaCapacidadeTotal(IEnumerable<CentroDeCustoBO> centrosDeCustos)
        {
            // Any exception during the sum, such as decimal overflow, becomes 0, which Executa
            // rejects only when the method is Capacidade.
            try
            {
                return centrosDeCustos.Where(d => d.Capacidade.HasValue).Sum(d => d.Capacidade.Value);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private decimal calculaProducaoTotal(IEnumerable<CentroDeCustoBO> centrosDeCustos)
        {
            try
            {
                return centrosDeCustos.Where(d => d.QuantidadeProduzida.HasValue).Sum(d => d.QuantidadeProduzida.Value);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private Dictionary<int, int> calculaContagemDeLotesPorLocal(List<RateioPecuarioDTO.DestinoDTO> destinos)
        {
            // Keys are the destinations' location ids and values their counts; an empty
            // destination list gives an empty dictionary.
            return destinos.GroupBy(d => d.IdLocal).Select(grupo => new { grupo.Key, ContagemDeLotes = grupo.Count() }).ToDictionary(x => x.Key, x => x.ContagemDeLotes);
        }

        private LancamentoContabilBO contabiliza(RateioPecuarioDTO rateio, RateioPecuarioDTO.OrigemDTO origem, decimal capacidadeTotal, decimal producaoTotal, Dictionary<int, int> contagemDeLotesPorLocalDic)
        {
            Domain.ContabilidadeGerencial.AnoAgricolaBO ano;
            // When no agricultural year id is given, one is found or created for the reference
            // date and saved right away if new. The id is written back into rateio, so later
            // origins in the same run skip this lookup.
            if (rateio.IdAnoAgricola == 0)
            {
                ano = repositorio.AnosAgricolas.ConsultaOuCriaAno(rateio.DataReferencia);
                if (ano.Id == 0)
                {
                    repositorio.AnosAgricolas.SalvaAno(ano);
                    repositorio.SubmitChanges();
                    repositorio.AnosAgricolas.LimpaCache();
                }
                rateio.IdAnoAgricola = ano.Id;
            }

            // Valor holds the absolute amount, which the balancing step at the end uses as the
            // target total for the destination side.
            ContabilidadeGerencial.LancamentoContabilBO lancamentoContabilDTO = new ContabilidadeGerencial.LancamentoContabilBO()
            {
                DataReferencia = rateio.DataReferencia,
                Historico = "Rateio",
                IdAnoAgricola = rateio.IdAnoAgricola,
                IdEmpresa = origem.IdEmpresa,
                Origem = "Rateio",
                Valor = Math.Abs(origem.ValorARatear),
                Repositorio = repositorio
            };

            CentroDeCustoBO centroDeCustoOrigem = repositorio.CentrosDeCustos.Consulta(origem.IdCentroDeCusto);
            if (centroDeCustoOrigem == null)
            {
                throw new Exception($"Centro de custos {origem.IdCentroDeCusto} não encontrado!");
            }

            // A positive amount credits the origin center and a negative one debits its absolute
            // value, both rounded to cents. Destinations take the opposite side.
            ContabilidadeGerencial.LancamentoContabilBO.Partida partidaOrigemDTO = new ContabilidadeGerencial.LancamentoContabilBO.Partida()
            {
                IdCentroDeCustos = origem.IdCentroDeCusto,
                IdContaContabil = origem.IdConta,
                IdUnidadeDeNegocios = centroDeCustoOrigem.IdUnidade,
                ValorCredito = origem.ValorARatear > 0 ? Math.Round(origem.ValorARatear, 2) : (decimal?)null,
                ValorDebito = origem.ValorARatear < 0 ? Math.Round(Math.Abs(-origem.ValorARatear), 2) : (decimal?)null,
            };
            lancamentoContabilDTO.AdicionaPartida(partidaOrigemDTO);

            foreach (RateioPecuarioDTO.DestinoDTO destino in rateio.Destinos)
            {
                ContabilidadeGerencial.LancamentoContabilBO.Partida partidaDestinoDTO = new ContabilidadeGerencial.LancamentoContabilBO.Partida()
                {
                    IdCentroDeCustos = destino.IdCentroDeCusto,
                    IdContaContabil = origem.IdConta,
                    IdUnidadeDeNegocios = destino.IdUnidadeDeNegocio,
                    TipoDeVinculo = destino.IdLote.HasValue ? "Lote de animais" : null,
                    IdVinculo = destino.IdLote,
                };

                CentroDeCustoBO centroDeCustoDestino = repositorio.CentrosDeCustos.Consulta(destino.IdCentroDeCusto);
                if (centroDeCustoDestino == null)
                {
                    throw new Exception($"Centro de custos {destino.IdCentroDeCusto} não encontrado!");
                }

                // Falls back to 1 when the location is missing from the map, although Executa
                // counts every destination's location.
                int contagemDeLotesPorLocal = contagemDeLotesPorLocalDic.ContainsKey(destino.IdLocal) ? contagemDeLotesPorLocalDic[destino.IdLocal] : 1;

                // For a method name matching no case, the destination partida is still added, with
                // neither debit nor credit set.
                switch (rateio.Metodo)
                {
                    case "Capacidade":
                        if (!centroDeCustoDestino.Capacidade.HasValue)
                        {
                            // continue skips the destination altogether, so centers without
                            // capacity or with zero capacity receive no partida.
                            continue;
                        }
                        if (centroDeCustoDestino.Capacidade == 0)
                        {
                            continue;
                        }
                        // Example: amount 1000, total capacity 400, and this center at capacity
                        // 100 shared by 2 lots at its location give 1000 / 400 * 100 / 2 = 125.00
                        // debit per lot. A negative amount lands on the credit side instead.
                        decimal percentagemDeCapacidade = (origem.ValorARatear / capacidadeTotal);
                        partidaDestinoDTO.ValorDebito = percentagemDeCapacidade > 0 ? Math.Round(percentagemDeCapacidade * centroDeCustoDestino.Capacidade.Value / contagemDeLotesPorLocal, 2) : (decimal?)null;
                        partidaDestinoDTO.ValorCredito = percentagemDeCapacidade < 0 ? Math.Round(-percentagemDeCapacidade * centroDeCustoDestino.Capacidade.Value / contagemDeLotesPorLocal, 2) : (decimal?)null;
                        break;

                    case "Produção":
                        if (!centroDeCustoDestino.QuantidadeProduzida.HasValue)
                        {
                            continue;
                        }
                        if (centroDeCustoDestino.QuantidadeProduzida == 0)
                        {
                            continue;
                        }
                        // Same proportional split as Capacidade, weighted by each center's
                        // produced quantity over the total production.
                        decimal percentagemDeProducao = (origem.ValorARatear / producaoTotal);
                        partidaDestinoDTO.ValorDebito = percentagemDeProducao > 0 ? Math.Round(percentagemDeProducao * centroDeCustoDestino.QuantidadeProduzida.Value / contagemDeLotesPorLocal, 2) : (decimal?)null;
                        partidaDestinoDTO.ValorCredito = percentagemDeProducao < 0 ? Math.Round(-percentagemDeProducao * centroDeCustoDestino.QuantidadeProduzida.Value / contagemDeLotesPorLocal, 2) : (decimal?)null;
                        break;

                    case "Percentagem":
                        // Percentagem is divided by 100, so 30 on an amount of 500 gives a 150.00
                        // debit. The per-location lot count is not applied here.
                        if (destino.Percentagem == 0)
                        {
                            continue;
                        }
                        partidaDestinoDTO.ValorDebito = origem.ValorARatear > 0 ? Math.Round(origem.ValorARatear * destino.Percentagem / 100, 2) : (decimal?)null;
                        partidaDestinoDTO.ValorCredito = origem.ValorARatear < 0 ? Math.Round(-origem.ValorARatear * destino.Percentagem / 100, 2) : (decimal?)null;
                        break;
                }

                lancamentoContabilDTO.AdicionaPartida(partidaDestinoDTO);
            }

            // Per-destination rounding to cents can leave the destination side off from the entry
            // value, so the absolute entry value is passed as the target. The debit side is
            // adjusted for positive amounts; zero or negative amounts take the credit branch.
            if (origem.ValorARatear > 0)
            {
                lancamentoContabilDTO.AjustaDebitos(lancamentoContabilDTO.Valor.Value);
            }
            else
            {
                lancamentoContabilDTO.AjustaCreditos(lancamentoContabilDTO.Valor.Value);
            }

            lancamentoContabilDTO.RemovePartidasZeradas();

            return lancamentoContabilDTO;
        }
    }
}
