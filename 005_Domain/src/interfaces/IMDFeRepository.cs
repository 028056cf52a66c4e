using Domain.Vendas;

namespace Domain.interfaces
{
    public interface IMDFeRepository
    {
        /// <summary>The manifest with its drivers and CT-e; null for an unknown id.</summary>
        MDFeBO ConsultaMDFe(int idMDFe);

        /// <summary>The highest manifest number of the registration, 0 when it has none.</summary>
        int ConsultaNumeroDoUltimoManifesto(int idInscricaoEstadual);

        void SalvaMDFe(MDFeBO mdfe);

        void ExcluiMDFe(int idMDFe);
    }
}
