using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace Domain.Administracao
{
    /// <summary>
    /// Turns the permission tree of the screen into the permissions of a new version.
    /// </summary>
    public class PermissaoPorFuncionalidadeBuilder
    {
        /// <summary>
        /// One permission per profile and allowed element (each element once per profile).
        /// </summary>
        public List<PermissaoPorFuncionalidadeBO> Cria(VersaoDePermissaoPorFuncionalidadeBO versao, PermissoesPorPerfilDTO permissoes)
        {
            return (permissoes?.Perfis ?? new List<PermissoesPorPerfilDTO.Perfil>())
                .SelectMany(perfil => (perfil.Elementos ?? new List<PermissoesPorPerfilDTO.Elemento>())
                    .Where(e => e.IsPermitido)
                    .Select(e => e.IdElementoDeInterface)
                    .Distinct()
                    .Select(idElemento => new PermissaoPorFuncionalidadeBO
                    {
                        IdPerfil = perfil.Id,
                        IdElementoDeInterface = idElemento,
                        IdVersao = versao.Id,
                        Repositorio = versao.Repositorio
                    }))
                .ToList();
        }
    }
}
