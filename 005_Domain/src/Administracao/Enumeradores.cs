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
    }
}
