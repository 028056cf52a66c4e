using System.Collections.Generic;
using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IPermissaoPorFuncionalidadeRepository
    {
        /// <summary>
        /// Reads the profile's permissions once; from then on they are answered from memory.
        /// </summary>
        void CriaPool(int idPerfil);

        /// <summary>
        /// The profile's permission on the feature, or null when it has none.
        /// </summary>
        PermissaoPorFuncionalidadeBO ConsultaPermissao(int idPerfil, int idElementoDeInterface);

        /// <summary>
        /// The profile's permissions on the given features (those it lacks are left out).
        /// </summary>
        List<PermissaoPorFuncionalidadeBO> ListaPermissoes(int idPerfil, List<int> idsElementosDeInterface);

        /// <summary>
        /// The permissions of a new version replace all the current ones (written by the next
        /// SubmitChanges).
        /// </summary>
        void IncluiPermissoes(List<PermissaoPorFuncionalidadeBO> permissoes);

        /// <summary>
        /// Puts back the permissions of the version before the last saved one, which is dropped
        /// (a further reversal goes one more back); answers the permissions put back.
        /// </summary>
        List<PermissaoPorFuncionalidadeBO> RevertePermissoes();
    }
}
