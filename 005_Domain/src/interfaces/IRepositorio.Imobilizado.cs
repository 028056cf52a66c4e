namespace Domain.interfaces
{
    /// <summary>
    /// The fixed assets.
    /// </summary>
    public partial interface IRepositorio
    {
        IItemDeImobilizadoRepository ItensDoImobilizado { get; }
    }
}
