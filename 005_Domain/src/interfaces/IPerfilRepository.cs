using System.Collections.Generic;
using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IPerfilRepository
    {
        PerfilBO ConsultaPerfil(int idPerfil);

        List<PerfilBO> ListaPerfis();

        void SalvaPerfil(PerfilBO perfil);
    }
}
