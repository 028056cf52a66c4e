using Domain.Vendas;

namespace Domain.interfaces
{
    public interface ICTeRepository
    {
        /// <summary>The bill with its NF-e keys and instalments; null for an unknown id.</summary>
        CTeBO ConsultaCTe(int idCTe);

        /// <summary>The highest CT-e number of the registration, 0 when it has none.</summary>
        int ConsultaNumeroDoUltimoCTe(int idInscricaoEstadual);

        void SalvaCTe(CTeBO cte);

        void ExcluiCTe(int idCTe);

        /// <summary>Frees the bills a manifest carried.</summary>
        void DesvinculaCTesDeMDFe(int idMDFe);
    }
}
