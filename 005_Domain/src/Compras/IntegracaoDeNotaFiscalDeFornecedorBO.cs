namespace Domain.Compras
{
    /// <summary>
    /// What a supplier's invoice was integrated into (TipoDeIntegracao: "CONTA A PAGAR", "BAIXA
    /// DE ADIANTAMENTO", ...), the object's id and the value.
    /// </summary>
    public class IntegracaoDeNotaFiscalDeFornecedorBO : BasicBO
    {
        public int IdNotaFiscal { get; set; }
        public int IdObjeto { get; set; }
        public string TipoDeIntegracao { get; set; }
        public decimal Valor { get; set; }
    }
}
