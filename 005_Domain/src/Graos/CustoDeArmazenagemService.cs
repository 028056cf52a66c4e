/*
 * Builds one stock item's storage charges per location and fortnight, and moves saved charge
 * records into and out of the billing queue. CalculaCustos creates one record per location and
 * fortnight starting at the earliest stock movement. It then fills entries and exits from grouped
 * movements, adds reception charges from ticket moisture, and runs a cumulative pass for base,
 * technical loss, stock and storage charge, returning only fortnights from QuinzenaInicial on.
 * EnviaParaFaturamento and RemoveDaFilaDeFaturamento finish all their checks before they save
 * anything, and they link or unlink billable items through the shared repository.
 * ZeraQuebrasTecnicas clears technical loss on chosen records and rebuilds the stock chain from
 * the first chosen fortnight.
 */
using DataTransfer.DTO;
using Domain.Vendas;
using Infra.Extensions;
using Infra.Type;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Graos
{
    /// <summary>
    /// Holds only the repository given to the constructor; every method reads through it, and the
    /// saving methods commit with SubmitChanges.
    /// </summary>
    public class CustoDeArmazenagemService : service.BasicService
    {
        public CustoDeArmazenagemService(interfaces.IRepositorio repositorio) => this.repositorio = repositorio;

        /// <summary>
        /// The four steps must run in this order: movements set Entradas and Saidas, reception adds
        /// charges to the same records, and the storage pass reads Entradas, Saidas and earlier
        /// QuebraTecnica values. The local functions capture custos and
        /// quinzenaDoPrimeiroMovimento, and both are assigned before any of these functions is
        /// called.
        /// </summary>
        public List<CustoDeArmazenagemBO> CalculaCustos(ParametrosCustosDeArmazenagemDTO parametros, IEnumerable<UmidadePorRomaneioDTO> umidadesPorRomaneio)
        {
            var dataDoPrimeiroMovimento = repositorio.MovimentosDeEstoque.ConsultaMenorDataDeReferencia(parametros.IdsLocaisDeArmazenagem, parametros.IdItemDeEstoque);
            // The list starts at the first movement rather than at QuinzenaInicial, so stock and
            // base carry balances from earlier movements. With no movement at all, it starts at a
            // copy of QuinzenaInicial.
            var quinzenaDoPrimeiroMovimento = dataDoPrimeiroMovimento == null ? parametros.QuinzenaInicial.Clona() : new Quinzena(dataDoPrimeiroMovimento.Value);

            // criação da lista de custos
            var custos = criaListaDeCustos();

            // entradas e saídas conforme movimentos de estoque
            agregaMovimentosDeEstoque();

            // cálculo dos custos de recepção conforme umidades dos romaneios
            calculaCustosDeRecepcao();

            calculaCustosDeArmazenagem();

            // Fortnights before QuinzenaInicial were needed only to build up stock and base;
            // dropping them here makes the result start at QuinzenaInicial even when movements
            // begin earlier.
            var custosTruncados = custos.Where(c => c.Quinzena.MaiorOuIgualA(parametros.QuinzenaInicial)).ToList();
            return custosTruncados;


            // Each location gets one record per fortnight, from the first-movement fortnight
            // through QuinzenaFinal inclusive. If the first movement falls after QuinzenaFinal,
            // the loop body never runs and that location gets no records. Each location clones the
            // start because Incrementa advances the cursor it is called on.
            List<CustoDeArmazenagemBO> criaListaDeCustos()
            {
                var lstCustos = new List<CustoDeArmazenagemBO>();
                foreach (var idLocalDeArmazenagem in parametros.IdsLocaisDeArmazenagem)
                {
                    var quinzenaAtual = quinzenaDoPrimeiroMovimento.Clona();
                    while (parametros.QuinzenaFinal.MaiorOuIgualA(quinzenaAtual))
                    {
                        var custo = new CustoDeArmazenagemBO
                                    {
                                        IdLocalDeArmazenagem = idLocalDeArmazenagem,
                                        IdItemDeEstoque = parametros.IdItemDeEstoque,
                                        NumeroDaQuinzena = quinzenaAtual.Numero,
                                        Ano = quinzenaAtual.Ano,
                                        Mes = quinzenaAtual.Mes,
                                        Repositorio = repositorio
                                    };
                        lstCustos.Add(custo);
                        quinzenaAtual.Incrementa(1);
                    }
                }
                return lstCustos;
            }

            // Sums quantities per location, item and calendar fortnight, where days 1 to 15 are
            // fortnight 1 and later days are fortnight 2. Natureza values other than ENTRADA and
            // SAIDA add nothing to either sum.
            void agregaMovimentosDeEstoque()
            {
                var movimentos = repositorio.MovimentosDeEstoque.QueryMovimentos
                    .Where(movimento => parametros.IdsLocaisDeArmazenagem.Contains(movimento.IdLocal)
                                     && movimento.IdItem == parametros.IdItemDeEstoque
                                     && movimento.DataReferencia >= quinzenaDoPrimeiroMovimento.DataInicial
                                     && movimento.DataReferencia <= parametros.QuinzenaFinal.DataFinal);

                var produtoAgrupado = from movimento in movimentos
                                      group movimento by new
                                      {
                                          movimento.IdLocal,
                                          movimento.IdItem,
                                          Ano = movimento.DataReferencia.Year,
                                          Mes = movimento.DataReferencia.Month,
                                          NumeroDaQuinzena = movimento.DataReferencia.Day <= 15 ? 1 : 2
                                      }
                                      into grupo
                                      select new
                                      {
                                          grupo.Key.IdLocal,
                                          grupo.Key.IdItem,
                                          grupo.Key.Ano,
                                          grupo.Key.Mes,
                                          grupo.Key.NumeroDaQuinzena,
                                          Entradas = grupo.Sum(m => m.Natureza == "ENTRADA" ? m.Quantidade : 0),
                                          Saidas = grupo.Sum(m => m.Natureza == "SAIDA" ? m.Quantidade : 0)
                                      };

                // Runs the repository query once, before matching.
                var movimentosAgrupados = produtoAgrupado.ToList();

                // ToDictionary throws if two records return the same hash code.
                var hcCustos = custos.ToDictionary(c => c.GetHashCode());
                foreach (var movimento in movimentosAgrupados)
                {
                    // The key pads each field to a fixed width: local 7, item 123, month 3 and
                    // fortnight 2 give 007, 00123, the four-digit year, 03 and 2, joined into one
                    // string. A group finds its record only when that record's GetHashCode equals
                    // this string's hash, and groups with no match are ignored.
                    var hc = (movimento.IdLocal.ToString("000")
                            + movimento.IdItem.ToString("00000")
                            + movimento.Ano.ToString("0000")
                            + movimento.Mes.ToString("00")
                            + movimento.NumeroDaQuinzena.ToString("0")).GetHashCode();
                    if (hcCustos.ContainsKey(hc))
                    {
                        var custo = hcCustos[hc];
                        // Assignment rather than addition is enough because each grouping key
                        // occurs once; the int casts drop any fractional part of the sums.
                        custo.Entradas = (int)movimento.Entradas;
                        custo.Saidas = (int)movimento.Saidas;
                    }
                }
            }

            void calculaCustosDeRecepcao()
            {
                var itemTabela = repositorio.TabelasDeCustosDeRecepcao.Consulta(parametros.IdTabelaDeCustosDeRecepcao);
                // A missing table stops the whole calculation, so no partial result is returned.
                if (itemTabela == null) throw new Exception("Tabela de custos de recepção não encontrada!");

                var hcCustos = custos.ToDictionary(c => c.GetHashCode());

                foreach (var romaneio in umidadesPorRomaneio)
                {
                    // The applicable band is the one with the lowest moisture limit at or above
                    // the reading. With bands at 14, 16 and 18 and a reading of 15.2, the 16 band
                    // applies; a reading above every band finds none, and that ticket adds no
                    // charge.
                    var faixaAplicavel = itemTabela.Faixas.Where(f => f.Umidade >= romaneio.PercentagemObservada).OrderBy(f => f.Umidade).FirstOrDefault();

                    if (faixaAplicavel != null)
                    {
                        // Same key format as the movement matching, built from the destination
                        // location and the ticket's own year, month and fortnight.
                        var hc = (romaneio.IdLocalDestino.ToString("000")
                                + romaneio.IdItemDeEstoque.ToString("00000")
                                + romaneio.Ano.ToString("0000")
                                + romaneio.Mes.ToString("00")
                                + romaneio.Quinzena.ToString("0")).GetHashCode();

                        if (hcCustos.ContainsKey(hc))
                        {
                            var custo = hcCustos[hc];
                            // Net weight divided by 1000 gives tonnes. Charges add up over all
                            // tickets that fall in the same fortnight.
                            var toneladas = (decimal)romaneio.PesoLiquidoDestino / 1000;
                            // Any form other than the exact text "Monetária" is charged as
                            // retention. Retention turns the band percentage of the tonnage back
                            // into weight: a net weight of 30000 gives 30 tonnes, and a 2% band
                            // gives 30 × 2 / 100 × 1000 = 600. decimal.Round rounds midpoints to
                            // even.
                            if (parametros.FormaDeCobrancaDosCustosDeRecepcao == "Monetária")
                                custo.CustoRecepcao += decimal.Round(toneladas * faixaAplicavel.CustoPorTonelada, 2);
                            else
                                custo.RetencaoRecepcao += (int)decimal.Round(toneladas * faixaAplicavel.PercDeRetencao / 100 * 1000, 0);
                        }
                    }
                }
            }

            // Processes each location's records in fortnight order. Order inside the loop matters:
            // earlier QuebraTecnica values are already final when a later index sums them, and
            // Estoque reads the previous record's updated values.
            void calculaCustosDeArmazenagem()
            {
                var grupos = (from custo in custos
                              group custo by new
                              {
                                  custo.IdLocalDeArmazenagem,
                                  custo.IdItemDeEstoque
                              }
                              into grupo
                              select new
                              {
                                  grupo.Key.IdLocalDeArmazenagem,
                                  grupo.Key.IdItemDeEstoque,
                                  Custos = grupo.OrderBy(c => c.Quinzena.ToInteger).ToList()
                              }).ToList();

                foreach (var grupo in grupos)
                {
                    for (int i = 0; i < grupo.Custos.Count; i++)
                    {
                        var custo = grupo.Custos[i];

                        // base de cálculo
                        var entradas2QuinzenasAtras = i >= 2 ? grupo.Custos.Take(i - 1).Sum(c => c.Entradas) : 0;
                        // Entries count only from fortnights at least two before the current one
                        // (indices 0 to i-2), while exits count up to and including the current
                        // one and losses count all earlier ones. At i = 3, with entries of 10000
                        // at index 0 and 5000 at index 1, exits of 2000 at index 2 and no losses,
                        // the base is 15000 - 2000 = 13000.
                        var saidas2QuinzenasAFrente = grupo.Custos.Take(i + 1).Sum(c => c.Saidas);
                        var quebraTecnicaQuinzenaInformada = i >= 1 ? grupo.Custos.Take(i).Sum(c => c.QuebraTecnica) : 0;
                        custo.BaseDeCalculo = entradas2QuinzenasAtras - saidas2QuinzenasAFrente - quebraTecnicaQuinzenaInformada;
                        // A negative base is clamped to zero, so exits beyond the counted entries
                        // produce no charge.
                        if (custo.BaseDeCalculo < 0) custo.BaseDeCalculo = 0;

                        // quebra técnica
                        custo.QuebraTecnica = custo.Quinzena.MaiorOuIgualA(parametros.QuinzenaInicial)
                                            ? (int)Math.Round(custo.BaseDeCalculo * (parametros.PercentagemDeQuebraTecnica / 100), 0)
                                            : 0;

                        // saldo atual de estoque
                        var estoqueQuinzenaAnterior = i < 1 ? 0 : grupo.Custos[i - 1].Estoque;
                        var quebraTecnicaQuinzenaAnterior = i < 1 ? 0 : grupo.Custos[i - 1].QuebraTecnica;
                        // Running balance: previous stock plus this fortnight's movements, minus
                        // the previous fortnight's technical loss.
                        custo.Estoque = estoqueQuinzenaAnterior + custo.Entradas - custo.Saidas - quebraTecnicaQuinzenaAnterior;

                        // custos de armazenagem
                        if (parametros.FormaDeCobrancaoDosCustosDeArmazenagem == "Retenção de produto")
                            custo.RetencaoArmazenagem = (int)decimal.Round(custo.BaseDeCalculo * (parametros.TaxaDeArmazenagem / 100), 0);
                        else
                        {
                            var toneladas = (decimal)custo.BaseDeCalculo / 1000;
                            custo.CustoArmazenagem = decimal.Round(toneladas * parametros.TaxaDeArmazenagem, 2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each check throws before anything is saved: all ids must be found, none may already be
        /// linked, each needs a positive monetary cost, both parameterised ledger accounts must
        /// exist, and every location needs a complete contract. Repeated ids pass because the count
        /// is compared with the distinct ids.
        /// </summary>
        public List<Vendas.FaturavelBO> EnviaParaFaturamento(IEnumerable<int> idsCustos)
        {
            // recuperação dos custos marcados pelo usuário para serem faturados
            var custos = repositorio.CustosDeArmazenagem.ListaCustos(idsCustos);
            if (custos.Count != idsCustos.Distinct().Count())
                throw new Exception("Falha ao recuperar os registros de custos de armazenagem!");
            repositorio.Associa(custos);

            // verifica se alguma quinzena já foi enviada para faturamento
            var quinzenasComFaturavelVinculado = custos.Where(c => c.IdFaturavel != null).Select(c => c.Quinzena.Descricao).ToList();
            if (quinzenasComFaturavelVinculado.Any())
                throw new Exception("Quinzenas já enviadas para faturamento:\r\n\r\n" + string.Join("\r\n", quinzenasComFaturavelVinculado));

            // verifica se existe alguma quinzena que não tenha algum custo a faturar
            var custosZerados = custos.Where(c => c.CustoMonetario <= decimal.Zero).Select(c => c.Quinzena.Descricao).ToList();
            if (custosZerados.Any())
                throw new Exception("Quinzenas sem custos monetários de recepção ou armazenagem a faturar:\r\n\r\n" + string.Join("\r\n", custosZerados));

            // verifica se as contas contábeis parametrizadas existem
            if (repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_CLIENTES") is null)
                throw new Exception("Conta contábil de clientes não encontrada! Verifique o parâmetro de sistema CONTA_CONTABIL_CLIENTES.");
            if (repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_RECEITAS_CUSTOS_DE_ARMAZENAGEM") is null)
                throw new Exception("Conta contábil de receitas de custos de armazenagem não encontrada! Verifique o parâmetro de sistema CONTA_CONTABIL_RECEITAS_CUSTOS_DE_ARMAZENAGEM.");

            // verifica se existem contratos vinculados
            var contratos = new Dictionary<int, ContratoDeArmazenagemBO>();
            // Problems are gathered across all locations, so a single exception lists every
            // incomplete contract.
            var erros = new List<string>();
            foreach (var idLocalDeArmazenagem in custos.Select(c => c.IdLocalDeArmazenagem).Distinct())
            {
                var local = repositorio.LocaisDeArmazenagem.ConsultaLocal(idLocalDeArmazenagem);
                var nomeDoLocal = local?.Nome ?? $@"local {idLocalDeArmazenagem}";
                var idContrato = repositorio.ContratosDeArmazenagem.ConsultaIdDoContratoDoLocal(idLocalDeArmazenagem, 0);
                var contrato = idContrato is null ? null : repositorio.ContratosDeArmazenagem.Consulta(idContrato.Value);
                if (contrato is null)
                    erros.Add($@"{nomeDoLocal}: local sem contrato de armazenagem");
                else
                {
                    if (contrato.IdCliente is null)
                        erros.Add($@"Contrato {contrato.Id} ({nomeDoLocal}): cliente não informado");
                    if (contrato.IdUnidadeDeNegocio is null)
                        erros.Add($@"Contrato {contrato.Id} ({nomeDoLocal}): unidade de negócio não informada");
                    // An incomplete contract is still stored, but the check below throws before it
                    // is used.
                    contratos.Add(idLocalDeArmazenagem, contrato);
                }
            }
            if (erros.Any())
                throw new Exception("Envio para faturamento não realizado. Complete os contratos:\r\n\r\n" + string.Join("\r\n", erros));

            // calcula os faturáveis
            var faturaveis = custos
                             .Select(custo => new
                             {
                                 custo,
                                 contrato = contratos[custo.IdLocalDeArmazenagem]
                             })
                             .Select(a => new
                             {
                                 a.custo,
                                 a.contrato,
                                 nomeDoLocal = repositorio.LocaisDeArmazenagem.ConsultaLocal(a.custo.IdLocalDeArmazenagem).Nome
                             })
                             .Select(a => a.custo.CriaFaturavel(a.contrato, a.nomeDoLocal))
                             .ToList();

            // salva os faturáveis
            repositorio.Faturaveis.Salva(faturaveis);
            // Faturáveis are committed before costs are linked, so the Id values read below are
            // the ones the faturáveis hold after this save.
            repositorio.SubmitChanges();

            // associa os faturáveis aos custos
            var faturaveisPorIdCusto = faturaveis.ToDictionary(f => f.IdOrigem);
            foreach (var c in custos)
                c.IdFaturavel = faturaveisPorIdCusto[c.Id].Id;

            // salva os custos com os ids dos faturáveis vinculados
            repositorio.CustosDeArmazenagem.SalvaCustos(custos);
            // A second commit stores the links, so sending spans two commits.
            repositorio.SubmitChanges();

            return faturaveis;
        }

        /// <summary>
        /// Returns the ids of the deleted faturáveis. recuperaCustos must run before the
        /// IdFaturavel.Value projection: it throws its own message for any cost without a
        /// faturável, where Value would otherwise fail.
        /// </summary>
        public List<int> RemoveDaFilaDeFaturamento(IEnumerable<int> idsCustos)
        {
            var custos = recuperaCustos();
            var idsFaturaveis = custos.Select(c => c.IdFaturavel.Value).ToList();            
            validaFaturaveis();            
            // Costs are unlinked and committed before the faturáveis are deleted, so the delete
            // runs when no record in this set still points at them.
            desvinculaFaturaveis();
            repositorio.Faturaveis.Exclui(idsFaturaveis);
            repositorio.SubmitChanges();
            return idsFaturaveis;

            List<CustoDeArmazenagemBO> recuperaCustos()
            {
                var custos = repositorio.CustosDeArmazenagem.ListaCustos(idsCustos);
                if (custos.Count != idsCustos.Distinct().Count())
                    throw new Exception("Falha ao recuperar os registros de custos de armazenagem!");

                var quinzenasSemFaturavel = custos.Where(c => !c.IdFaturavel.HasValue).Select(c => c.Quinzena.Descricao).ToList();
                if (quinzenasSemFaturavel.Any())
                    throw new Exception("Quinzenas não enviadas para faturamento:\r\n\r\n" + string.Join("\r\n", quinzenasSemFaturavel));
                return custos;
            }

            void validaFaturaveis()
            {
                // A faturável may leave the queue only while its situation is exactly "Faturamento
                // autorizado" and it has no invoice or receipt item. Every failing cost is listed
                // in one exception.
                var faturaveis = repositorio.Faturaveis.Lista(idsFaturaveis).ToDictionary(f => f.Id);
                var erros = new List<string>();
                foreach (var custo in custos)
                {
                    if (!faturaveis.TryGetValue(custo.IdFaturavel.Value, out var faturavel))
                        erros.Add($@"{custo.Quinzena.Descricao}: faturável {custo.IdFaturavel} não encontrado");
                    else if (faturavel.Situacao != "Faturamento autorizado" || faturavel.IdItemDeNotaFiscal is not null || faturavel.IdItemDeRecibo is not null)
                        erros.Add($@"{custo.Quinzena.Descricao}: faturável {faturavel.Id} na situação ""{faturavel.Situacao}""{(faturavel.IdItemDeNotaFiscal is not null || faturavel.IdItemDeRecibo is not null ? " e já vinculado a documento" : string.Empty)}");
                }
                if (erros.Any())
                    throw new Exception("Remoção não realizada. Faturáveis que não podem sair da fila de faturamento:\r\n\r\n" + string.Join("\r\n", erros));
            }
             
            void desvinculaFaturaveis()
            {
                foreach (var c in custos)
                    c.IdFaturavel = null;
                repositorio.CustosDeArmazenagem.SalvaCustos(custos);
                repositorio.SubmitChanges();
            }
        }

        /// <summary>
        /// Works only on the location and item of the first chosen record; chosen records for
        /// another location or item neither set the start nor change. The count is compared with
        /// all input ids, so a repeated id throws, and an empty selection fails at First.
        /// </summary>
        public void ZeraQuebrasTecnicas(IEnumerable<int> idsCustos)
        {
            // recuperação dos custos escolhidos
            var hcCustos = repositorio.CustosDeArmazenagem.ListaCustos(idsCustos).ToDictionary(c => c.Id);
            if (hcCustos.Count != idsCustos.Count())
                throw new Exception("Falha ao recuperar os custos!");

            // recuperação da quinzena inicial e final
            repositorio.Associa(hcCustos.Values);
            var idLocalDeArmazenagem = hcCustos.Values.First().IdLocalDeArmazenagem;
            var idItemEstoque = hcCustos.Values.First().IdItemDeEstoque;
            var custos = repositorio.CustosDeArmazenagem.ListaCustos(idLocalDeArmazenagem, idItemEstoque);
            var custosEscolhidos = hcCustos.Values.Where(c => c.IdLocalDeArmazenagem == idLocalDeArmazenagem && c.IdItemDeEstoque == idItemEstoque).ToList();
            // The start is found field by field: lowest year, then lowest month within that year,
            // then lowest fortnight within that month.
            var anoInicial = custosEscolhidos.Min(c => c.Ano);
            var mesInicial = custosEscolhidos.Where(c => c.Ano == anoInicial).Min(c => c.Mes);
            var numeroDaQuinzenaInicial = custosEscolhidos.Where(c => c.Ano == anoInicial && c.Mes == mesInicial).Min(c => c.NumeroDaQuinzena);
            // This is the earliest chosen fortnight for the local and item. Stored fortnights
            // before it keep their values and carry their stock into the recalculation.
            var quinzenaInicial = new Quinzena(anoInicial, mesInicial, numeroDaQuinzenaInicial);

            // atualização das quinzenas seguintes
            var custosEditados = new List<CustoDeArmazenagemBO>();
            // Without a stored fortnight before the start, the first fortnight keeps its stored
            // stock, which may carry a balance from before the first stored fortnight.
            CustoDeArmazenagemBO custoQuinzenaAnterior = null;
            // Each element is treated as following the one before, so this loop relies on custos
            // arriving in fortnight order.
            foreach (var custo in custos)
            {
                if (quinzenaInicial.MaiorQue(custo.Quinzena))
                    custoQuinzenaAnterior = custo;
                else
                {                    
                    // The rebuilt stock uses the previous record's QuebraTecnica after
                    // ZeraQuebraTecnica has run on it, so a zeroed loss flows into every later
                    // fortnight. Later records that were not chosen keep their own loss.
                    if (custoQuinzenaAnterior != null)
                        custo.Estoque = custoQuinzenaAnterior.Estoque + custo.Entradas - custo.Saidas - custoQuinzenaAnterior.QuebraTecnica;
                    if (hcCustos.ContainsKey(custo.Id)) custo.ZeraQuebraTecnica();
                    custosEditados.Add(custo);
                    custoQuinzenaAnterior = custo;
                }
            }
            // Only records from the start fortnight on are saved; earlier ones stay as stored.
            repositorio.CustosDeArmazenagem.SalvaCustos(custosEditados);
            repositorio.SubmitChanges();
        }
    }
}
