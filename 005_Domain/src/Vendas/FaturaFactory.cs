/*
 * Builds draft invoices (FaturaDTO) from outgoing fiscal notes or from debit notes, filling the
 * items, totals and installments (duplicatas) that the caller then persists or edits. Fiscal notes
 * take one of two routes. The first is criaFaturaPeloValorDasNotas, which values each note by its
 * own amounts or by its delivery confirmations and always yields a single installment. The second
 * is CriaFaturaDeNotasFiscaisDeSaida, which prices each note at the contract's price per kg and
 * splits the total across the contract's installments. Both routes first run validaNotasFiscais
 * and a check that the notes are not already invoiced. All data comes through the injected
 * IRepositorio, which the factory only reads, apart from the Associa call on debit notes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Constants.VO;
using DataTransfer.DTO;
using Domain.Estoques;
using Domain.interfaces;
using Domain.Servicos;


namespace Domain.Vendas
{
    public class FaturaFactory
    {
        private readonly IRepositorio repositorio;
        /// <summary>
        /// Reads the system parameter on every access, so a changed parameter takes effect without
        /// rebuilding the factory; only the exact text "Agrícola" counts.
        /// </summary>
        private bool IsVerticalAgricola => repositorio.ParametrosDeSistema.ValorDeParametro("VERTICAL") == "Agrícola";

        public FaturaFactory(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        public FaturaDTO CriaFaturaPeloValorDasNotas(IEnumerable<NotaFiscalDeSaidaBO> notas, int? idContrato)
        {
            return criaFaturaPeloValorDasNotas(notas, idContrato, false);
        }

        public FaturaDTO CriaFaturaPeloValorDasConfirmacoesDeEntrega(IEnumerable<NotaFiscalDeSaidaBO> notas)
        {
            return criaFaturaPeloValorDasNotas(notas, null, true);
        }

        /// <summary>
        /// A note counts as invoiced for a contract when an existing invoice item points to this
        /// note and has no contract, has this contract, or has a contract that is not linked to the
        /// note. Items billed for another of the note's own contracts are ignored. Example: for a
        /// note linked to contracts 5 and 7 with an item billed for contract 7, the check returns
        /// false for 5, true for 7, and an item for contract 9 makes it true for both.
        /// </summary>
        private static bool isFaturadaParaOContrato(NotaFiscalDeSaidaBO nota, int idContrato)
        {
            if (nota.IdsFaturas.Count == 0)
                return false;

            var idsContratosDaNota = nota.IdsContratosDeVendaDeGraos.Union(nota.Apropriacoes.Select(a => a.IdContrato)).ToList();

            return nota.Faturas.SelectMany(f => f.Itens, (f, i) => new { f, i }).Where(a => a.i.TipoDeOrigem == "NF DE SAÍDA" && a.i.IdOrigem == nota.Id && (!a.i.IdContrato.HasValue || a.i.IdContrato == idContrato || !idsContratosDaNota.Contains(a.i.IdContrato.Value))).Select(a => a.i).Any();
        }

        /// <summary>
        /// Requires idContrato to have a value, because .Value is read directly. The validation
        /// order matters: generic note checks, then the already-invoiced checks, then at least one
        /// note must be related to the contract, otherwise the error names the contract number.
        /// </summary>
        public FaturaDTO CriaFaturaDeNotasFiscaisDeSaida(IEnumerable<NotaFiscalDeSaidaBO> notas, int? idContrato)
        {
            validaNotasFiscais(notas);

            var primeiraNota = notas.First();
            var contrato = repositorio.ContratosDeVendaDeGraos.Consulta(idContrato.Value);

            validaNotasJaFaturadas();

            if (!notas.Any(n => n.IsRelacionadaAContratoDeVenda(idContrato.Value)))
                throw new Exception($"Nota não vinculada ao contrato {contrato.Numero}!");

            // The header is taken from the first note, which is safe because validaNotasFiscais
            // has already rejected mixed companies and clients. The emission date is the latest
            // note date, with the time dropped.
            var fatura = new FaturaDTO
            {
                TipoDeFatura = "Vendas",
                IdEmpresa = primeiraNota.IdEmpresa,
                NomeDaEmpresa = primeiraNota.Empresa.Nome,
                DataDeEmissao = notas.Max(n => n.DataDeEmissao).Date,
                IdAnoAgricola = primeiraNota.IdAnoAgricola,
                IdCliente = primeiraNota.IdCliente,
                NomeDoAnoAgricola = primeiraNota.AnoAgricola.AnoFormatado,
                NomeDoCliente = primeiraNota.Cliente.Nome,
                Descontos = new BindingList<FaturaDTO.Desconto>(),
                Itens = new BindingList<FaturaDTO.Item>()
            };

            foreach (var nota in notas)
            {
                var item = criaItemDeFaturaPelaNotaFiscal(nota);
                fatura.Itens.Add(item);
            }

            // Before any adjustment, all four totals start equal to the sum of the item net
            // values, since this route adds no discounts.
            fatura.ValorLiquidoDosItens = fatura.Itens.Sum(i => i.ValorLiquido);
            fatura.ValorTotalBruto = fatura.ValorLiquidoDosItens;
            fatura.ValorTotalLiquido = fatura.ValorLiquidoDosItens;
            fatura.BaseDeCalculoDosDescontos = fatura.ValorLiquidoDosItens;
            fatura.QuantidadeTotal = fatura.Itens.Sum(i => i.Quantidade);

            // When the invoiced quantity equals exactly the contract's negotiated volume, the
            // rounding gap is absorbed so the invoice matches the contract's gross total. Example:
            // if items sum to 1234.55 and the contract total is 1234.57, the 0.02 is added to
            // every total.
            if (fatura.QuantidadeTotal == (decimal)contrato.VolumeNegociado)
            {
                var diferenca = contrato.ValorTotalBruto - fatura.ValorTotalBruto;

                fatura.ValorLiquidoDosItens += diferenca;
                fatura.ValorTotalBruto += diferenca;
                fatura.ValorTotalLiquido += diferenca;
                fatura.BaseDeCalculoDosDescontos += diferenca;

                // The difference goes on the last item with a positive quantity, so the unit price
                // can be recomputed without dividing by zero; Last throws if no item has a
                // positive quantity.
                var itemAlterado = fatura.Itens.Last(i => i.Quantidade > 0);

                itemAlterado.ValorLiquido += diferenca;
                itemAlterado.ValorBruto += diferenca;
                itemAlterado.PrecoUnitario = decimal.Round(itemAlterado.ValorBruto / itemAlterado.Quantidade, 8);
            }

            // A contract without installments yields one installment "1/1", due on the emission
            // date, for the whole net total.
            if (contrato.Parcelas == null || !contrato.Parcelas.Any())
            {
                fatura.Duplicatas = new BindingList<FaturaDTO.Duplicata>
                {
                    new FaturaDTO.Duplicata
                    {
                        DataVencimento = fatura.DataDeEmissao,
                        DataVencimentoFormatada = fatura.DataDeEmissao.ToString("dd/MM/yy"),
                        NumeroParcela = string.Format("1/1"),
                        Valor = fatura.ValorTotalLiquido
                    }
                };
            }
            else
            {
                fatura.Duplicatas = new BindingList<FaturaDTO.Duplicata>();

                var numero = 1;

                foreach (var parcela in contrato.Parcelas)
                {
                    // Each installment gets the share of the total given by its quantity over the
                    // negotiated volume. Values are not rounded here.
                    var parte = (decimal)parcela.Quantidade / (decimal)contrato.VolumeNegociado;

                    var duplicata = new FaturaDTO.Duplicata
                    {
                        DataVencimento = parcela.Data,
                        DataVencimentoFormatada = parcela.Data.ToString("dd/MM/yy"),
                        NumeroParcela = string.Format("{0}/{1}", numero++, contrato.Parcelas.Count),
                        Valor = fatura.ValorTotalLiquido * parte
                    };

                    fatura.Duplicatas.Add(duplicata);
                }

                // The leftover from unrounded shares, or from installment quantities that do not
                // add up to the volume, is added to the last installment so the installments
                // always sum to the net total. Example: if the installments cover 80% of the
                // volume, the last one also receives the remaining 20% of the value.
                var diferenca = fatura.ValorTotalLiquido - fatura.Duplicatas.Sum(d => d.Valor);

                fatura.Duplicatas.Last().Valor += diferenca;
            }

            return fatura;

            // Local function, so it sees the contract already loaded and the original note list.
            // It throws the same message in every rejecting branch.
            void validaNotasJaFaturadas()
            {
                // Without a contract, any note already linked to an invoice blocks the operation.
                if (contrato == null)
                {
                    if (notas.All(n => n.IdsFaturas.Count == 0))
                        return;

                    throw new Exception("Operação não permitida para notas já faturadas!");
                }

                // For contracts weighed and classified at origin, only the per-contract invoice
                // check applies, and confirmations are not considered.
                if (contrato.IsPesoEClassificacaoNaOrigem)
                {
                    if (notas.Any(n => isFaturadaParaOContrato(n, contrato.Id)))
                        throw new Exception("Operação não permitida para notas já faturadas!");

                    return;
                }

                // Notes that dispense confirmation are checked per contract here; the remaining
                // notes go through the confirmation-based checks below.
                if (notas.Any(n => n.DispensaConfirmacao && isFaturadaParaOContrato(n, contrato.Id)))
                    throw new Exception("Operação não permitida para notas já faturadas!");

                var notasPendenteDeConfirmacao = notas.Where(n => !n.DispensaConfirmacao).ToList();

                var apropriacoes = new List<ConfirmacaoDeEntregaBO.ApropriacaoPorContrato>();

                foreach (var nota in notasPendenteDeConfirmacao)
                {
                    apropriacoes.AddRange(nota.Apropriacoes);
                }

                // When the pending notes carry no contract allocations, the check falls back to
                // the per-contract invoice check.
                if (!apropriacoes.Any())
                {
                    if (notasPendenteDeConfirmacao.Any(n => isFaturadaParaOContrato(n, contrato.Id)))
                        throw new Exception("Operação não permitida para notas já faturadas!");

                    return;
                }

                foreach (var nota in notasPendenteDeConfirmacao)
                {
                    foreach (var itemDeNota in nota.Itens)
                    {
                        // Only note items whose delivery confirmation allocates a quantity to this
                        // contract are checked; other items are skipped.
                        var apropriacao = itemDeNota.ItemDeConfirmacaoDeEntrega == null ? null : itemDeNota.ItemDeConfirmacaoDeEntrega.ApropriacaoDoContrato(contrato.Id);

                        if (apropriacao == null)
                            continue;

                        foreach (var faturaBo in nota.Faturas)
                        {
                            // An existing invoice item blocks the operation when it is for this
                            // note and either has this contract or has no contract and the same
                            // quantity as the confirmed allocation.
                            if (faturaBo.Itens.Where(i => i.TipoDeOrigem == "NF DE SAÍDA" && i.IdOrigem == nota.Id && (i.IdContrato == contrato.Id || (i.IdContrato == null && i.Quantidade == apropriacao.Quantidade))).Any())
                            {
                                throw new Exception("Operação não permitida para notas já faturadas!");
                            }
                        }
                    }
                }
            }

            // The contract price per kg is multiplied by the conversion factor of the first note
            // item's unit, rounded to 8 places. The value is quantity times unit price, rounded to
            // 2 places. Example: 1.5 per kg with a factor of 60 gives a unit price of 90, and a
            // quantity of 10.5 gives 945.00.
            FaturaDTO.Item criaItemDeFaturaPelaNotaFiscal(NotaFiscalDeSaidaBO nota)
            {
                var precoPorKg = contrato.PrecoPorKg;
                var quantidade = calculaQuantidade(nota);
                var unidadeDeMedida = nota.Itens.First().UnidadeDeMedida;

                // A missing or zero factor is rejected, because the price would otherwise be zero
                // or the multiplication would fail.
                if (unidadeDeMedida.FatorDeConversaoParaKg == null || unidadeDeMedida.FatorDeConversaoParaKg == 0)
                    throw new Exception($"A unidade de medida {unidadeDeMedida.Abreviatura} não contém o fator de conversão para Kg!");

                var precoUnitario = decimal.Round(precoPorKg * unidadeDeMedida.FatorDeConversaoParaKg.Value, 8);
                var valor = decimal.Round(quantidade * precoUnitario, 2);

                var item = new FaturaDTO.Item
                {
                    Especificacao = $"NOTA FISCAL {nota.NumeroNotaFiscal}/{nota.SerieNotaFiscal}",
                    IdOrigem = nota.Id,
                    TipoDeOrigem = "NF DE SAÍDA",
                    PrecoUnitario = precoUnitario,
                    Quantidade = quantidade,
                    UnidadeDeMedida = unidadeDeMedida.Abreviatura,
                    ValorBruto = valor,
                    ValorLiquido = valor,
                    ValorDaBaseDeCalculoDasRetencoes = nota.Itens.First().IsIsentoDeRetencoes ? 0 : valor,
                    IdContrato = contrato.Id
                };

                return item;
            }

            // Contracts weighed at origin and notes dispensing confirmation use the allocated
            // quantities on the note items; items without an allocation for the contract add 0.
            // All other notes add up the per-item confirmed quantities.
            decimal calculaQuantidade(NotaFiscalDeSaidaBO nota)
            {
                if (contrato.IsPesoEClassificacaoNaOrigem || nota.DispensaConfirmacao)
                {
                    return nota.Itens.Sum(i => i.ApropriacaoDoContrato(idContrato)?.Quantidade ?? 0);
                }

                var quantidade = 0m;

                foreach (var itemDeNotaFiscal in nota.Itens)
                {
                    quantidade += calculaQuantidadeDoItem(itemDeNotaFiscal);
                }

                return quantidade;
            }

            // Precedence: if the item's delivery confirmation has contract allocations, its
            // allocation for this contract wins, with 0 when this contract is absent. Otherwise
            // the note item's own allocation is used, and the confirmed quantity can rescale it.
            decimal calculaQuantidadeDoItem(NotaFiscalDeSaidaBO.Item itemDeNota)
            {
                var itemDeConfirmacao = itemDeNota.ItemDeConfirmacaoDeEntrega;

                if (itemDeConfirmacao != null)
                {
                    var apropriacoesConfirmacao = itemDeConfirmacao.ApropriacoesAContratos;

                    if (apropriacoesConfirmacao.Any())
                    {
                        return itemDeConfirmacao.ApropriacaoDoContrato(idContrato)?.Quantidade ?? 0;
                    }
                }

                var apropriacao = itemDeNota.ApropriacaoDoContrato(idContrato);

                if (apropriacao == null)
                {
                    return 0;
                }

                // With no confirmation, or a confirmation without a quantity, the allocated
                // quantity is used as is.
                if (itemDeConfirmacao?.Quantidade == null)
                {
                    return apropriacao.Quantidade;
                }

                // A full allocation, or a zero item quantity, takes the confirmed quantity
                // directly. A partial allocation takes the confirmed quantity in proportion,
                // rounded to 4 places. Example: item 1000, allocation 400, confirmed 980 gives 980
                // × 400 / 1000 = 392.0000.
                return apropriacao.Quantidade == itemDeNota.Quantidade || itemDeNota.Quantidade == 0 ? itemDeConfirmacao.Quantidade.Value : Math.Round(itemDeConfirmacao.Quantidade.Value * apropriacao.Quantidade / itemDeNota.Quantidade, 4);
            }
        }

        /// <summary>
        /// Debit notes become a services invoice dated today, with one item per note and one
        /// installment for the whole net value.
        /// </summary>
        public FaturaDTO CriaFaturaDeNotasDeDebito(IEnumerable<int> idsNotas)
        {
            var notas = repositorio.NotasDeDebito.ListaNotas(idsNotas);

            // Every requested id must be found; a count mismatch aborts before anything is built.
            if (notas.Count != idsNotas.Count())
                throw new Exception("Uma ou mais notas de débito não foram encontradas!");

            // Associa runs before the first note's company and client are read below.
            repositorio.Associa(notas);

            var primeiraNota = notas.First();

            var fatura = new FaturaDTO
            {
                TipoDeFatura = "Servicos",
                DataDeEmissao = DateTime.Today,
                IdEmpresa = primeiraNota.IdEmpresa,
                IdCliente = primeiraNota.IdCliente,
                NomeDaEmpresa = primeiraNota.Empresa.RazaoSocial,
                NomeDoCliente = primeiraNota.Cliente.Nome,
                Itens = new BindingList<FaturaDTO.Item>(),
                Descontos = new BindingList<FaturaDTO.Desconto>(),
                Duplicatas = new BindingList<FaturaDTO.Duplicata>()
            };

            // Each debit note becomes one unit at its total value, and the whole value is subject
            // to retentions.
            var itens = new List<FaturaDTO.Item>();

            foreach (var nota in notas)
            {
                var descricao = string.Format("Nota de Débito {0}", nota.Id);

                var item = new FaturaDTO.Item
                {
                    Especificacao = $"NOTA DE DÉBITO {descricao} - {primeiraNota.Cliente.Nome}",
                    IdOrigem = nota.Id,
                    PrecoUnitario = nota.ValorTotal,
                    Quantidade = 1,
                    TipoDeOrigem = "NOTA DE DÉBITO",
                    ValorBruto = nota.ValorTotal,
                    ValorLiquido = nota.ValorTotal,
                    ValorDaBaseDeCalculoDasRetencoes = nota.ValorTotal
                };

                itens.Add(item);
            }

            // The totals are read back from fatura.Itens after AdicionaItens has run, not from the
            // local list.
            fatura.AdicionaItens(itens);
            fatura.ValorTotalBruto = fatura.Itens.Sum(i => i.ValorBruto);
            fatura.ValorTotalLiquido = fatura.Itens.Sum(i => i.ValorLiquido);

            // The single installment is due today and, unlike the fiscal-note routes, gets no
            // formatted due date.
            var duplicata = new FaturaDTO.Duplicata
            {
                DataVencimento = DateTime.Today,
                NumeroParcela = "1/1",
                Valor = fatura.ValorTotalLiquido
            };

            fatura.Duplicatas.Add(duplicata);

            return fatura;
        }

        /// <summary>
        /// Rules shared by both fiscal-note routes: no invoice-type notes, no cancelled or rejected
        /// notes, a single company and client, and, in the agrícola vertical only, a single
        /// agricultural year. An empty sequence passes every rule, but the callers then fail on
        /// First.
        /// </summary>
        private void validaNotasFiscais(IEnumerable<NotaFiscalDeSaidaBO> notas)
        {
            if (notas.Any(n => n.Tipo == TipoDeNotaFiscalDeSaidaVO.NotaFiscalFatura))
                throw new Exception("Operação não permitida para notas fiscais-fatura!");

            if (notas.Any(n => n.SituacaoNFe == "Cancelada"))
                throw new Exception("Operação não permitida para notas canceladas!");

            if (notas.Any(n => n.SituacaoNFe == "Rejeitada"))
                throw new Exception("Operação não permitida para notas rejeitadas!");

            if (notas.Select(n => n.IdEmpresa).Distinct().Count() > 1)
                throw new Exception("Operação não permitida para notas de emitentes diferentes!");

            if (notas.Select(n => n.IdCliente).Distinct().Count() > 1)
                throw new Exception("Operação não permitida para notas de destinatários diferentes!");

            if (IsVerticalAgricola && notas.Select(n => n.IdAnoAgricola).Distinct().Count() > 1)
                throw new Exception("Operação não permitida para notas de anos agrícola diferentes!");
        }

        /// <summary>
        /// isValorDasConfirmacoes is false for CriaFaturaPeloValorDasNotas and true for
        /// CriaFaturaPeloValorDasConfirmacoesDeEntrega; it only affects how each note's item is
        /// chosen.
        /// </summary>
        private FaturaDTO criaFaturaPeloValorDasNotas(IEnumerable<NotaFiscalDeSaidaBO> notas, int? idContrato, bool isValorDasConfirmacoes)
        {
            validaNotasFiscais(notas);

            // Without a contract, any existing invoice on a note blocks the operation; with a
            // contract, only invoices counted by isFaturadaParaOContrato do.
            if (!idContrato.HasValue ? notas.Any(n => n.IdsFaturas.Count > 0) : notas.Any(n => isFaturadaParaOContrato(n, idContrato.Value)))
            {
                throw new Exception("Operação não permitida para notas já faturadas!");
            }

            var primeiraNota = notas.First();

            var fatura = new FaturaDTO
            {
                TipoDeFatura = "Vendas",
                IdEmpresa = primeiraNota.IdEmpresa,
                NomeDaEmpresa = primeiraNota.Empresa.Nome,
                DataDeEmissao = notas.Max(n => n.DataDeEmissao).Date,
                IdAnoAgricola = primeiraNota.IdAnoAgricola,
                IdCliente = primeiraNota.IdCliente,
                NomeDoAnoAgricola = primeiraNota.AnoAgricola.AnoFormatado,
                NomeDoCliente = primeiraNota.Cliente.Nome,
                Descontos = new BindingList<FaturaDTO.Desconto>()
            };

            fatura.Itens = new BindingList<FaturaDTO.Item>();

            foreach (var nota in notas)
            {
                // Item source per note: with a contract and a note linked to more than one
                // contract, only that contract's allocations are billed. Otherwise, in
                // confirmation mode, a note with at least one confirmed item is valued by its
                // confirmations, and any other note is billed at its full value.
                var item = ehApropriacaoParcialDoContrato(nota) ? CriaItemDeFaturaPelasNotas(nota) :
                    ehApropriadaParaUmContrato(nota) ? CriaItemDeFaturaPelasConfirmacoes(nota) :
                    criaItemDeFatura(nota);

                fatura.Itens.Add(item);
            }

            fatura.ValorLiquidoDosItens = fatura.Itens.Sum(i => i.ValorLiquido);
            fatura.ValorTotalBruto = fatura.ValorLiquidoDosItens;
            fatura.ValorTotalLiquido = fatura.ValorLiquidoDosItens;
            fatura.BaseDeCalculoDosDescontos = fatura.ValorLiquidoDosItens;
            // The quantity total adds up item quantities as they stand, whatever their units of
            // measure.
            fatura.QuantidadeTotal = fatura.Itens.Sum(i => i.Quantidade);

            // This route always produces a single installment due on the emission date.
            fatura.Duplicatas = new BindingList<FaturaDTO.Duplicata>
            {
                new FaturaDTO.Duplicata
                {
                    DataVencimento = fatura.DataDeEmissao,
                    DataVencimentoFormatada = fatura.DataDeEmissao.ToString("dd/MM/yy"),
                    NumeroParcela = string.Format("1/1"),
                    Valor = fatura.ValorTotalLiquido
                }
            };

            return fatura;

            bool ehApropriacaoParcialDoContrato(NotaFiscalDeSaidaBO nota)
            {
                return idContrato.HasValue && nota.IdsContratosDeVendaDeGraos.Count > 1;
            }

            bool ehApropriadaParaUmContrato(NotaFiscalDeSaidaBO nota)
            {
                return isValorDasConfirmacoes && nota.Itens.Any(i => itemDeConfirmacaoDaNota(nota, i) != null);
            }

            // Only note items with an allocation for the contract are summed. First throws when
            // the note has no such item. The unit price is value divided by quantity, rounded to 8
            // places, or the value itself when the quantity is zero.
            FaturaDTO.Item CriaItemDeFaturaPelasNotas(NotaFiscalDeSaidaBO nota)
            {
                var apropriacoes = nota.Itens.Select(i => new
                    {
                        i, apropriacao = i.ApropriacaoDoContrato(idContrato)
                    }).Where(a => a.apropriacao != null)
                    .Select(a => new { Item = a.i, Apropriacao = a.apropriacao }).ToList();

                var quantidade = apropriacoes.Sum(p => p.Apropriacao.Quantidade);
                var valor = apropriacoes.Sum(p => p.Apropriacao.ValorLiquido);
                var unidadeDeMedidaBo = apropriacoes.First().Item.UnidadeDeMedida;

                var item = new FaturaDTO.Item
                {
                    Especificacao = $"NOTA FISCAL {nota.NumeroNotaFiscal}/{nota.SerieNotaFiscal}",
                    IdOrigem = nota.Id,
                    TipoDeOrigem = "NF DE SAÍDA",
                    PrecoUnitario = quantidade == 0 ? valor : decimal.Round(valor / quantidade, 8),
                    Quantidade = quantidade,
                    UnidadeDeMedida = unidadeDeMedidaBo.Abreviatura,
                    ValorBruto = valor,
                    ValorLiquido = valor,
                    ValorDaBaseDeCalculoDasRetencoes = apropriacoes.Where(p => !p.Item.IsIsentoDeRetencoes).Sum(p => p.Apropriacao.ValorLiquido),
                    IdContrato = idContrato
                };

                return item;
            }
        }

        /// <summary>
        /// Returns the item's confirmation line only when the note has a delivery confirmation and
        /// that line has a quantity; otherwise null, which callers treat as unconfirmed.
        /// </summary>
        internal static ConfirmacaoDeEntregaBO.Item itemDeConfirmacaoDaNota(NotaFiscalDeSaidaBO nota, NotaFiscalDeSaidaBO.Item itemDeNota)
        {
            if (nota.ConfirmacaoDeEntrega == null)
                return null;

            var itemDeConfirmacao = itemDeNota.ItemDeConfirmacaoDeEntrega;

            return itemDeConfirmacao?.Quantidade == null ? null : itemDeConfirmacao;
        }

        /// <summary>
        /// For each item, the confirmed quantity replaces the note quantity. The value is the
        /// confirmation's total when present, otherwise the note value scaled to the confirmed
        /// quantity, rounded to 2 places. Unconfirmed items keep their note values. Example: 100
        /// units worth 5000 with 98 confirmed and no total gives 4900.00.
        /// </summary>
        internal static FaturaDTO.Item CriaItemDeFaturaPelasConfirmacoes(NotaFiscalDeSaidaBO nota)
        {
            var itemDeNota = nota.Itens.Select(i => new
            {
                i,
                confirmado = itemDeConfirmacaoDaNota(nota, i)
            }).Select(a => new
            {
                a,
                quantidade = a.confirmado?.Quantidade ?? a.i.Quantidade
            }).Select(a => new
            {
                a,
                valor = a.a.confirmado != null
                    ? a.a.confirmado.ValorTotal ?? (a.a.i.Quantidade == 0 ? 0 : Math.Round(a.quantidade * a.a.i.ValorLiquido / a.a.i.Quantidade, 2))
                    : a.a.i.ValorLiquido
            }).Select(a => new
            {
                a.a.a.i,
                a.a.quantidade,
                a.valor
            }).ToList();

            var quantidade = itemDeNota.Sum(p => p.quantidade);
            var valor = itemDeNota.Sum(p => p.valor);
            // The unit shown is the first note item's, even if items use different units.
            var unidadeDeMedidaBo = nota.Itens.First().UnidadeDeMedida;

            var item = new FaturaDTO.Item
            {
                Especificacao = $"NOTA FISCAL {nota.NumeroNotaFiscal}/{nota.SerieNotaFiscal}",
                IdOrigem = nota.Id,
                TipoDeOrigem = "NF DE SAÍDA",
                PrecoUnitario = quantidade == 0 ? valor : decimal.Round(valor / quantidade, 8),
                Quantidade = quantidade,
                UnidadeDeMedida = unidadeDeMedidaBo.Abreviatura,
                ValorBruto = valor,
                ValorLiquido = valor,
                ValorDaBaseDeCalculoDasRetencoes = itemDeNota.Where(p => !p.i.IsIsentoDeRetencoes).Sum(p => p.valor),
                IdContrato = itemDeContrato(nota)
            };

            return item;
        }

        /// <summary>
        /// Bills the whole note: the value is the note's net value, not the sum of its items. The
        /// retention base adds only the net values of non-exempt items.
        /// </summary>
        internal static FaturaDTO.Item criaItemDeFatura(NotaFiscalDeSaidaBO nota)
        {
            var quantidade = nota.Itens.Sum(i => i.Quantidade);
            var valor = nota.ValorLiquido;
            var baseDeCalculo = nota.Itens.Where(i => !i.IsIsentoDeRetencoes).Sum(i => i.ValorLiquido);
            var unidadeDeMedidaBo = nota.Itens.First().UnidadeDeMedida;

            var item = new FaturaDTO.Item
            {
                Especificacao = $"NOTA FISCAL {nota.NumeroNotaFiscal}/{nota.SerieNotaFiscal}",
                IdOrigem = nota.Id,
                TipoDeOrigem = "NF DE SAÍDA",
                PrecoUnitario = quantidade == 0 ? valor : Math.Round(valor / quantidade, 8),
                Quantidade = quantidade,
                UnidadeDeMedida = unidadeDeMedidaBo.Abreviatura,
                ValorBruto = valor,
                ValorLiquido = nota.ValorLiquido,
                ValorDaBaseDeCalculoDasRetencoes = baseDeCalculo,
                IdContrato = itemDeContrato(nota)
            };

            return item;
        }

        /// <summary>
        /// A contract id is set only when the note is linked to exactly one contract; zero or
        /// several links give null.
        /// </summary>
        internal static int? itemDeContrato(NotaFiscalDeSaidaBO nota)
        {
            var idContratos = nota.IdsContratosDeVendaDeGraos;

            return idContratos.Count != 1 ? null : (int?)idContratos.First();
        }
    }
}
