/*
 * Builds an IRPF entry that mirrors the accounting entry settling a receivable, using the receipt
 * amounts held in this object's properties. The ContaAReceber property lazily loads and caches the
 * receivable, which the main method uses for the client and the invoice totals.
 * ContabilizaBaixaDeContaAReceberPorAdiantamento adds IRPF lines in a fixed order: the receipt
 * debit, then the optional discount debits, then the invoice withholdings, then the prorated
 * receivable credits, then other credit lines. It then balances the entry, removes zero lines and
 * consolidates it. Most copied lines hook their OrigemChanged handler to the source line's
 * PropertyChanged event.
 */
namespace Domain.Financeiro
{
    using Domain.ContabilidadeGerencial;
    using Domain.interfaces;
    using Domain.IRPF;
    using Infra.TypeExtension;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DataTransfer.DTO;
    using DataTransfer.DTO.ContabilidadeGerencial;

    public class RecebimentoDeTituloBO : BasicBO
    {
        /// <summary>
        /// Backing cache for ContaAReceber, filled on the first read.
        /// </summary>
        private ContaAReceberBO contaAReceber;

        public int IdContaAReceber { get; set; }

        public DateTime DataRecebimento { get; set; }

        public int? IdContaCorrente { get; set; }

        public string NumeroDoCheque { get; set; }

        public int? IdMovimentacaoFinanceira { get; set; }

        public decimal ValorPrincipal { get; set; }

        public decimal ValorDosJuros { get; set; }

        public decimal ValorDaMulta { get; set; }

        public decimal ValorDeOutrosAcrescimos { get; set; }

        public decimal ValorDaVariacaoCambial { get; set; }

        public decimal ValorDosDescontos { get; set; }

        public decimal ValorRecebido { get; set; }

        public decimal CoeficienteDeRetencao { get; set; }

        /// <summary>
        /// Loads the receivable by IdContaAReceber on the first read and reuses it afterwards. It
        /// throws when there is no repository or the id is not found.
        /// </summary>
        public ContaAReceberBO ContaAReceber
        {
            get
            {
                if (contaAReceber != null)
                    return contaAReceber;

                if (repositorio == null)
                    throw new Exception("Sem acesso ao repositório!");

                contaAReceber = repositorio.ContasAReceber.Consulta(IdContaAReceber);

                if (contaAReceber == null)
                    throw new Exception(string.Format("Conta a receber {0} não encontrada!", IdContaAReceber));

                // Gives the loaded receivable this object's repository when it has none, so later
                // lookups through it can reach the data store.
                contaAReceber.Repositorio = contaAReceber.Repositorio ?? repositorio;
                return contaAReceber;
            }
        }

