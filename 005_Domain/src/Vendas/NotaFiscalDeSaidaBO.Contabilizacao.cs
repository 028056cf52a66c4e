/*
 * Turns an outgoing invoice into management-accounting entries, with one method for each kind of
 * operation: stock movement, direct shipment and its return, sale, purchase return, and an entry
 * the company issues for itself. Each method builds a LancamentoContabilBO with the exit date,
 * company, crop year, this invoice's Id and the invoice's repository. It then adds debit and
 * credit partidas computed from the items, sets Valor from the total of one side, and calls Valida
 * just before returning the entry. Every method reads IdAnoAgricola.Value, so the invoice must
 * have a crop year. Some methods also throw their own exceptions when a required account is
 * missing.
 */
using Domain.Financeiro;
using Infra.TypeExtension;
using System;
using System.Linq;
using Constants.VO;

namespace Domain.Vendas
{
    public partial class NotaFiscalDeSaidaBO : BasicBO
    {
        /// <summary>
        /// Builds the stock-movement entry. Each item with a stock movement debits its stock
        /// group's account and credits a cost-of-goods account, both for the movement's value. For
        /// example, movements of 100 and 50 give debits 100 and 50, credits 100 and 50, and Valor
        /// 150.
        /// </summary>
        public Domain.ContabilidadeGerencial.LancamentoContabilBO ContabilizaEntradasEmEstoque()
        {
            var lancamento = new ContabilidadeGerencial.LancamentoContabilBO
            {
                DataReferencia = DataDeSaida.Date,
                Historico = "NF " + NumeroNotaFiscal + "/" + SerieNotaFiscal.Trim() + " " + NaturezaDeOperacao.Descricao.Trim() + " DE " + Cliente.Nome.Trim(),
                IdAnoAgricola = IdAnoAgricola.Value,
                IdEmpresa = IdEmpresa,
                IdOrigem = this.Id,
                Origem = "Baixa de Estoque NF Saída",
                Repositorio = repositorio
            };

            // Items without a MovimentoDeEstoque are skipped. If no item has one, the entry has no
            // partidas and the debit sum below gives 0.
            var lstIts = Itens.Where(i => i.MovimentoDeEstoque != null).ToList();

            // All debits are added before any credit, so the partidas list holds a debit block
            // followed by a credit block.
            foreach (var item in lstIts)
            {
                var partida = new ContabilidadeGerencial.LancamentoContabilBO.Partida
                {
                    IdContaContabil = item.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                    ValorDebito = item.MovimentoDeEstoque.Valor
                };

                lancamento.AdicionaPartida(partida);
            }

            foreach (var item in lstIts)
            {
                var partida = new ContabilidadeGerencial.LancamentoContabilBO.Partida
                {
                    IdContaContabil = item.ItemDeEstoque.Cultura?.ContaCmv?.Id ?? ContaCmvGeral.Id,
                    IdUnidadeDeNegocios = item.CodificacaoDoDebito?.IdUnidadeDeNegocio,
                    ValorCredito = item.MovimentoDeEstoque.Valor
                };

                lancamento.AdicionaPartida(partida);
            }

            // Valor is taken from the debits before ConsolidaPartidas runs, and the debits match
            // the credits item by item.
            lancamento.Valor = lancamento.Debitos.Sum(d => d.ValorDebito.Value);
            lancamento.ConsolidaPartidas();
            lancamento.Valida();

            return lancamento;
        }

