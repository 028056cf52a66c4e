using Domain.Imobilizado;

namespace Domain.interfaces
{
    public interface IImovelRuralRepository
    {
        /// <summary>
        /// Reads every rural property once, so validating many entries does not query them again.
        /// </summary>
        void CriaPool();

        /// <summary>
        /// Null when no property has the id.
        /// </summary>
        ImovelRuralBO Consulta(int idImovel);

        void Salva(ImovelRuralBO imovel);

        /// <summary>
        /// Refuses a property that accounting entries, IRPF entries or invoice items name.
        /// </summary>
        void Exclui(int idImovel);
    }
}
