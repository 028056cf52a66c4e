namespace Domain.interfaces
{
    /// <summary>
    /// The reader of costs to be capitalised (CustoAAtivarReader). Nothing in the code calls a
    /// member through it, so it declares none.
    /// </summary>
    public interface ICustoAAtivarReader
    {
    }
}