        /// <summary>
        /// Builds the direct-shipment entry for items with crop origins. The CMV account is debited
        /// with half of each item's net value. Each origin crop's culture-in-formation account is
        /// credited with its percentage of the full net value. AjustaCreditos is then given the
        /// debit total.
        /// </summary>
        public Domain.ContabilidadeGerencial.LancamentoContabilBO ContabilizaEmbarqueDireto()
        {
            var lancamento = new ContabilidadeGerencial.LancamentoContabilBO
            {
                DataReferencia = DataDeSaida.Date,
                Historico = "NF " + NumeroNotaFiscal + "/" + SerieNotaFiscal.Trim() + " " + NaturezaDeOperacao.Descricao.Trim() + " A " + Cliente.Nome.Trim(),
                IdAnoAgricola = IdAnoAgricola.Value,
                IdEmpresa = IdEmpresa,
                IdOrigem = this.Id,
                Origem = "Embarque Direto NF Saída",
                Repositorio = repositorio
            };

            // Only items with at least one LavouraDeOrigem take part. This makes the First() call
            // below safe for every listed item.
            var lstIts = Itens.Where(i => i.LavourasDeOrigem != null && i.LavourasDeOrigem.Any()).ToList();

            foreach (var item in lstIts)
            {
                var partida = new ContabilidadeGerencial.LancamentoContabilBO.Partida
                {
                    IdContaContabil = item.ItemDeEstoque.Cultura?.ContaCmv?.Id ?? ContaCmvGeral.Id,
                    IdUnidadeDeNegocios = item.CodificacaoDoCredito == null || item.CodificacaoDoCredito.IdContaContabil == 0
                        ? item.LavourasDeOrigem.First().Lavoura.Fazenda.IdUnidadeDeNegocio
                        : item.CodificacaoDoCredito.IdUnidadeDeNegocio,
                    ValorDebito = decimal.Round(item.ValorLiquido * 0.5M, 2)
                };

                lancamento.AdicionaPartida(partida);
            }

            foreach (var item in lstIts)
            {
                foreach (var laco in item.LavourasDeOrigem)
                {
                    var partida = new ContabilidadeGerencial.LancamentoContabilBO.Partida
                    {
                        IdContaContabil = laco.Lavoura.Cultura.ContaCulturasEmFormacao.Id,
                        ValorCredito = decimal.Round(item.ValorLiquido * laco.Percentagem / 100, 2)
                    };

                    lancamento.AdicionaPartida(partida);
                }

            }

            // Valor must be set before AjustaCreditos because its value is passed in.
            // Consolidation and validation follow the adjustment.
            lancamento.Valor = lancamento.Debitos.Sum(d => d.ValorDebito.Value);
            lancamento.AjustaCreditos(lancamento.Valor.Value);
            lancamento.ConsolidaPartidas();
            lancamento.Valida();

            return lancamento;
        }

        /// <summary>
        /// Mirrors ContabilizaEmbarqueDireto with the sides swapped. Origin crops are debited by
        /// percentage of the net value, and CMV is credited with half of it. The credit total
        /// drives AjustaDebitos. The entry keeps the same Origem text as the shipment.
        /// </summary>
        public Domain.ContabilidadeGerencial.LancamentoContabilBO ContabilizaDevolucaoDeEmbarqueDireto()
        {
            var lancamento = new ContabilidadeGerencial.LancamentoContabilBO
            {
                DataReferencia = DataDeSaida.Date,
                Historico = "NF " + NumeroNotaFiscal + "/" + SerieNotaFiscal.Trim() + " " + NaturezaDeOperacao.Descricao.Trim() + " A " + Cliente.Nome.Trim(),
                IdAnoAgricola = IdAnoAgricola.Value,
                IdEmpresa = IdEmpresa,
                IdOrigem = this.Id,
                Origem = "Embarque Direto NF Saída",
                Repositorio = repositorio
            };

            var lstIts = Itens.Where(i => i.LavourasDeOrigem != null && i.LavourasDeOrigem.Any()).ToList();

            foreach (var item in lstIts)
            {
                foreach (var laco in item.LavourasDeOrigem)
                {
                    var partida = new ContabilidadeGerencial.LancamentoContabilBO.Partida
                    {
                        IdContaContabil = laco.Lavoura.Cultura.ContaCulturasEmFormacao.Id,
                        ValorDebito = decimal.Round(item.ValorLiquido * laco.Percentagem / 100, 2)
                    };

                    lancamento.AdicionaPartida(partida);
                }

            }

            foreach (var item in lstIts)
            {
                var partida = new ContabilidadeGerencial.LancamentoContabilBO.Partida
                {
                    IdContaContabil = item.ItemDeEstoque.Cultura?.ContaCmv?.Id ?? ContaCmvGeral.Id,
                    IdUnidadeDeNegocios = item.CodificacaoDoCredito == null || item.CodificacaoDoCredito.IdContaContabil == 0
                                        ? item.LavourasDeOrigem.First().Lavoura.Fazenda.IdUnidadeDeNegocio
                                        : item.CodificacaoDoCredito.IdUnidadeDeNegocio,
                    ValorCredito = decimal.Round(item.ValorLiquido * 0.5M, 2)
                };

                lancamento.AdicionaPartida(partida);
            }

            // Here Valor is the credit total, because the half-value side is the credit side in a
            // return.
            lancamento.Valor = lancamento.Creditos.Sum(d => d.ValorCredito.Value);
            lancamento.AjustaDebitos(lancamento.Valor.Value);
            lancamento.ConsolidaPartidas();
            lancamento.Valida();

            return lancamento;
        }

