using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// An open payable of an incoming invoice, with its supplier's bank account and the balance of
    /// the advances paid to suppliers of the same CNPJ root.
    /// </summary>
    public class ContaAPagarIntegracaoDTO
    {
        public int IdContaAPagar { get; set; }
        public int IdNotaFiscal { get; set; }
        public int IdFornecedor { get; set; }
        public string NomeFornecedor { get; set; }
        public string CnpjCpfFornecedor { get; set; }
        public string NumeroDocumento { get; set; }
        public string NumeroParcela { get; set; }
        public DateTime? DataEmissao { get; set; }
        public DateTime? DataVencimento { get; set; }
        public decimal ValorPrincipal { get; set; }
        public decimal ValorEmAberto { get; set; }
        public decimal SaldoDeAdiantamentos { get; set; }
        public string CodigoBanco { get; set; }
        public string NomeBanco { get; set; }
        public string CodigoAgencia { get; set; }
        public string NumeroContaCorrente { get; set; }
    }
}
