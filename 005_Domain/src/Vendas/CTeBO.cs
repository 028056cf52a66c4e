/*
 * Keeps a transport bill and guards its status: Atualiza takes the client's data only while the
 * bill is not authorised, cancelled or closed. RegistraTransmissao and RegistraRejeicao then
 * record what SEFAZ answered, RegistraAutorizacaoDeUso marks it authorised, and cancelling or
 * closing needs an authorised bill. GeraContaAReceber turns each instalment into a receivable from
 * the payer, and Contabiliza builds the service entry; both use Id as the origin, so they mean
 * something only once the bill has an Id. Atualiza also fills IdsContasAReceberRemovidas for
 * whoever saves the bill, and InscricaoEstadual is read lazily from the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using Infra.TypeExtension;
using Domain.ContabilidadeGerencial;
using Domain.Financeiro;

namespace Domain.Vendas
{
    /// <summary>
    /// A transport bill (CT-e) of a state registration. The client transmits it; the server keeps
    /// it with what SEFAZ answered, a receivable from the payer (Tomador) for each instalment, and
    /// the entry of the service: the payer's receivable (CONTA_CONTABIL_CLIENTES) against the
    /// freight revenue (CONTA_CONTABIL_RECEITAS_DE_FRETES).
    /// </summary>
    public class CTeBO : BasicBO
    {
        /// <summary>
        /// A new bill has a null Situacao, so every Is* check is false and Atualiza and the
        /// Registra methods accept it.
        /// </summary>
        public const string Enviado = "Enviado", Rejeitado = "Rejeitado", Autorizado = "Autorizado", Cancelado = "Cancelado", Encerrado = "Encerrado";
        /// <summary>
        /// Atualiza accepts only these two codes; IdTomador maps 3 to the recipient and any other
        /// value to the sender.
        /// </summary>
        public const int TomadorRemetente = 0, TomadorDestinatario = 3;

        private InscricaoEstadualBO inscricaoEstadual;

        public int IdInscricaoEstadual { get; set; }
        public int IdAnoAgricola { get; set; }
        public string Ambiente { get; set; }
        public IdentificacaoBO Identificacao { get; set; } = new IdentificacaoBO();
        public int IdRemetente { get; set; }
        public int IdDestinatario { get; set; }
        public int Tomador { get; set; }
        public CargaBO Carga { get; set; }
        public DocumentosBO Documentos { get; set; }
        public decimal ValorDaPrestacao { get; set; }
        public CobrancaBO Cobranca { get; set; }
        public string Situacao { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string NumeroProtocolo { get; set; }
        public string ArquivoXml { get; set; }
        public int? IdMDFe { get; set; }

        /// <summary>
        /// For example, Tomador 3 gives IdDestinatario and Tomador 0 gives IdRemetente; receivables
        /// and the entry are both made against this id.
        /// </summary>
        public int IdTomador => Tomador == TomadorDestinatario ? IdDestinatario : IdRemetente;

        /// <summary>
        /// Exact comparison, accents included; Atualiza accepts only "Produção" and "Homologação".
        /// </summary>
        public bool IsAmbienteProducao => Ambiente == "Produção";
        public bool IsAutorizado => Situacao == Autorizado;
        public bool IsEncerrado => Situacao == Encerrado;
        public bool IsCancelado => Situacao == Cancelado;

        public InscricaoEstadualBO InscricaoEstadual
        {
            get
            {
                // The cached registration is read again when IdInscricaoEstadual changes, so a
                // registration changed by Atualiza is picked up on the next read.
                if (inscricaoEstadual == null || inscricaoEstadual.Id != IdInscricaoEstadual)
                    inscricaoEstadual = repositorio.InscricoesEstaduais.Consulta(IdInscricaoEstadual);
                return inscricaoEstadual;
            }
        }

        /// <summary>
        /// Takes the client's data (sender and recipient already registered, their ids in the DTO).
        /// An authorised, cancelled or closed bill no longer changes; the instalments must add up to
        /// the invoice's net value, and an instalment kept keeps its receivable.
        /// </summary>
        public void Atualiza(CTeDTO dto)
        {
            // Situacao.ToLower is only reached when one of the checks matched, so Situacao is
            // never null there.
            if (IsAutorizado || IsCancelado || IsEncerrado)
                throw new Exception("Operação não permitida para CTe " + Situacao.ToLower() + "!");
            // The number must be digits only: "0012" passes, "12A" or " 12" fails.
            if (dto.Identificacao == null || string.IsNullOrWhiteSpace(dto.Identificacao.NumeroDoCTe) || !dto.Identificacao.NumeroDoCTe.All(char.IsDigit))
                throw new Exception("Número do CTe inválido!");
            if (dto.Ambiente != "Produção" && dto.Ambiente != "Homologação")
                throw new Exception("Ambiente do CTe não informado!");
            if (dto.Tomador != TomadorRemetente && dto.Tomador != TomadorDestinatario)
                throw new Exception("Tomador do serviço inválido!");
            // A missing Cobranca gives no instalments and an empty fatura. The sum is compared
            // only when instalments exist, exactly with no rounding tolerance: 500 + 500 against a
            // net value of 1000 passes, 500 + 499 throws.
            var duplicatas = dto.Cobranca?.Duplicatas ?? new List<CTeDTO.DuplicataDTO>();
            var fatura = dto.Cobranca?.Fatura ?? new CTeDTO.FaturaDTO();
            if (duplicatas.Any() && duplicatas.Sum(d => d.Valor) != fatura.ValorLiquido)
                throw new Exception("Valor das parcelas difere do valor líquido da fatura!");
            // Parcel numbers must be unique because previous receivables are matched to the new
            // instalments by parcel number below.
            if (duplicatas.GroupBy(d => d.NumeroDaParcela).Any(g => g.Count() > 1))
                throw new Exception("Número de parcela repetido!");

            IdInscricaoEstadual = dto.IdInscricaoEstadual;
            IdAnoAgricola = dto.IdAnoAgricola;
            Ambiente = dto.Ambiente;
            Identificacao = new IdentificacaoBO
            {
                NumeroDoCTe = dto.Identificacao.NumeroDoCTe,
                Serie = dto.Identificacao.Serie,
                DataDeEmissao = dto.Identificacao.DataDeEmissao,
                Cfop = dto.Identificacao.Cfop,
                NaturezaDaOperacao = dto.Identificacao.NaturezaDaOperacao,
                UFInicio = dto.Identificacao.UFInicio,
                UFFim = dto.Identificacao.UFFim
            };
            // Remetente and Destinatario must be present in the DTO; their ids are taken as they
            // come, with no lookup here.
            IdRemetente = dto.Remetente.Id;
            IdDestinatario = dto.Destinatario.Id;
            Tomador = dto.Tomador;
            // A missing Carga gives a null product and zero value and weight.
            Carga = new CargaBO { ProdutoPredominante = dto.Carga?.ProdutoPredominante, ValorDaCarga = dto.Carga?.ValorDaCarga ?? 0, PesoBruto = dto.Carga?.PesoBruto ?? 0 };
            // Blank keys are dropped, the rest trimmed and duplicates removed after trimming: ["
            // K1", "K1 ", ""] becomes ["K1"].
            Documentos = new DocumentosBO { ChavesDasNFes = (dto.ChavesDasNFes ?? new List<string>()).Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Trim()).Distinct().ToList() };
            ValorDaPrestacao = dto.ValorDaPrestacao;
            // Read before Cobranca is replaced, since this is the only place the previous
            // receivable ids are still held.
            var anteriores = Cobranca?.Duplicatas ?? new List<DuplicataBO>();
            // Instalments are stored sorted by parcel number. Each keeps the receivable of the
            // previous instalment with the same number, or 0 for a new one. Example: previous
            // parcels 1 (receivable 40) and 2 (receivable 41), new parcels 1 and 3: parcel 1 keeps
            // 40, parcel 3 gets 0, and 41 goes into IdsContasAReceberRemovidas.
            Cobranca = new CobrancaBO
            {
                Fatura = new FaturaBO { Numero = fatura.Numero, ValorOriginal = fatura.ValorOriginal, ValorDesconto = fatura.ValorDesconto, ValorLiquido = fatura.ValorLiquido },
                Duplicatas = duplicatas.OrderBy(d => d.NumeroDaParcela).Select(d => new DuplicataBO
                {
                    NumeroDaParcela = d.NumeroDaParcela,
                    DataDeVencimento = d.DataDeVencimento,
                    Valor = d.Valor,
                    IdContaAReceber = anteriores.FirstOrDefault(a => a.NumeroDaParcela == d.NumeroDaParcela)?.IdContaAReceber ?? 0
                }).ToList()
            };
            // The receivables of instalments no longer on the bill go when it is saved.
            IdsContasAReceberRemovidas = anteriores.Where(a => a.IdContaAReceber > 0 && Cobranca.Duplicatas.All(d => d.NumeroDaParcela != a.NumeroDaParcela)).Select(a => a.IdContaAReceber).ToList();
            // The timestamp is copied only for a bill that already has an Id and only when the DTO
            // carries one.
            if (Id != 0 && dto.TimeStamp != null)
                TimeStamp = dto.TimeStamp;
        }

        /// <summary>Receivables of instalments removed by the last Atualiza, deleted when the bill is saved.</summary>
        public List<int> IdsContasAReceberRemovidas { get; private set; } = new List<int>();

        /// <summary>
        /// The receivable of each instalment, from the payer, in the company of the registration.
        /// </summary>
        public ContaAReceberBO GeraContaAReceber(DuplicataBO duplicata)
        {
            // Id is 0 for a new instalment and the existing receivable otherwise, so saving a kept
            // instalment updates its receivable rather than adding one. The due date also serves
            // as the cash flow date.
            return new ContaAReceberBO
            {
                Id = duplicata.IdContaAReceber,
                IdEmpresa = InscricaoEstadual.IdEmpresa,
                IdCliente = IdTomador,
                IdAnoAgricola = IdAnoAgricola,
                IdMoeda = 1,
                Origem = "CTe",
                IdOrigem = Id,
                Tipo = "CTe",
                Situacao = "Aberta",
                NumeroDocumento = Identificacao.NumeroDoCTe,
                NumeroParcela = duplicata.NumeroDaParcela,
                DataEmissao = Identificacao.DataDeEmissao,
                DataVencimento = duplicata.DataDeVencimento,
                DataFluxoDeCaixa = duplicata.DataDeVencimento,
                ValorPrincipal = duplicata.Valor
            };
        }

        /// <summary>
        /// The entry of the service (origin "CTe"): the payer's receivable against the freight
        /// revenue, for the service value. A bill already posted keeps its entry, rewritten.
        /// </summary>
        public LancamentoContabilBO Contabiliza()
        {
            // Both accounts come from system parameters; a missing one throws before anything is
            // built.
            var contaClientes = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_CLIENTES");
            if (contaClientes == null)
                throw new Exception("Conta contábil de clientes não encontrada! Verifique o parâmetro de sistema CONTA_CONTABIL_CLIENTES.");
            var contaReceitas = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_RECEITAS_DE_FRETES");
            if (contaReceitas == null)
                throw new Exception("Conta contábil de receitas de fretes não encontrada! Verifique o parâmetro de sistema CONTA_CONTABIL_RECEITAS_DE_FRETES.");
            // When the payer is not found the history still gets built, ending with "A " and no
            // name.
            var tomador = repositorio.ClientesFornecedores.Consulta(IdTomador);
            var lancamento = new LancamentoContabilBO
            {
                DataReferencia = Identificacao.DataDeEmissao.Date,
                Historico = ("CTe " + Identificacao.NumeroDoCTe + "/" + (Identificacao.Serie ?? "").Trim() + " " + (Identificacao.NaturezaDaOperacao ?? "").Trim() + " A " + tomador?.Nome?.Trim()).Truncate(150),
                NumeroDocumento = Identificacao.NumeroDoCTe,
                IdAnoAgricola = IdAnoAgricola,
                IdEmpresa = InscricaoEstadual.IdEmpresa,
                IdOrigem = Id,
                Origem = "CTe",
                Valor = ValorDaPrestacao,
                Repositorio = repositorio
            };
            // An entry already stored for origin "CTe" and this Id lends its Id and TimeStamp, so
            // saving replaces that entry instead of adding a second one.
            var anterior = repositorio.LancamentosContabeis.Consulta("CTe", Id);
            if (anterior != null)
            {
                lancamento.Id = anterior.Id;
                lancamento.TimeStamp = anterior.TimeStamp;
            }
            // Debit to clients, with the payer as counterpart, and credit to freight revenue, both
            // for the full service value. For example, 1500 gives D 1500 and C 1500. Valida runs
            // before returning, so an invalid entry throws here.
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida { IdContaContabil = contaClientes.Id, IdClienteFornecedor = IdTomador, ValorDebito = ValorDaPrestacao });
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida { IdContaContabil = contaReceitas.Id, ValorCredito = ValorDaPrestacao });
            lancamento.Valida();
            return lancamento;
        }

        /// <summary>
        /// Allowed from a new, sent or rejected bill, so a rejected bill can be transmitted again.
        /// </summary>
        public void RegistraTransmissao(string chaveDeAcesso)
        {
            if (IsAutorizado || IsCancelado || IsEncerrado)
                throw new Exception("Operação não permitida para CTe " + Situacao.ToLower() + "!");
            Situacao = Enviado;
            ChaveDeAcesso = chaveDeAcesso;
        }

        /// <summary>
        /// The rejection's XML replaces any kept before; the bill stays open to Atualiza and
        /// another transmission.
        /// </summary>
        public void RegistraRejeicao(string chaveDeAcesso, string arquivoXml)
        {
            if (IsAutorizado || IsCancelado || IsEncerrado)
                throw new Exception("Operação não permitida para CTe " + Situacao.ToLower() + "!");
            Situacao = Rejeitado;
            ChaveDeAcesso = chaveDeAcesso;
            ArquivoXml = arquivoXml;
        }

        /// <summary>
        /// Unlike the other steps, this one also accepts an already authorised bill, overwriting
        /// its protocol, key and XML.
        /// </summary>
        public void RegistraAutorizacaoDeUso(string numeroProtocolo, string chaveDeAcesso, string arquivoXml)
        {
            if (IsCancelado || IsEncerrado)
                throw new Exception("Operação não permitida para CTe " + Situacao.ToLower() + "!");
            Situacao = Autorizado;
            NumeroProtocolo = numeroProtocolo;
            ChaveDeAcesso = chaveDeAcesso;
            ArquivoXml = arquivoXml;
        }

        /// <summary>
        /// Cancelling and closing both require Autorizado, so a cancelled bill cannot be closed and
        /// a closed one cannot be cancelled.
        /// </summary>
        public void RegistraCancelamento()
        {
            if (!IsAutorizado)
                throw new Exception("Somente CTe autorizado pode ser cancelado!");
            Situacao = Cancelado;
        }

        public void RegistraEncerramento()
        {
            if (!IsAutorizado)
                throw new Exception("Somente CTe autorizado pode ser encerrado!");
            Situacao = Encerrado;
        }

        public class IdentificacaoBO
        {
            public string NumeroDoCTe { get; set; }
            public string Serie { get; set; }
            public DateTime DataDeEmissao { get; set; }
            public int Cfop { get; set; }
            public string NaturezaDaOperacao { get; set; }
            public string UFInicio { get; set; }
            public string UFFim { get; set; }
        }

        public class CargaBO
        {
            public string ProdutoPredominante { get; set; }
            public decimal ValorDaCarga { get; set; }
            public decimal PesoBruto { get; set; }
        }

        public class DocumentosBO
        {
            public List<string> ChavesDasNFes { get; set; } = new List<string>();
        }

        public class CobrancaBO
        {
            public FaturaBO Fatura { get; set; }
            /// <summary>
            /// Null on a bill never updated; Atualiza then takes it as having no previous
            /// instalments.
            /// </summary>
            public List<DuplicataBO> Duplicatas { get; set; }
        }

        public class FaturaBO
        {
            public string Numero { get; set; }
            public decimal ValorOriginal { get; set; }
            public decimal ValorDesconto { get; set; }
            public decimal ValorLiquido { get; set; }
        }

        public class DuplicataBO
        {
            public int NumeroDaParcela { get; set; }
            public DateTime DataDeVencimento { get; set; }
            public decimal Valor { get; set; }
            /// <summary>
            /// 0 means the instalment has no receivable yet; only ids above 0 are listed as
            /// removed.
            /// </summary>
            public int IdContaAReceber { get; set; }
        }
    }
}
