namespace Domain.interfaces
{
    public interface IImovelRuralRepository
    {
        /// <summary>
        /// Reads every rural property once, so validating many entries does not query them again.
        /// </summary>
        void CriaPool();
    }
}
