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
    }
}
