namespace Domain.Administracao
{
    /// <summary>
    /// Enumerations whose values are stored as numbers.
    /// </summary>
    public static partial class Enumeradores
    {
        /// <summary>
        /// The situation of a purchase order (OrdemDeCompra.Situacao).
        /// </summary>
        public enum OrdemDeCompraSituacao
        {
            PendenteAprovacao = 1,
            Aprovada = 2,
            Cancelada = 3
        }

        /// <summary>
        /// Features a profile may be granted (PermissaoPorFuncionalidade.IdElementoDeInterface).
        /// 1305 and 1206 are the numbers OrdemDeCompraIntegracaoValidator checks for the same
        /// permissions; no file of this tree gives the numbers of altering and deleting payable
        /// forecasts, so they take the first ones after the features the tree numbers
        /// (Constants.Funcionalidade) and must match the catalog of interface elements.
        /// </summary>
        public enum Funcionalidades
        {
            AdicionarPrevisaoDeContasAPagar = 1206,
            PermitirVencimentoInferiorAoLimiteEmContaAPagar = 1305,
            AlterarPrevisaoDeContasAPagar = 1357,
            ExcluirPrevisaoDeContasAPagar = 1358
        }
    }
}
