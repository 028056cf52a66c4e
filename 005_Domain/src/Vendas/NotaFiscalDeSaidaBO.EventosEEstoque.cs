/*
 * Rebuilds an outgoing invoice's installments from a proposed change and spreads any gap between
 * the order total and the invoice's net value across them as surcharge or discount. It records the
 * electronic invoice's lifecycle events (sent, authorized, rejected, cancelled, correction letter,
 * export registration), and each of these except the correction letter and export registration
 * also sets SituacaoNFe. It validates the invoice, gathering every message into one exception. It
 * also turns stock-tracked items into exit lines on stock cards, inbound stock movements, or a
 * balanced stock write-off accounting entry. The members share Duplicatas, Itens and repositorio,
 * and cancellation deletes records by the same origin strings that the stock and accounting
 * builders here stamp on what they create.
 */
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Evento;
using Domain.Financeiro;
using Constants.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Domain.Vendas
{
    public partial class NotaFiscalDeSaidaBO : BasicBO
    {
        #region Métodos

        public void AtualizaDuplicatas(AlteracaoDeDuplicatasDTO alteracao)
        {
            // Existing installments are captured before removal so that a proposal with a matching
            // receivable id reuses the same object; only ids above zero are kept, and ToDictionary
            // throws if two installments share one.
            var duplicatasPrincipaisPorId = Duplicatas.Where(d => d.IdContaAReceber > 0).ToDictionary(d => d.IdContaAReceber);

            // A copy is passed, so the removal does not enumerate the collection it is changing.
            RemoveDuplicatas(Duplicatas.ToList());

            foreach (var duplicataDoContrato in alteracao.DuplicatasPropostas)
            {
                // Proposals with Id 0 or an id not among the captured installments get a fresh
                // Duplicata.
                var duplicata = duplicataDoContrato.Id > 0 && duplicatasPrincipaisPorId.ContainsKey(duplicataDoContrato.Id) ? duplicatasPrincipaisPorId[duplicataDoContrato.Id] : new Duplicata();

                duplicata.DataVencimento = duplicataDoContrato.DataVencimento;
                duplicata.IdContaAReceber = duplicataDoContrato.Id;
                duplicata.IdNota = Id;
                // The business unit comes from the parent unit of the first item's credit coding,
                // and stays null when there are no items or that coding has no unit.
                duplicata.IdUnidadeDeNegocio = Itens.Any() && Itens.First().CodificacaoDoCredito?.IdUnidadeDeNegocio != null ? Itens.First().CodificacaoDoCredito.UnidadeDeNegocio.IdUnidadeMae : (int?)null;
                duplicata.NumeroParcela = duplicataDoContrato.NumeroParcela;
                duplicata.ValorPrincipal = duplicataDoContrato.Valor;
                duplicata.ValorDasRetencoes = duplicataDoContrato.ValorDasRetencoes;

                AdicionaDuplicata(duplicata);
            }

            // Surcharge and discount spreading only applies to billing invoices that have
            // installments and a linked order.
            if (IsNotaFiscalFatura && Duplicatas.Any() && Pedido != null)
            {
                // A positive gap is a surcharge and a negative one is a discount, e.g. order 1000
                // and net 950 give a surcharge of 50, while net 1020 gives a discount of 20.
                var acrescimoNaNota = Pedido.ValorTotal - ValorLiquido;
                var acrescimosAReceber = acrescimoNaNota > decimal.Zero ? acrescimoNaNota : decimal.Zero;
                var descontosAAplicar = acrescimoNaNota < decimal.Zero ? -acrescimoNaNota : decimal.Zero;

                // Amounts already taken in through receipts on this invoice's receivables are
                // subtracted, so only the remaining surcharge or discount is spread.
                var recebimentosDosTitulos = IdsContasAReceber.Any() ? repositorio.RecebimentosDeTitulos.ListaRecebimentosDosTitulos(IdsContasAReceber) : new List<RecebimentoDeTituloBO>();
                var receitaFinanceiraJaRecebida = recebimentosDosTitulos.Any() ? recebimentosDosTitulos.Sum(r => r.ValorDeOutrosAcrescimos) : decimal.Zero;
                var descontosJaConcedidos = recebimentosDosTitulos.Any() ? recebimentosDosTitulos.Sum(r => r.ValorDosDescontos) : decimal.Zero;
                var receitaFinanceiraABuscar = acrescimosAReceber - receitaFinanceiraJaRecebida;
                var descontosFinanceirosAAplicar = descontosAAplicar - descontosJaConcedidos;

                // The test uses the gross amounts, so the remaining amounts spread below can be
                // zero or negative once receipts exceed them.
                if (acrescimosAReceber > decimal.Zero || descontosAAplicar > decimal.Zero)
                {
                    foreach (var duplicata in Duplicatas)
                    {
                        // Each installment's share is its principal over the installments total; a
                        // zero total throws DivideByZeroException.
                        var pesoDaDuplicata = duplicata.ValorPrincipal / ValorTotalDasDuplicatas;

                        // Each share is rounded to cents, e.g. 100 over three equal installments
                        // gives 33.33 each, which sums to 99.99.
                        duplicata.ValorDosAcrescimosAReceber = decimal.Round(receitaFinanceiraABuscar * pesoDaDuplicata, 2);
                        duplicata.ValorDosDescontosAAplicar = decimal.Round(descontosFinanceirosAAplicar * pesoDaDuplicata, 2);
                    }

                    // These are the rounding leftovers, 0.01 in the example above.
                    var diferencaEntreAReceberETotal = receitaFinanceiraABuscar - Duplicatas.Sum(d => d.ValorDosAcrescimosAReceber);
                    var diferencaEntreAplicadoEDesconto = descontosFinanceirosAAplicar - Duplicatas.Sum(d => d.ValorDosDescontosAAplicar);

                    // The leftover goes to the last installment, making it 33.34, so the
                    // installments add up exactly to the amount spread.
                    Duplicatas.Last().ValorDosAcrescimosAReceber += diferencaEntreAReceberETotal;
                    Duplicatas.Last().ValorDosDescontosAAplicar += diferencaEntreAplicadoEDesconto;
                }
            }
        }

        public void RegistraEnvioDeNFe(string numeroDoRecibo, string xmlEnvio)
        {
            // A sent event always carries code "000" and the outgoing XML.
            Evento evento = new Evento
            {
                CodigoSituacao = "000",
                DataEHora = DateTime.Now,
                IdNota = Id,
                NomeEvento = "NFe enviada à Sefaz",
                ArquivoXml = xmlEnvio
            };

            // The status moves to Enviada only when a receipt number came back, yet the stored
            // receipt number is overwritten even when it is null.
            SituacaoNFe = numeroDoRecibo != null ? "Enviada" : SituacaoNFe;
            NumeroReciboSefaz = numeroDoRecibo;
            AdicionaEvento(evento);
        }

        public void RegistraAutorizacaoDeUsoDeNFe(NotaFiscalDeSaidaDTO.EventoDTO eventoDTO)
        {
            // Both checks run before anything is changed, so a missing key or XML leaves the note
            // untouched.
            if (eventoDTO.ChaveDeAcesso == null) throw new Exception("Chave de acesso não informada!");
            if (eventoDTO.ArquivoXml == null) throw new Exception("O arquivo xml está vazio!");

            // The authorization event holds no XML; the authorized XML is stored on the note
            // itself below.
            Evento evento = new Evento
            {
                CodigoSituacao = eventoDTO.CodigoSituacao,
                DataEHora = DateTime.Now,
                IdNota = Id,
                NomeEvento = eventoDTO.NomeEvento,
                NumeroProtocolo = eventoDTO.NumeroProtocolo,
            };

            SituacaoNFe = "Autorizada";
            ChaveDeAcesso = eventoDTO.ChaveDeAcesso;
            ArquivoXml = eventoDTO.ArquivoXml;
            AdicionaEvento(evento);
        }        

        public void RegistraRejeicaoDeNFe(NotaFiscalDeSaidaDTO.EventoDTO eventoDTO)
        {
            Evento evento = new Evento()
            {
                ArquivoXml = eventoDTO.ArquivoXml,
                CodigoSituacao = eventoDTO.CodigoSituacao,
                DataEHora = DateTime.Now,
                IdNota = Id,
                NomeEvento = eventoDTO.NomeEvento,
                NumeroProtocolo = eventoDTO.NumeroProtocolo
            };

            // A rejection only changes the status and logs the event, keeping any access key and
            // XML already stored.
            SituacaoNFe = "Rejeitada";
            AdicionaEvento(evento);
        }

        public void RegistraCancelamentoDeNFe(NotaFiscalDeSaidaDTO.EventoDTO eventoDTO)
        {
            Evento evento = new Evento
            {
                CodigoSituacao = eventoDTO.CodigoSituacao,
                DataEHora = DateTime.Now,
                IdNota = Id,
                NomeEvento = eventoDTO.NomeEvento,
            };

            // Cancelling also detaches the weighing, and for every item its contract
            // appropriations and romaneio.
            SituacaoNFe = "Cancelada";
            IdPesagem = null;

            foreach (var item in Itens)
            {
                item.RemoveApropriacoesAContratos(item.ApropriacoesAContratos.ToList());
                item.IdRomaneio = null;
            }

            AdicionaEvento(evento);
            
            // Deletion is by origin string and note id, so these strings must match the Origem
            // values stamped by GeraSaidasDeEstoque, GeraEntradasEmEstoque and
            // ContabilizaSaidasDeEstoque.
            repositorio.MovimentosDeEstoque.ExcluiMovimentos("Nota Fiscal de Saída", Id);
            repositorio.LancamentosContabeis.Exclui("Nota Fiscal de Saída", Id);
            repositorio.LancamentosContabeis.Exclui("Baixa de Estoque NF Saída", Id);
            repositorio.LancamentosContabeis.Exclui("Embarque Direto NF Saída", Id);

            if (Duplicatas.Any())
            {
                var idsParcelas = Duplicatas.Select(d => d.IdContaAReceber).ToList();
                var parcelas = repositorio.ContasAReceber.Lista(idsParcelas);

                // This check runs after the status change, the event and the deletion calls above,
                // so those have already been issued when it throws.
                if (parcelas.Any(c => c.ValorRecebido != decimal.Zero)) throw new Exception("Não é possível cancelar a nota fiscal, pois existem recebimentos vinculados às parcelas!");

                repositorio.ContasAReceber.Exclui(parcelas);
            }
        }

        /// <summary>
        /// A correction letter only logs its event and leaves the status unchanged.
        /// </summary>
        public void RegistraCartaDeCorrecaoDeNFe(NotaFiscalDeSaidaDTO.EventoDTO eventoDTO)
        {
            Evento evento = new Evento()
            {
                ArquivoXml = eventoDTO.ArquivoXml,
                CodigoSituacao = eventoDTO.CodigoSituacao,
                DataEHora = DateTime.Now,
                IdNota = Id,
                NomeEvento = eventoDTO.NomeEvento,
                NumeroProtocolo = eventoDTO.NumeroProtocolo
            };

            AdicionaEvento(evento);
        }

        /// <summary>
        /// Unlike the other events, this one keeps the date received from the summary rather than
        /// the current time, and it is returned to the caller.
        /// </summary>
        public Evento RegistraAverbacaoDeExportacao(ResumoNFeDTO resumoNFe)
        {
            Evento evento = new Evento()
            {
                ArquivoXml = resumoNFe.ArquivoXml,
                CodigoSituacao = resumoNFe.CodigoManifestacao.ToString(),
                DataEHora = resumoNFe.DataDoRecebimento,
                IdNota = Id,
                NomeEvento = TipoDeEventoNFeVO.AverbacaoDeExportacao.Nome,
                NumeroProtocolo = resumoNFe.NumeroDoProtocolo,
                TipoDeEvento = resumoNFe.TipoDeEvento
            };

            AdicionaEvento(evento);

            return evento;
        }

        public void Valida()
        {
            var builder = new StringBuilder();
            // The vertical is read once, passed to each item's validation, and drives the
            // agricultural checks below.
            var vertical = repositorio.ParametrosDeSistema.ValorDeParametro("VERTICAL");

            // The number is required unless the state registration numbers notes automatically.
            // A non-numeric number throws FormatException here instead of being collected with the
            // other messages.
            if ((InscricaoEstadual == null || !InscricaoEstadual.IsNumeracaoAutomatica) && (string.IsNullOrEmpty(NumeroNotaFiscal) || Convert.ToInt64(NumeroNotaFiscal) == 0)) builder.AppendLine("Número de nota inválido!");
            if (SerieNotaFiscal == null || SerieNotaFiscal.Trim().Length == 0) builder.AppendLine("Série inválida!");
            if (IdNaturezaDeOperacao == 0) builder.AppendLine("Natureza da operação não informada");
            // Any time today is accepted; tomorrow or later is rejected.
            if (DataDeEmissao >= DateTime.Today.AddDays(1)) builder.AppendLine("Data de emissão está no futuro!");
            if (IdEmpresa == 0) builder.AppendLine("Emitente não informado!");
            if (IdCliente == 0) builder.AppendLine("Destinatário não informado!");

            // An item's exception becomes a message with its 1-based position, e.g. "Item 2
            // inválido:", so all items are checked even after one fails.
            for (var itemIndex = 0; itemIndex < Itens.Count; itemIndex++)
            {
                var item = Itens[itemIndex];
                try
                {
                    item.Valida(vertical, this);
                }
                catch (Exception e)
                {
                    builder.AppendLine($"Item {itemIndex + 1} inválido:");
                    builder.AppendLine(e.Message);
                }
            }

            for (var duplicataIndex = 0; duplicataIndex < Duplicatas.Count; duplicataIndex++)
            {
                var duplicata = Duplicatas[duplicataIndex];
                try
                {
                    duplicata.Valida();
                }
                catch (Exception e)
                {
                    builder.AppendLine($"Parcela {duplicataIndex + 1} inválida:");
                    builder.AppendLine(e.Message);
                }
            }

            // Agricultural installations additionally need an agricultural year and a non-zero
            // state registration.
            if (vertical == "Agrícola")
            {
                if (!IdAnoAgricola.HasValue) builder.AppendLine("Ano agrícola não informado!");
                if (!IdInscricaoEstadual.HasValue || IdInscricaoEstadual.Value == 0) builder.AppendLine("Inscrição estadual não informada!");
            }
            
            // For billing invoices the installments must equal net value minus retentions, e.g.
            // net 1000 with retentions 50 needs 950, unless the installments total zero.
            if (IsNotaFiscalFatura && ValorTotalDasDuplicatas != ValorLiquido - ValorTotalDasRetencoes && ValorTotalDasDuplicatas != decimal.Zero) builder.AppendLine("Valor das parcelas difere do valor líquido da nota!");

            // All gathered messages are raised together in a single exception.
            if (builder.Length > 0) throw new Exception(builder.ToString());
        }

        public List<EventoBO> GeraSaidasDeEstoque(IEnumerable<FichaDeEstoqueBO> fichasDeEstoque)
        {
            // With no session user the movements are attributed to user id 0.
            var idUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao()?.Id ?? 0;

            foreach (var item in ItensComIndicacaoDeLocalDeArmazenagem)
            {
                if (item.IdItem == null) throw new Exception("Item de estoque não informado para " + item.Especificacoes + "!");
                if (item.IdUnidadeDeMedida == null) throw new Exception("Unidade de medida não informada para " + item.Especificacoes + "!");

                var idUnidadeBasicaDoItem = repositorio.UnidadesDeMedida.ConsultaUnidade(item.ItemDeEstoque.IdUnidade).IdUnidadeBasica;
                // Compatible units are the item's stock unit, units based on it, and the stock
                // unit's base unit together with units based on that.
                var conversoesDaUnidadeDeEstoqueDoItem = repositorio.UnidadesDeMedida.ListaUnidades().Where(u => u.Id == item.ItemDeEstoque.IdUnidade || u.IdUnidadeBasica == item.ItemDeEstoque.IdUnidade || (u.IdUnidadeBasica == idUnidadeBasicaDoItem || u.Id == idUnidadeBasicaDoItem)).Select(u => u.Id).ToList();
               
                if (!conversoesDaUnidadeDeEstoqueDoItem.Contains(item.IdUnidadeDeMedida.Value)) throw new Exception("A unidade de medida " + item.UnidadeDeMedida.Abreviatura + " não é compatível com " + item.ItemDeEstoque.Unidade.Abreviatura + "!");

                // A card matches on item, location and lot, and an item without a lot only matches
                // a card whose IdLote is null.
                var ficha = fichasDeEstoque.FirstOrDefault(f => f.IdItemDeEstoque == item.IdItem.Value && f.IdLocalDeArmazenagem == item.IdLocalDeArmazenagem.Value && (f.IdLote == item.Lote?.Id));

                if (ficha == null) throw new Exception($"Ficha de estoque do produto {item.IdItem.Value} não encontrada!");

                // A zero multiple on the stock unit is treated as 1 to avoid dividing by zero.
                var divisor = item.ItemDeEstoque.Unidade.Multiplo == decimal.Zero ? decimal.One : item.ItemDeEstoque.Unidade.Multiplo;
                // The quantity factor is the note unit's multiple over the stock unit's, e.g. 1000
                // over 60 gives about 16.67, so 3 units move 50.00 after rounding.
                var multiplo = item.IdUnidadeDeMedida == item.ItemDeEstoque.IdUnidade ? decimal.One : item.UnidadeDeMedida.Multiplo / divisor;

                // The exit line is only appended to the card in memory, and the recalculation
                // below processes it.
                ficha.Itens.Add(new FichaDeEstoqueBO.Item
                {
                    DataEHora = DateTime.Now,
                    DataReferencia = DataDeSaida.Date,
                    Historico = "NF " + NumeroNotaFiscal + "/" + SerieNotaFiscal.Trim() + " " + NaturezaDeOperacao.Descricao.Trim() + " A " + Cliente.Nome.Trim(),
                    IdItemDeEstoque = item.IdItem.Value,
                    IdLocalDeArmazenagem = item.IdLocalDeArmazenagem.Value,
                    IdLote = item.Lote?.Id,
                    IdOrigem = Id,
                    IdUnidadeDeMedida = item.ItemDeEstoque.IdUnidade,
                    IdUnidadeDeVolume = item.IdUnidadeDeMedida.Value,
                    IdUsuario = idUsuario,
                    Multiplo = multiplo,
                    Natureza = "SAIDA",
                    NumeroDeVolumes = item.Quantidade,
                    NumeroDocumento = "NF " + NumeroNotaFiscal,
                    Origem = "Nota Fiscal de Saída",
                    QuantidadeMovimento = decimal.Round(item.Quantidade * multiplo, 2),
                    Repositorio = repositorio
                });
            }

            var builder = new StringBuilder();
            var eventos = new List<EventoBO>();

            // Every card passed in is recalculated, not only those that received lines; failures
            // are collected, and no events are returned if any card fails.
            foreach (var ficha in fichasDeEstoque)
            {
                try
                {
                    var eventosGerados = ficha.Recalcula();

                    if (eventosGerados.Any()) eventos.AddRange(eventosGerados);
                }
                catch (Exception e)
                {
                    builder.AppendLine(e.Message);
                }
            }

            if (builder.Length > 0) throw new Exception(builder.ToString());

            return eventos;
        }

        /// <summary>
        /// Builds one inbound movement per stock-tracked item and returns them without adding them
        /// to any card.
        /// </summary>
        public List<MovimentoDeEstoqueBO> GeraEntradasEmEstoque()
        {
            var movimentos = new List<MovimentoDeEstoqueBO>();

            foreach (var item in ItensComIndicacaoDeLocalDeArmazenagem)
            {
                if (item.IdItem == null) throw new Exception("Item de estoque não informado para " + item.Especificacoes + "!");
                if (item.IdUnidadeDeMedida == null) throw new Exception("Unidade de medida não informada para " + item.Especificacoes + "!");

                // This check is stricter than the exit path: the note's unit must be the stock
                // unit itself or have it as its direct base unit.
                if (item.UnidadeDeMedida.Id != item.ItemDeEstoque.IdUnidade && (item.UnidadeDeMedida.IdUnidadeBasica == null || item.UnidadeDeMedida.IdUnidadeBasica != item.ItemDeEstoque.IdUnidade)) throw new Exception("A unidade de medida " + item.UnidadeDeMedida.Abreviatura + " não é compatível com " + item.ItemDeEstoque.Unidade.Abreviatura + "!");

                // Here the factor is the note unit's own multiple, not divided by the stock unit's
                // multiple as it is for exits.
                var multiplo = item.IdUnidadeDeMedida == item.ItemDeEstoque.IdUnidade ? decimal.One : item.UnidadeDeMedida.Multiplo;
                // Average cost later divides value by this rounded quantity to four places, e.g.
                // 150 over 12 gives 12.5000, and a zero quantity yields zero cost.
                var quantidade = decimal.Round(item.Quantidade * multiplo, 2);

                movimentos.Add(new MovimentoDeEstoqueBO
                {
                    DataEHora = DateTime.Now,
                    DataReferencia = DataDeSaida.Date,
                    Historico = "NF " + NumeroNotaFiscal + "/" + SerieNotaFiscal.Trim() + " " + NaturezaDeOperacao.Descricao.Trim() + " DE " + Cliente.Nome.Trim(),
                    IdItem = item.IdItem.Value,
                    IdLocal = item.IdLocalDeArmazenagem.Value,
                    IdOrigem = Id,
                    IdUnidadeDeMedida = item.ItemDeEstoque.IdUnidade,
                    IdUnidadeDeVolume = item.IdUnidadeDeMedida.Value,
                    IdUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao()?.Id ?? 0,
                    Multiplo = multiplo,
                    Natureza = "ENTRADA",
                    NumeroDeVolumes = item.Quantidade,
                    NumeroDocumento = "NF " + NumeroNotaFiscal,
                    IdLote = item.Lote?.Id,
                    Origem = "Nota Fiscal de Saída",
                    Quantidade = quantidade,
                    Valor = item.ValorLiquido,
                    CustoMedio = quantidade == decimal.Zero ? decimal.Zero : decimal.Round(item.ValorLiquido / quantidade, 4),
                    Repositorio = repositorio
                });
            }

            return movimentos;
        }

        public LancamentoContabilBO ContabilizaSaidasDeEstoque()
        {
            // Returns are not written off, so callers get null and must handle it.
            if (IsDevolucao) return null;

            var lancamento = new LancamentoContabilBO
            {
                DataReferencia = DataDeSaida.Date,
                Historico = "NF " + NumeroNotaFiscal + "/" + SerieNotaFiscal.Trim() + " " + NaturezaDeOperacao.Descricao.Trim() + " A " + Cliente.Nome.Trim(),
                IdAnoAgricola = IdAnoAgricola ?? 0,
                IdEmpresa = IdEmpresa,
                IdOrigem = Id,
                Origem = "Baixa de Estoque NF Saída",
                Repositorio = repositorio
            };

            // Only items already carrying a stock movement are posted, and the movement's value is
            // the amount posted.
            var itensComMovimento = ItensComIndicacaoDeLocalDeArmazenagem.Where(i => i.MovimentoDeEstoque != null).ToList();

            foreach (var item in itensComMovimento)
            {
                // The debit account falls back in order: the operation's rule account, then the
                // crop's cost-of-goods account, then the general one.
                var regraDeContabilizacao = NaturezaDeOperacao.ObtemRegraDeContabilizacao(item.ItemDeEstoque);

                lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
                {
                    IdContaContabil = regraDeContabilizacao?.IdContaDebitoMovEstoque ?? item.ItemDeEstoque.Cultura?.ContaCmv?.Id ?? ContaCmvGeral.Id,
                    IdUnidadeDeNegocios = item.CodificacaoDoCredito?.IdUnidadeDeNegocio ?? item.LocalDeArmazenagem.IdUnidadeDeNegocio,
                    ValorDebito = item.MovimentoDeEstoque.Valor
                });
            }

            // Each debit is matched by a credit of the same value to the item's stock group
            // account, so the entry balances.
            foreach (var item in itensComMovimento)
            {
                lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
                {
                    IdContaContabil = item.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                    ValorCredito = item.MovimentoDeEstoque.Valor
                });
            }

            // The entry value is the sum of debits taken before consolidation; every debit partida
            // has its value set above.
            lancamento.Valor = lancamento.Debitos.Sum(d => d.ValorDebito.Value);
            lancamento.ConsolidaPartidas();
            // The entry is consolidated and validated before being returned to the caller.
            lancamento.Valida();

            return lancamento;
        }
        #endregion
    }
}
