namespace Domain.interfaces
{
    public partial interface IRepositorio
    {
        /// <summary>The database of the unit of work (NFeService keeps its files per database).</summary>
        string DatabaseName { get; }

        IMDFeRepository MDFes { get; }

        ICTeRepository CTes { get; }

        IContabilistaRepository Contabilistas { get; }
    }
}
