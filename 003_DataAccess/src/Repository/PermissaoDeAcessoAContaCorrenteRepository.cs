/*
 * Handles one user's permissions to checking accounts. They are listed with their ids and
 * timestamps, and saved by comparing the given list with what is stored for that user.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class PermissaoDeAcessoAContaCorrenteRepository : RepositoryBase, IPermissaoDeAcessoAContaCorrenteRepository
    {
        public List<PermissaoDeAcessoAContaCorrenteBO> ListaPermissoesDoUsuario(int idUsuario)
        {
            return Db.GetTable<PermissaoDeAcessoAContaCorrenteEntity>().Cast<PermissaoDeAcessoAContaCorrenteEntity>().Where(p => p.IdUsuario == idUsuario)
                     .Select(p => new PermissaoDeAcessoAContaCorrenteBO { Id = p.Id, IdUsuario = p.IdUsuario, IdContaCorrente = p.IdContaCorrente, TimeStamp = p.TimeStamp })
                     .ToList();
        }

        public void SalvaPermissoesDoUsuario(int idUsuario, List<PermissaoDeAcessoAContaCorrenteBO> permissoes)
        {
            var tabela = Db.GetTable<PermissaoDeAcessoAContaCorrenteEntity>();
            // Non-zero ids are the entries to keep, and this user's stored rows missing from that
            // set are queued for deletion. With stored ids 10 and 11 and a list holding only id
            // 11, row 10 is deleted.
            var mantidas = permissoes.Where(p => p.Id != 0).Select(p => p.Id).ToList();
            tabela.DeleteAllOnSubmit(tabela.Cast<PermissaoDeAcessoAContaCorrenteEntity>().Where(p => p.IdUsuario == idUsuario && !mantidas.Contains(p.Id)).ToList());
            // Zero-id entries are inserted with the idUsuario argument, not the BO's IdUsuario;
            // two zero-id entries for one account make two rows.
            foreach (var permissao in permissoes.Where(p => p.Id == 0))
            {
                var entity = new PermissaoDeAcessoAContaCorrenteEntity { IdUsuario = idUsuario, IdContaCorrente = permissao.IdContaCorrente };
                entity.PropertyChanged += permissao.EntityChanged;
                tabela.InsertOnSubmit(entity);
            }
        }
    }
}
