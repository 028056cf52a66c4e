/*
 * Reads which profiles may use which interface elements. A permission is a row pairing a profile
 * and an element, and no row means no access. Each of the two tree views loads profiles, elements
 * and all permission pairs once, then crosses them in memory, marking each cell by a set lookup
 * instead of a query per cell.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class PermissaoPorFuncionalidadeReader : BasicReader
    {
        /// <summary>
        /// The permission of the profile on the interface element, or null when the profile may
        /// not use it.
        /// </summary>
        public PermissaoPorFuncionalidadeDTO ConsultaPermissao(int idPerfil, int idElementoDeInterface)
        {
            // Any matching row counts; if there are duplicates, the first one returned is used. No
            // row yields null.
            return this.Db.GetTable<PermissaoPorFuncionalidadeEntity>()
                .Where(p => p.IdPerfil == idPerfil && p.IdElementoDeInterface == idElementoDeInterface)
                .Select(p => new PermissaoPorFuncionalidadeDTO { Id = p.Id, IdPerfil = p.IdPerfil, IdElementoDeInterface = p.IdElementoDeInterface })
                .FirstOrDefault();
        }

        /// <summary>
        /// The profile's permissions, by interface element.
        /// </summary>
        public List<PermissaoPorFuncionalidadeDTO> ListaPermissoesDoPerfil(int idPerfil)
        {
            // Ordered by element id; a profile without rows gets an empty list.
            return this.Db.GetTable<PermissaoPorFuncionalidadeEntity>().Cast<PermissaoPorFuncionalidadeEntity>()
                .Where(p => p.IdPerfil == idPerfil)
                .OrderBy(p => p.IdElementoDeInterface)
                .Select(p => new PermissaoPorFuncionalidadeDTO { Id = p.Id, IdPerfil = p.IdPerfil, IdElementoDeInterface = p.IdElementoDeInterface })
                .ToList();
        }

        /// <summary>
        /// Ordered by id; the hierarchy is carried by IdElementoPai, not by this order.
        /// </summary>
        public List<ElementoDeInterfaceDTO> ListaElementosDeInterface()
        {
            return this.Db.GetTable<ElementoDeInterfaceEntity>().Cast<ElementoDeInterfaceEntity>().OrderBy(e => e.Id)
                .Select(e => new ElementoDeInterfaceDTO { Id = e.Id, Descricao = e.Descricao, IdElementoPai = e.IdElementoPai }).ToList();
        }

        /// <summary>
        /// Every profile with every interface element, marked where the profile is allowed.
        /// </summary>
        public PermissoesPorPerfilDTO ConsultaArvorePorPerfil()
        {
            // Both lists are loaded before the projection, so the nested selects run in memory
            // with no query per profile.
            var elementos = ListaElementosDeInterface();
            // Set of (profile, element) pairs. For example, a pair (2, 7) marks element 7 as
            // permitted for profile 2.
            var permitidos = permissoes();
            return new PermissoesPorPerfilDTO
            {
                Perfis = perfis().Select(p => new PermissoesPorPerfilDTO.Perfil
                {
                    Id = p.Id, Nome = p.Nome,
                    Elementos = elementos.Select(e => new PermissoesPorPerfilDTO.Elemento { IdElementoDeInterface = e.Id, Descricao = e.Descricao, IsPermitido = permitidos.Contains((p.Id, e.Id)) }).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// Every interface element with every profile, marked where the profile is allowed.
        /// </summary>
        public PermissoesPorFuncionalidadeDTO ConsultaArvorePorFuncionalidade()
        {
            // Every element lists every profile, so 40 elements and 5 profiles give 200 marked
            // cells.
            var todos = perfis();
            var permitidos = permissoes();
            return new PermissoesPorFuncionalidadeDTO
            {
                Funcionalidades = ListaElementosDeInterface().Select(e => new PermissoesPorFuncionalidadeDTO.Funcionalidade
                {
                    IdElementoDeInterface = e.Id, Descricao = e.Descricao, IdElementoPai = e.IdElementoPai,
                    Perfis = todos.Select(p => new PermissoesPorFuncionalidadeDTO.Perfil { IdPerfil = p.Id, Nome = p.Nome, IsPermitido = permitidos.Contains((p.Id, e.Id)) }).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// Id and name only; the name order here sets the order of profiles in both trees.
        /// </summary>
        private List<PerfilDTO> perfis()
        {
            return this.Db.GetTable<PerfilEntity>().Cast<PerfilEntity>().OrderBy(p => p.Nome).Select(p => new PerfilDTO { Id = p.Id, Nome = p.Nome }).ToList();
        }

        private HashSet<(int, int)> permissoes()
        {
            // The anonymous projection is materialised first and only then turned into tuples in
            // memory, so the query provider never translates tuple construction. Duplicate rows
            // collapse into one set entry.
            return new HashSet<(int, int)>(this.Db.GetTable<PermissaoPorFuncionalidadeEntity>().Cast<PermissaoPorFuncionalidadeEntity>()
                .Select(p => new { p.IdPerfil, p.IdElementoDeInterface }).ToList().Select(p => (p.IdPerfil, p.IdElementoDeInterface)));
        }
    }
}
