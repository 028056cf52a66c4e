using System.Collections.Generic;
using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IPerfilRepository
    {
        PerfilBO ConsultaPerfil(int idPerfil);

        List<PerfilBO> ListaPerfis();

        void SalvaPerfil(PerfilBO perfil);

        /// <summary>
        /// Refused while a user has the profile; its permissions go with it.
        /// </summary>
        void ExcluiPerfil(int idPerfil);
    }
}
