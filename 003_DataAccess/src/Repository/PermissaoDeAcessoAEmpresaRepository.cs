/*
 * Handles a user's access to companies. It lists the user's grants and saves a new set by deleting
 * the dropped grants and inserting the added ones.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class PermissaoDeAcessoAEmpresaRepository : RepositoryBase, IPermissaoDeAcessoAEmpresaRepository
    {
        public List<PermissaoDeAcessoAEmpresaBO> ListaPermissoesDoUsuario(int idUsuario)
        {
            return Db.GetTable<PermissaoDeAcessoAEmpresaEntity>().Cast<PermissaoDeAcessoAEmpresaEntity>().Where(p => p.IdUsuario == idUsuario)
                     .Select(p => new PermissaoDeAcessoAEmpresaBO { Id = p.Id, IdUsuario = p.IdUsuario, IdEmpresa = p.IdEmpresa, TimeStamp = p.TimeStamp })
                     .ToList();
        }

        public void SalvaPermissoesDoUsuario(int idUsuario, List<PermissaoDeAcessoAEmpresaBO> permissoes)
        {
            var tabela = Db.GetTable<PermissaoDeAcessoAEmpresaEntity>();
            // An entry counts as kept by its Id alone, so changing the IdEmpresa of an entry with
            // a non-zero Id has no effect on the stored row.
            var mantidas = permissoes.Where(p => p.Id != 0).Select(p => p.Id).ToList();
            tabela.DeleteAllOnSubmit(tabela.Cast<PermissaoDeAcessoAEmpresaEntity>().Where(p => p.IdUsuario == idUsuario && !mantidas.Contains(p.Id)).ToList());
            foreach (var permissao in permissoes.Where(p => p.Id == 0))
            {
                var entity = new PermissaoDeAcessoAEmpresaEntity { IdUsuario = idUsuario, IdEmpresa = permissao.IdEmpresa };
                entity.PropertyChanged += permissao.EntityChanged;
                // Each insert is only queued, and the BO is subscribed to the new row's property
                // changes.
                tabela.InsertOnSubmit(entity);
            }
        }
    }
}
