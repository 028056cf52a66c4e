namespace Constants.Constants
{
    /// <summary>
    /// The fields a search of supplier invoices can look in; the client sends the text.
    /// </summary>
    public class CamposDeBuscaDeNotasFiscaisDeFornecedores
    {
        public const string NumeroDaNotaFiscal = "Número da nota fiscal";
        public const string NumeroDaOS = "Número da OS";
        public const string NomeDoFornecedor = "Nome do fornecedor";
        public const string CNPJDoFornecedor = "CNPJ do fornecedor";
        public const string CPFDoFornecedor = "CPF do fornecedor";
    }
}
