using System.Collections.Generic;
using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IPermissaoDeAcessoAContaCorrenteRepository
    {
        List<PermissaoDeAcessoAContaCorrenteBO> ListaPermissoesDoUsuario(int idUsuario);

        /// <summary>
        /// The given permissions become the user's: new ones (Id 0) are added, the user's others
        /// are removed.
        /// </summary>
        void SalvaPermissoesDoUsuario(int idUsuario, List<PermissaoDeAcessoAContaCorrenteBO> permissoes);
    }
}