        /// <summary>
        /// Builds the sale entry. It debits the client account, then credits one partida per pair
        /// of credit account and business unit. It can add a debit and a provision for each nonzero
        /// tax, and a debit for each positive retention.
        /// </summary>
        public Domain.ContabilidadeGerencial.LancamentoContabilBO ContabilizaVenda()
        {
            var lancamento = new ContabilidadeGerencial.LancamentoContabilBO
            {
                DataReferencia = DataDeSaida.Date,
                Historico = montaHistorico(),
                IdAnoAgricola = IdAnoAgricola.Value,
                IdEmpresa = IdEmpresa,
                IdOrigem = this.Id,
                Origem = "Nota Fiscal de Saída",
                Repositorio = repositorio
            };

            var partida = new ContabilidadeGerencial.LancamentoContabilBO.Partida
            {
                IdContaContabil = consultaIdDaContaDeClientes(),
                IdClienteFornecedor = IdCliente,
                ValorDebito = this.ValorLiquido + ValorIcms10 - ValorTotalDasRetencoes
            };
            lancamento.AdicionaPartida(partida);

            foreach (var item in Itens)
            {
                // Items that share an account and business unit accumulate into one credit. Every
                // item must have a CodificacaoDoCredito, because it is read without a null check.
                var partidaItem = lancamento.Creditos.FirstOrDefault(c => c.IdContaContabil == item.CodificacaoDoCredito.IdContaContabil
                                                                       && c.IdUnidadeDeNegocios == item.CodificacaoDoCredito.IdUnidadeDeNegocio);
                if (partidaItem == null)
                {
                    // The cost center, rural property and contract link come from the first item
                    // of each group. Later items in the group with other values are still added to
                    // this partida.
                    partidaItem = new ContabilidadeGerencial.LancamentoContabilBO.Partida
                    {
                        IdContaContabil = item.CodificacaoDoCredito.IdContaContabil,
                        IdCentroDeCustos = item.CodificacaoDoCredito.IdCentroDeCusto,
                        IdImovelRural = item.IdImovelRural,
                        IdUnidadeDeNegocios = item.CodificacaoDoCredito.IdUnidadeDeNegocio,
                        IdVinculo = item.IdContratoDeServicos,
                        TipoDeVinculo = item.IdContratoDeServicos != null ? "Contrato de serviços" : null,
                        ValorCredito = 0
                    };

                    lancamento.AdicionaPartida(partidaItem);
                }

                // The increment is applied to the partida object after it was added to the entry.
                // When the item's CST is SubstituicaoTributaria10, its ICMS ST is added, so 200
                // net plus 20 ST credits 220.
                partidaItem.ValorCredito += item.ValorLiquido + (item.CstIcms == CstIcmsVO.SubstituicaoTributaria10.Codigo ? item.ValorIcmsSt : 0);
            }

            // Tax partidas are produced only when the CONTABILIZAR_IMPOSTOS_NF_SAIDA parameter is
            // true; otherwise the list stays null and the whole block is skipped.
            var lstImpostos = repositorio.ParametrosDeSistema.ValorDeParametroAsBool("CONTABILIZAR_IMPOSTOS_NF_SAIDA") ? repositorio.Impostos.ListaImpostos(this.IdEmpresa) : null;
            if (lstImpostos != null)
            {
                foreach (var item in this.Itens)
                {
                    if (item.ValorIcms != 0)
                    {
                        // Each nonzero tax, negative values included, adds a debit and a
                        // provision. The debit reads IdUnidadeDeNegocio.Value, so an item with a
                        // tax needs a business unit on its credit coding.
                        lancamento.AdicionaPartida(geraDebitoDeImposto(lstImpostos, "ICMS", item.ValorIcms, item.CodificacaoDoCredito.IdUnidadeDeNegocio.Value));
                        lancamento.AdicionaPartida(geraProvisaoDeImposto(lstImpostos, "ICMS", item.ValorIcms));
                    }

                    if (item.ValorIcmsSt != 0)
                    {
                        lancamento.AdicionaPartida(geraDebitoDeImposto(lstImpostos, "ICMS", item.ValorIcmsSt, item.CodificacaoDoCredito.IdUnidadeDeNegocio.Value));
                        lancamento.AdicionaPartida(geraProvisaoDeImposto(lstImpostos, "ICMS", item.ValorIcmsSt));
                    }

                    if (item.ValorIcmsUfDestino != 0)
                    {
                        // ICMS for the destination state is posted under the same "ICMS" tax name
                        // as the ordinary and ST amounts.
                        lancamento.AdicionaPartida(geraDebitoDeImposto(lstImpostos, "ICMS", item.ValorIcmsUfDestino, item.CodificacaoDoCredito.IdUnidadeDeNegocio.Value));
                        lancamento.AdicionaPartida(geraProvisaoDeImposto(lstImpostos, "ICMS", item.ValorIcmsUfDestino));
                    }

                    if (item.ValorIpi != 0)
                    {
                        lancamento.AdicionaPartida(geraDebitoDeImposto(lstImpostos, "IPI", item.ValorIpi, item.CodificacaoDoCredito.IdUnidadeDeNegocio.Value));
                        lancamento.AdicionaPartida(geraProvisaoDeImposto(lstImpostos, "IPI", item.ValorIpi));
                    }

                    if (item.ValorPis != 0)
                    {
                        lancamento.AdicionaPartida(geraDebitoDeImposto(lstImpostos, "PIS", item.ValorPis, item.CodificacaoDoCredito.IdUnidadeDeNegocio.Value));
                        lancamento.AdicionaPartida(geraProvisaoDeImposto(lstImpostos, "PIS", item.ValorPis));
                    }

                    if (item.ValorPisSt != 0)
                    {
                        lancamento.AdicionaPartida(geraDebitoDeImposto(lstImpostos, "PIS ST", item.ValorPisSt, item.CodificacaoDoCredito.IdUnidadeDeNegocio.Value));
                        lancamento.AdicionaPartida(geraProvisaoDeImposto(lstImpostos, "PIS ST", item.ValorPisSt));
                    }

                    if (item.ValorCofins != 0)
                    {
                        lancamento.AdicionaPartida(geraDebitoDeImposto(lstImpostos, "COFINS", item.ValorCofins, item.CodificacaoDoCredito.IdUnidadeDeNegocio.Value));
                        lancamento.AdicionaPartida(geraProvisaoDeImposto(lstImpostos, "COFINS", item.ValorCofins));
                    }

                    if (item.ValorCofinsSt != 0)
                    {
                        lancamento.AdicionaPartida(geraDebitoDeImposto(lstImpostos, "COFINS ST", item.ValorCofinsSt, item.CodificacaoDoCredito.IdUnidadeDeNegocio.Value));
                        lancamento.AdicionaPartida(geraProvisaoDeImposto(lstImpostos, "COFINS ST", item.ValorCofinsSt));
                    }
                }
            }

            if (Retencoes.Any())
            {
                // Retentions are charged to the first item's rural property and business unit, so
                // at least one item must exist whenever there are retentions.
                var primeiroItem = this.Itens.First();
                // Retentions of zero or less are left out.
                foreach (var item in this.Retencoes.Where(r => r.Valor > 0).ToList())
                {
                    var partidaRetencao = new ContabilidadeGerencial.LancamentoContabilBO.Partida
                    {
                        Historico = $"RETENÇÃO {item.NomeDaRetencao.ToUpper()}",
                        IdContaContabil = item.IdContaDebito,
                        IdImovelRural = primeiroItem.IdImovelRural,
                        IdUnidadeDeNegocios = primeiroItem.CodificacaoDoCredito?.IdUnidadeDeNegocio,
                        ValorDebito = item.Valor
                    };
                    lancamento.AdicionaPartida(partidaRetencao);
                }
            }

            // Valor is the total of all debits: client, taxes and retentions. This method does not
            // call ConsolidaPartidas.
            lancamento.Valor = lancamento.Debitos.Sum(d => d.ValorDebito.Value);

            // Local function used above for Historico. It reads a template from the
            // HISTORICO_NOTAS_FISCAIS_DE_SAIDA parameter or uses the default, fills each
            // placeholder, and truncates the result to 150 characters. The number is formatted
            // with "#,##0", so 1234 becomes 1,234 or 1.234 depending on the current culture, and a
            // null Observacoes becomes empty.
            string montaHistorico()
            {
                return (repositorio.ParametrosDeSistema.ValorDeParametro("HISTORICO_NOTAS_FISCAIS_DE_SAIDA")
                        ?? "NF [NumeroNF]/[SerieNF] - [NaturezaDaOperacao] A [NomeDoCliente]")
                    .Replace("[NumeroNF]", NumeroNotaFiscal.ToInt().ToString("#,##0"))
                    .Replace("[SerieNF]", SerieNotaFiscal)
                    .Replace("[NaturezaDaOperacao]", NaturezaDeOperacao.Descricao)
                    .Replace("[NomeDoCliente]", Cliente.Nome)
                    .Replace("[Observacoes]", Observacoes ?? string.Empty).Truncate(150);
            }

            lancamento.Valida();
            return lancamento;
        }


