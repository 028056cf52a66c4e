/*
 * Handles business unit access per user, in the same way as the other access tables. It lists by
 * user, and on save it deletes rows whose ids are absent from the list and inserts the entries
 * whose Id is 0.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class PermissaoDeAcessoAUnidadeDeNegocioRepository : RepositoryBase, IPermissaoDeAcessoAUnidadeDeNegocioRepository
    {
        public List<PermissaoDeAcessoAUnidadeDeNegocioBO> ListaPermissoesDoUsuario(int idUsuario)
        {
            return Db.GetTable<PermissaoDeAcessoAUnidadeDeNegocioEntity>().Cast<PermissaoDeAcessoAUnidadeDeNegocioEntity>().Where(p => p.IdUsuario == idUsuario)
                     .Select(p => new PermissaoDeAcessoAUnidadeDeNegocioBO { Id = p.Id, IdUsuario = p.IdUsuario, IdUnidadeDeNegocio = p.IdUnidadeDeNegocio, TimeStamp = p.TimeStamp })
                     .ToList();
        }

        public void SalvaPermissoesDoUsuario(int idUsuario, List<PermissaoDeAcessoAUnidadeDeNegocioBO> permissoes)
        {
            var tabela = Db.GetTable<PermissaoDeAcessoAUnidadeDeNegocioEntity>();
            // Example: stored ids 3 and 4, with a list holding id 4 plus one new entry, delete row
            // 3 and insert one row. Row 4 keeps its stored IdUnidadeDeNegocio, whatever the BO
            // holds.
            var mantidas = permissoes.Where(p => p.Id != 0).Select(p => p.Id).ToList();
            tabela.DeleteAllOnSubmit(tabela.Cast<PermissaoDeAcessoAUnidadeDeNegocioEntity>().Where(p => p.IdUsuario == idUsuario && !mantidas.Contains(p.Id)).ToList());
            foreach (var permissao in permissoes.Where(p => p.Id == 0))
            {
                var entity = new PermissaoDeAcessoAUnidadeDeNegocioEntity { IdUsuario = idUsuario, IdUnidadeDeNegocio = permissao.IdUnidadeDeNegocio };
                // The BO is subscribed to the new row's property changes before the row is queued.
                entity.PropertyChanged += permissao.EntityChanged;
                tabela.InsertOnSubmit(entity);
            }
        }
    }
}
