using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace Domain.Financeiro
{
    /// <summary>
    /// A payable: its origin, principal and due date, and the payments made on it.
    /// </summary>
    public class ContaAPagarBO : BasicBO
    {
        public const string TipoDeDocumento = "Conta a Pagar";

        public int? IdAnoAgricola { get; set; }
        public string Origem { get; set; }
        /// <summary>
        /// The record of the origin that generated the payable (the purchase order of its forecasts).
        /// </summary>
        public int? IdOrigem { get; set; }
        public DateTime? DataEmissao { get; set; }
        public DateTime? DataVencimento { get; set; }
        public decimal ValorPrincipal { get; set; }
        public string Observacoes { get; set; }
        public int? IdFornecedor { get; set; }
        public ClienteFornecedorBO Fornecedor { get; set; }
        public string NumeroDocumento { get; set; }
        public string NumeroParcela { get; set; }
        public decimal ValorDosJurosProvisionados { get; set; }

        public List<Pagamento> Pagamentos { get; } = new List<Pagamento>();

        private DocumentoEmMoedaEstrangeiraBO documentoEmMoedaEstrangeira;

        /// <summary>
        /// The payable's value in a foreign currency, null for one in local currency; it names the
        /// payable by its id, so it is saved once the payable has one.
        /// </summary>
        public DocumentoEmMoedaEstrangeiraBO DocumentoEmMoedaEstrangeira
        {
            get
            {
                if (documentoEmMoedaEstrangeira != null)
                    documentoEmMoedaEstrangeira.IdDocumento = Id;
                return documentoEmMoedaEstrangeira;
            }
            set { documentoEmMoedaEstrangeira = value; }
        }

        /// <summary>
        /// Principal paid so far (what the payments settled of the principal).
        /// </summary>
        public decimal ValorPrincipalPago => Pagamentos.Sum(p => p.ValorPrincipal);

        public decimal ValorEmAberto => ValorPrincipal - ValorPrincipalPago;

        /// <summary>
        /// Applies an approved due-date change: the payable must have no payment and still be due
        /// on the date the request was made against.
        /// </summary>
        public void AlteraDataDeVencimento(AlteracaoDeVencimentoDTO alteracao)
        {
            if (Pagamentos.Any())
                throw new Exception("Não é possível alterar o vencimento de conta a pagar com pagamentos!");
            if (DataVencimento?.Date != alteracao.DataVencimentOriginal.Date)
                throw new Exception("O vencimento da conta a pagar foi alterado depois da solicitação!");
            DataVencimento = alteracao.DataVencimentoProposta.Date;
        }

        /// <summary>
        /// Records a payment; the principal paid may not exceed what is still open.
        /// </summary>
        public Pagamento Paga(DateTime dataPagamento, int? idContaCorrente, decimal valorPrincipal, decimal valorDosJuros, decimal valorDaMulta,
                              decimal valorDeOutrosAcrescimos, decimal valorDosDescontos)
        {
            if (valorPrincipal <= 0m)
                throw new Exception(string.Format("Valor a pagar da conta {0} não informado!", Id));
            if (valorPrincipal > ValorEmAberto)
                throw new Exception(string.Format("Valor a pagar maior que o saldo em aberto da conta {0}!", Id));
            var pagamento = new Pagamento
            {
                IdContaAPagar = Id,
                DataPagamento = dataPagamento,
                IdContaCorrente = idContaCorrente,
                ValorPrincipal = valorPrincipal,
                ValorDosJuros = valorDosJuros,
                ValorDaMulta = valorDaMulta,
                ValorDeOutrosAcrescimos = valorDeOutrosAcrescimos,
                ValorDosDescontos = valorDosDescontos,
                ValorPago = valorPrincipal + valorDosJuros + valorDaMulta + valorDeOutrosAcrescimos - valorDosDescontos,
                Repositorio = repositorio
            };
            Pagamentos.Add(pagamento);
            return pagamento;
        }

        /// <summary>
        /// A payment of the payable (PagamentoDeTitulo).
        /// </summary>
        public class Pagamento : BasicBO
        {
            public int IdContaAPagar { get; set; }
            public DateTime DataPagamento { get; set; }
            public int? IdContaCorrente { get; set; }
            public decimal ValorPrincipal { get; set; }
            public decimal ValorDosJuros { get; set; }
            public decimal ValorDaMulta { get; set; }
            public decimal ValorDeOutrosAcrescimos { get; set; }
            public decimal ValorDosDescontos { get; set; }
            public decimal ValorPago { get; set; }
        }
    }
}