        /// <summary>
        /// Builds the purchase-return entry. Each item is debited against the client, using the
        /// account chosen by recuperaIdContaDebito. Each item is credited to its coding account, or
        /// to its stock group account when it is stocked. Both sides use the net value plus any
        /// ICMS ST.
        /// </summary>
        public Domain.ContabilidadeGerencial.LancamentoContabilBO ContabilizaDevolucaoDeCompra()
        {
            var lancamento = new ContabilidadeGerencial.LancamentoContabilBO
            {
                DataReferencia = DataDeSaida.Date,
                Historico = ("DEVOLUÇÃO DE COMPRA NF " + NumeroNotaFiscal + "/" + SerieNotaFiscal.Trim() + " " + NaturezaDeOperacao.Descricao.Trim()
                    + " A " + Cliente.Nome.Trim()).Truncate(150),
                IdAnoAgricola = IdAnoAgricola.Value,
                IdEmpresa = IdEmpresa,
                IdOrigem = this.Id,
                Origem = "Nota Fiscal de Saída",
                Repositorio = repositorio
            };


            foreach (var item in Itens)
            {
                var partidaItem = new ContabilidadeGerencial.LancamentoContabilBO.Partida
                {
                    IdContaContabil = recuperaIdContaDebito(item),
                    IdClienteFornecedor = IdCliente,
                    ValorDebito = item.ValorLiquido + (item.CstIcms == CstIcmsVO.SubstituicaoTributaria10.Codigo ? item.ValorIcmsSt : 0),
                };
                lancamento.AdicionaPartida(partidaItem);
            }

            // Debits are consolidated before any credit is added, so only the debit side is merged
            // here.
            lancamento.ConsolidaDebitos();

            foreach (var item in Itens)
            {
                // Items without a storage location are credited through their credit coding, which
                // must name an account; an account of 0 stops the whole entry with an exception.
                if (!item.IdLocalDeArmazenagem.HasValue)
                {
                    if (item.CodificacaoDoCredito.IdContaContabil == 0)
                        throw new Exception("Conta de crédito " + item.Especificacoes + " não informada!");

                    var partidaItem = new ContabilidadeGerencial.LancamentoContabilBO.Partida
                    {
                        IdContaContabil = item.CodificacaoDoCredito.IdContaContabil,
                        IdCentroDeCustos = item.CodificacaoDoCredito.IdCentroDeCusto,
                        IdImovelRural = item.IdImovelRural,
                        IdUnidadeDeNegocios = item.CodificacaoDoCredito.IdUnidadeDeNegocio,
                        ValorCredito = item.ValorLiquido + (item.CstIcms == CstIcmsVO.SubstituicaoTributaria10.Codigo ? item.ValorIcmsSt : 0),
                    };
                    lancamento.AdicionaPartida(partidaItem);
                }
                else
                {
                    // Stocked items credit their stock group's account, with no cost center or
                    // business unit.
                    var partidaItem = new ContabilidadeGerencial.LancamentoContabilBO.Partida
                    {
                        IdContaContabil = item.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                        ValorCredito = item.ValorLiquido + (item.CstIcms == CstIcmsVO.SubstituicaoTributaria10.Codigo ? item.ValorIcmsSt : 0),
                    };
                    lancamento.AdicionaPartida(partidaItem);
                }

            }

            // Valor is the debit total; each item's debit and credit carry the same amount.
            lancamento.Valor = lancamento.Debitos.Sum(d => d.ValorDebito.Value);

            // Picks the debit account for one item. When the nature of operation has a rule for
            // the stock item, a non-stocked item uses the operation-value account and a stocked
            // item uses the stock-movement account; either one throws if unset. Without a rule,
            // the parametrized CONTA_CONTABIL_DEBITO_DEVOLUCOES_DE_COMPRAS account is used.
            int recuperaIdContaDebito(NotaFiscalDeSaidaBO.Item item)
            {
                var regraContab = NaturezaDeOperacao.ObtemRegraDeContabilizacao(item.ItemDeEstoque);
                if (regraContab != null)
                {
                    if (!item.IdLocalDeArmazenagem.HasValue)
                    {
                        if (!regraContab.IdContaDebitoDoValorDaOperacao.HasValue)
                            throw new Exception("Conta de débito não informada na regra de contabilização da natureza de operação " + NaturezaDeOperacao.Descricao + "!");
                        return regraContab.IdContaDebitoDoValorDaOperacao.Value;
                    }
                    
                    if (!regraContab.IdContaDebitoMovEstoque.HasValue)
                        throw new Exception("Conta de débito para baixa de estoque não informada na regra de contabilização da natureza de operação " + NaturezaDeOperacao.Descricao + "!");
                    return regraContab.IdContaDebitoMovEstoque.Value;
                }
                else
                {
                    var contaDebitoGenerica = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_DEBITO_DEVOLUCOES_DE_COMPRAS");
                    if (contaDebitoGenerica == null)
                        throw new Exception("Conta contábil para débito da devolução não encontrada!");

                    // The debit partidas built above carry neither a cost center nor a business
                    // unit, so an account that requires either is refused here.
                    if (contaDebitoGenerica.ExigeCentroDeCustos || contaDebitoGenerica.ExigeUnidadeDeNegocios)
                        throw new Exception("A conta " + contaDebitoGenerica.Classificacao + " - "
                            + contaDebitoGenerica.Nome + " não pode ser utilizada para débito das devoluções de compras porque pertence ao plano de resultados!");

                    return contaDebitoGenerica.Id;
                }
            }

            lancamento.Valida();
            return lancamento;
        }

