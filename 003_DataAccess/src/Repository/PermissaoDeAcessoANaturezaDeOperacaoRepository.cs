/*
 * Handles a user's permissions to operation natures. They are read as BOs and saved as a
 * comparison against the stored rows: removed entries are deleted, zero-id entries are inserted
 * and the rest are left as they are.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class PermissaoDeAcessoANaturezaDeOperacaoRepository : RepositoryBase, IPermissaoDeAcessoANaturezaDeOperacaoRepository
    {
        public List<PermissaoDeAcessoANaturezaDeOperacaoBO> ListaPermissoesDoUsuario(int idUsuario)
        {
            return Db.GetTable<PermissaoDeAcessoANaturezaDeOperacaoEntity>().Cast<PermissaoDeAcessoANaturezaDeOperacaoEntity>().Where(p => p.IdUsuario == idUsuario)
                     .Select(p => new PermissaoDeAcessoANaturezaDeOperacaoBO { Id = p.Id, IdUsuario = p.IdUsuario, IdNatureza = p.IdNatureza, TimeStamp = p.TimeStamp })
                     .ToList();
        }

        public void SalvaPermissoesDoUsuario(int idUsuario, List<PermissaoDeAcessoANaturezaDeOperacaoBO> permissoes)
        {
            var tabela = Db.GetTable<PermissaoDeAcessoANaturezaDeOperacaoEntity>();
            var mantidas = permissoes.Where(p => p.Id != 0).Select(p => p.Id).ToList();
            // The idUsuario filter limits deletion to this user; with an empty list mantidas is
            // empty and every row of the user is deleted.
            tabela.DeleteAllOnSubmit(tabela.Cast<PermissaoDeAcessoANaturezaDeOperacaoEntity>().Where(p => p.IdUsuario == idUsuario && !mantidas.Contains(p.Id)).ToList());
            foreach (var permissao in permissoes.Where(p => p.Id == 0))
            {
                // The BO's IdNatureza goes into the column of the same name, and the method
                // argument is used for IdUsuario in place of permissao.IdUsuario.
                var entity = new PermissaoDeAcessoANaturezaDeOperacaoEntity { IdUsuario = idUsuario, IdNatureza = permissao.IdNatureza };
                entity.PropertyChanged += permissao.EntityChanged;
                tabela.InsertOnSubmit(entity);
            }
        }
    }
}
