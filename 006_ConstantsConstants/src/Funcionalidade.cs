namespace Constants
{
    /// <summary>
    /// Features a profile may be granted (PermissaoPorFuncionalidade.IdElementoDeInterface), named
    /// where the code checks them by name rather than by their number.
    /// </summary>
    public enum Funcionalidade
    {
        /// <summary>
        /// Contract management: an invoice item allocated to a fixed-price contract may carry a
        /// price other than the contract's (sales in lots, grouped sales). No file of this tree
        /// gives the number the permission screens store for it; 1359 is the first one after the
        /// features the tree numbers (1356 is the reclassification of the agricultural year), and
        /// must match the catalog of interface elements.
        /// </summary>
        GestaoDeContratoPermitirVendaEmLote = 1359
    }
}
