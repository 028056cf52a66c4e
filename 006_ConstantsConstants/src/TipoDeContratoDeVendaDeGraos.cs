namespace Constants.Constants
{
    /// <summary>
    /// Kinds of grain sale contract; the text is what ContratoDeVendaDeGraos.Tipo stores.
    /// </summary>
    public class TipoDeContratoDeVendaDeGraos
    {
        /// <summary>
        /// The price is agreed per Kg when the contract is signed; the invoices must follow it.
        /// </summary>
        public const string PrecoFixo = "Preço fixo";
    }
}
