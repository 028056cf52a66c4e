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
            return this.Db.GetTable<PermissaoPorFuncionalidadeEntity>().Cast<PermissaoPorFuncionalidadeEntity>()
                .Where(p => p.IdPerfil == idPerfil)
                .OrderBy(p => p.IdElementoDeInterface)
                .Select(p => new PermissaoPorFuncionalidadeDTO { Id = p.Id, IdPerfil = p.IdPerfil, IdElementoDeInterface = p.IdElementoDeInterface })
                .ToList();
        }
    }
}