        /// <summary>
        /// Expects at least one debit and treats the first one as the receipt debit. Any exception
        /// thrown while building, such as a missing IdContaIRPF, makes the method return null.
        /// </summary>
        public LancamentoIRPFBO ContabilizaBaixaDeContaAReceberPorAdiantamento(LancamentoContabilBO lancamentoContabil)
        {
            try
            {
                var debitoContabil = lancamentoContabil.Debitos.First();
                // In gross mode, discounts can become separate IRPF debits and invoice
                // withholdings are added to the entry.
                var isRecebimentoPeloValorBruto = repositorio.ParametrosDeSistema.ValorDeParametroAsBool("IRPF_RECEBIMENTOS_PELO_VALOR_BRUTO");
                var retencoes = isRecebimentoPeloValorBruto ? SearchRetencoes() : null;
                // Discounts are posted as lines only when SearchRetencoes finds matching debits.
                // For example, with Valor 1000 and discounts of 50, Valor stays 1000 if matches
                // are found; otherwise it becomes 950.
                var ignoraDescontos = retencoes != null;
                var lancamentoIRPF = new LancamentoIRPFBO(repositorio)
                {
                    DataReferencia = lancamentoContabil.DataReferencia.Value,
                    Historico = lancamentoContabil.Historico.Truncate(150),
                    IdEmpresa = lancamentoContabil.IdEmpresa,
                    IdOrigem = lancamentoContabil.Id,
                    NumeroDocumento = lancamentoContabil.NumeroDocumento,
                    Valor = lancamentoContabil.Valor.Value - (ignoraDescontos ? 0 : ValorDosDescontos),
                };

                // Attaches the IRPF entry's handler so later property changes on the accounting
                // entry reach it.
                lancamentoContabil.PropertyChanged += lancamentoIRPF.OrigemChanged;

                var creditos = repositorio.CreditosDeContasAReceber.ListaCreditosDeContaAReceber(IdContaAReceber);
                // Outside gross mode this is an empty list, so the withholding loop adds nothing.
                var retencoesDoTitulo = isRecebimentoPeloValorBruto ? repositorio.Faturas.ListaRetencoesDeContaAReceber(IdContaAReceber) : new List<RetencaoEmRecebimentoDeTituloDTO>();

                var contaContabil = repositorio.ContasContabeis.ConsultaConta(debitoContabil.IdContaContabil);
                var partidaIRPFDebitoBaixa = new LancamentoIRPFBO.Partida
                {
                    Historico = debitoContabil.Historico,
                    IdContaIRPF = contaContabil.IdContaIRPF.Value,
                    IdImovelRural = debitoContabil.IdImovelRural,
                    IdLancamentoProvisao = debitoContabil.IdLancamento,
                    IdPartidaProvisao = debitoContabil.Id,
                    ValorDebito = debitoContabil.ValorDebito,
                };
                debitoContabil.PropertyChanged += partidaIRPFDebitoBaixa.OrigemChanged;
                lancamentoIRPF.AdicionaPartida(partidaIRPFDebitoBaixa);

                // Adciona os créditos dos descontos do recebimento
                if (ignoraDescontos)
                    foreach (var partidaDescontoCreditoBaixa in retencoes)
                    {
                        // Each discount debit becomes an IRPF debit. When the debit has no rural
                        // property, it takes the first receivable credit's property.
                        contaContabil = repositorio.ContasContabeis.ConsultaConta(partidaDescontoCreditoBaixa.IdContaContabil);
                        var partidaIRPFDescontoCreditoBaixa = new LancamentoIRPFBO.Partida
                        {
                            HistoricoComplementar = repositorio.ContasIRPF.ConsultaConta(contaContabil.IdContaIRPF.Value)?.Nome?.ToUpper(),
                            IdClienteFornecedor = ContaAReceber.IdCliente,
                            IdContaIRPF = contaContabil.IdContaIRPF.Value,
                            IdImovelRural = partidaDescontoCreditoBaixa.IdImovelRural ?? creditos.FirstOrDefault()?.IdImovelRural,
                            IdLancamentoProvisao = partidaDescontoCreditoBaixa.IdLancamento,
                            IdPartidaProvisao = partidaDescontoCreditoBaixa.Id,
                            ValorDebito = partidaDescontoCreditoBaixa.ValorDebito,
                        };
                        partidaDescontoCreditoBaixa.PropertyChanged += partidaIRPFDescontoCreditoBaixa.OrigemChanged;
                        lancamentoIRPF.AdicionaPartida(partidaIRPFDescontoCreditoBaixa);
                    }

                foreach (var retencaoDoTitulo in retencoesDoTitulo)
                {
                    contaContabil = repositorio.ContasContabeis.ConsultaConta(retencaoDoTitulo.IdContaContabil);
                    // Withholding lines have no provision source, so both provision ids are 0 and
                    // no change handler is attached.
                    var partidaIRPFRetencao = new LancamentoIRPFBO.Partida
                    {
                        HistoricoComplementar = "RETENÇÃO " + retencaoDoTitulo.NomeDoDesconto.ToUpper(),
                        IdClienteFornecedor = ContaAReceber.IdCliente,
                        IdContaIRPF = contaContabil.IdContaIRPF.Value,
                        IdImovelRural = creditos.FirstOrDefault()?.IdImovelRural,
                        IdLancamentoProvisao = 0,
                        IdPartidaProvisao = 0,
                        ValorDebito = Math.Round(ValorPrincipal / ContaAReceber.ValorPrincipal * (ContaAReceber.ValorPrincipal / ContaAReceber.Fatura.ValorTotalLiquido) * retencaoDoTitulo.ValorDaRetencao, 2),
                    };
                    lancamentoIRPF.AdicionaPartida(partidaIRPFRetencao);
                    // Entry value grows by each withheld amount, so the later adjustments balance
                    // against the gross total.
                    lancamentoIRPF.Valor = lancamentoIRPF.Valor + partidaIRPFRetencao.ValorDebito.Value;
                }

                // Weights below divide by this sum, so a zero total throws and the method returns
                // null.
                var creditosBaixaTotal = creditos.Sum(p => p.Valor);
                foreach (var partidaCreditoDoTitulo in creditos)
                {
                    contaContabil = repositorio.ContasContabeis.ConsultaConta(partidaCreditoDoTitulo.IdContaContabil);
                    var pesoDoCreditoDaBaixa = partidaCreditoDoTitulo.Valor / creditosBaixaTotal;
                    var partidaIRPFCreditoBaixa = new LancamentoIRPFBO.Partida
                    {
                        Historico = partidaCreditoDoTitulo.Historico,
                        IdClienteFornecedor = ContaAReceber.IdCliente,
                        IdContaIRPF = contaContabil.IdContaIRPF.Value,
                        IdImovelRural = partidaCreditoDoTitulo.IdImovelRural,
                        IdLancamentoProvisao = partidaCreditoDoTitulo.IdLancamento,
                        IdPartidaProvisao = partidaCreditoDoTitulo.IdPartida,
                        ValorCredito = Math.Round((ignoraDescontos ? ValorPrincipal : (ValorPrincipal - ValorDosDescontos)) * pesoDoCreditoDaBaixa * (isRecebimentoPeloValorBruto ? CoeficienteDeRetencao : 1), 2),
                    };
                    lancamentoIRPF.AdicionaPartida(partidaIRPFCreditoBaixa);
                }

                // ToList snapshots the matching lines before any handlers are attached.
                foreach (var partidaContabil in lancamentoContabil.Partidas.Where(CondicaoDeBuscaDaRetencaoDeJurosEOutrosAcrescimos).ToList())
                {
                    contaContabil = repositorio.ContasContabeis.ConsultaConta(partidaContabil.IdContaContabil);
                    var partidaIRPF = new LancamentoIRPFBO.Partida
                    {
                        HistoricoComplementar = contaContabil?.ContaIrpf?.Nome?.ToUpper(),
                        IdClienteFornecedor = ContaAReceber.IdCliente,
                        IdContaIRPF = contaContabil?.IdContaIRPF ?? 0,
                        IdImovelRural = creditos.FirstOrDefault()?.IdImovelRural,
                        IdLancamentoProvisao = partidaContabil.IdLancamento,
                        IdPartidaProvisao = partidaContabil.Id,
                        ValorDebito = partidaContabil.ValorDebito,
                        ValorCredito = partidaContabil.ValorCredito,
                    };
                    partidaContabil.PropertyChanged += partidaIRPF.OrigemChanged;
                    lancamentoIRPF.AdicionaPartida(partidaIRPF);
                }

                // Credits and debits are adjusted against the final Valor, which includes any
                // added withholdings. Only after that are zero-valued lines removed and the lines
                // consolidated.
                lancamentoIRPF.AjustaCreditos(lancamentoIRPF.Valor);
                lancamentoIRPF.AjustaDebitos(lancamentoIRPF.Valor);
                lancamentoIRPF.RemovePartidasZeradas();
                lancamentoIRPF.ConsolidaPartidas();

                return lancamentoIRPF;

                //********************************************************** INNER *******************************************************************

                bool CondicaoDeBuscaDaRetencaoDeJurosEOutrosAcrescimos(LancamentoContabilBO.Partida partida)
                {
                    // Keeps credit lines that are not linked to a client or supplier and whose
                    // amount differs from ValorRecebido. A credit equal to the amount received is
                    // left out.
                    return partida.ValorCredito.HasValue
                        && partida.ValorCredito.Value != ValorRecebido
                        && (partida.IdClienteFornecedor == null || partida.IdClienteFornecedor == 0);
                }

                // Returns the debits other than the receipt debit only when all three checks pass;
                // otherwise it returns null, and discounts are subtracted from Valor instead.
                List<LancamentoContabilBO.Partida> SearchRetencoes()
                {
                    if (ValorDosDescontos == 0)
                        return null;

                    var partidasRetencoes = lancamentoContabil.Debitos.Where(p => p != debitoContabil).ToList();

                    // Requires an exact match. For example, with discounts of 30, debits of 20 and
                    // 10 qualify, but a single debit of 20 does not.
                    if (partidasRetencoes.Sum(d => d.ValorDebito.GetValueOrDefault()) != ValorDosDescontos)
                        return null;

                    // Any debit whose account has no IRPF account rejects the whole set.
                    if (partidasRetencoes.Any(d => repositorio.ContasContabeis.ConsultaConta(d.IdContaContabil)?.IdContaIRPF == null))
                        return null;

                    return partidasRetencoes;
                }
            }
            catch
            {
                // Every failure while building the entry ends here, so callers must handle a null
                // result.
                return null;
            }
        }
    }
}
