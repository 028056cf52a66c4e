/*
 * Lists and saves one user's access to cost centers. A save reconciles the stored rows with the
 * given list instead of rewriting them all.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class PermissaoDeAcessoACentroDeCustosRepository : RepositoryBase, IPermissaoDeAcessoACentroDeCustosRepository
    {
        public List<PermissaoDeAcessoACentroDeCustosBO> ListaPermissoesDoUsuario(int idUsuario)
        {
            return Db.GetTable<PermissaoDeAcessoACentroDeCustoEntity>().Cast<PermissaoDeAcessoACentroDeCustoEntity>().Where(p => p.IdUsuario == idUsuario)
                     .Select(p => new PermissaoDeAcessoACentroDeCustosBO { Id = p.Id, IdUsuario = p.IdUsuario, IdCentroDeCustos = p.IdCentroDeCusto, TimeStamp = p.TimeStamp })
                     .ToList();
        }

        public void SalvaPermissoesDoUsuario(int idUsuario, List<PermissaoDeAcessoACentroDeCustosBO> permissoes)
        {
            var tabela = Db.GetTable<PermissaoDeAcessoACentroDeCustoEntity>();
            // These are the ids of entries already stored. For example, stored rows 5, 6 and 7
            // with a list holding ids 5, 7 and 0 delete row 6, keep rows 5 and 7 untouched and
            // insert one new row. An empty list deletes every row of the user.
            var mantidas = permissoes.Where(p => p.Id != 0).Select(p => p.Id).ToList();
            tabela.DeleteAllOnSubmit(tabela.Cast<PermissaoDeAcessoACentroDeCustoEntity>().Where(p => p.IdUsuario == idUsuario && !mantidas.Contains(p.Id)).ToList());
            // Only entries with Id 0 become new rows; a kept entry's IdCentroDeCustos is not
            // written back, even if it changed.
            foreach (var permissao in permissoes.Where(p => p.Id == 0))
            {
                var entity = new PermissaoDeAcessoACentroDeCustoEntity { IdUsuario = idUsuario, IdCentroDeCusto = permissao.IdCentroDeCustos };
                entity.PropertyChanged += permissao.EntityChanged;
                tabela.InsertOnSubmit(entity);
            }
        }
    }
}
