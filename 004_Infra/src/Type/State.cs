namespace Infra.Type
{
    /// <summary>
    /// Edit state a client marks on a row of a list it sends back (IngredienteDeBatelada.State):
    /// DELETED rows are removed when the list is saved; UNCHANGED, the default, is kept.
    /// </summary>
    public enum State
    {
        UNCHANGED,
        DELETED
    }
}