        /// <summary>
        /// The entry of an entry note (a purchase the company documents itself): each item debits
        /// its stock group's account when stocked, else the account of its coding, against the
        /// supplier on the clients' account, for the note's net value.
        /// </summary>
        public Domain.ContabilidadeGerencial.LancamentoContabilBO ContabilizaEntradas()
        {
            var lancamento = new ContabilidadeGerencial.LancamentoContabilBO
            {
                DataReferencia = DataDeSaida.Date,
                Historico = ("NF " + NumeroNotaFiscal + "/" + SerieNotaFiscal.Trim() + " " + NaturezaDeOperacao.Descricao.Trim() + " DE " + Cliente.Nome.Trim()).Truncate(150),
                IdAnoAgricola = IdAnoAgricola.Value,
                IdEmpresa = IdEmpresa,
                IdOrigem = this.Id,
                Origem = "Nota Fiscal de Saída",
                Repositorio = repositorio
            };

            foreach (var item in Itens)
            {
                // A stocked item debits its stock group's account. Otherwise the item debits its
                // debit coding's account, with 0 when there is no coding, which the next check
                // turns into an exception.
                var idConta = item.IdLocalDeArmazenagem.HasValue ? item.ItemDeEstoque.GrupoDeEstoque.IdContaContabil : (item.CodificacaoDoDebito?.IdContaContabil ?? 0);
                if (idConta == 0)
                    throw new Exception("Conta de débito " + item.Especificacoes + " não informada!");
                lancamento.AdicionaPartida(new ContabilidadeGerencial.LancamentoContabilBO.Partida
                {
                    IdContaContabil = idConta,
                    IdCentroDeCustos = item.IdLocalDeArmazenagem.HasValue ? null : item.CodificacaoDoDebito.IdCentroDeCusto,
                    IdUnidadeDeNegocios = item.IdLocalDeArmazenagem.HasValue ? null : item.CodificacaoDoDebito.IdUnidadeDeNegocio,
                    IdImovelRural = item.IdImovelRural,
                    ValorDebito = item.ValorLiquido
                });
            }
            // Debits are consolidated before the single credit is added.
            lancamento.ConsolidaDebitos();

            lancamento.AdicionaPartida(new ContabilidadeGerencial.LancamentoContabilBO.Partida
            {
                IdContaContabil = consultaIdDaContaDeClientes(),
                IdClienteFornecedor = IdCliente,
                ValorCredito = lancamento.TotalDebitos
            });
            lancamento.Valor = lancamento.TotalDebitos;
            lancamento.Valida();

            return lancamento;
        }
    }
}
