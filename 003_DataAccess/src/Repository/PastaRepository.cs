/*
 * Saves and deletes folders together with their per-user permission rows, all queued on the
 * context until changes are submitted. A save replaces the folder's permissions as a whole, and a
 * delete is refused while the folder still holds files.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class PastaRepository : RepositoryBase, IPastaRepository
    {
        public void Salva(PastaBO pasta)
        {
            PastaEntity entity;
            // Id 0 means a new folder; any other Id must match a stored row or the save throws.
            if (pasta.Id == 0)
            {
                entity = new PastaEntity();
                Db.GetTable<PastaEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<PastaEntity>().Cast<PastaEntity>().Where(p => p.Id == pasta.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception("Pasta não encontrada!");
                // Only an existing folder gets the BO's TimeStamp copied onto its entity.
                Copia(pasta.TimeStamp, entity.TimeStamp);
            }
            entity.Nome = pasta.Nome;
            entity.PropertyChanged += pasta.EntityChanged;

            var permissoes = Db.GetTable<PermissaoDePastaEntity>();
            // The pasta.Id != 0 test makes a new folder match no rows, so only an existing
            // folder's permissions are removed before the BO's list is inserted.
            permissoes.DeleteAllOnSubmit(permissoes.Where(p => p.IdPasta == pasta.Id && pasta.Id != 0).ToList());
            foreach (PastaBO.PermissaoBO permissao in pasta.Permissoes)
            {
                var permissaoEntity = new PermissaoDePastaEntity { IdPasta = entity.Id, IdUsuario = permissao.IdUsuario, Autorizado = permissao.Autorizado };
                // For a new folder, entity.Id is still 0 at this point. This handler copies the Id
                // into the permission when the folder raises PropertyChanged for Id.
                entity.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(PastaEntity.Id))
                        permissaoEntity.IdPasta = entity.Id;
                };
                permissaoEntity.PropertyChanged += permissao.EntityChanged;
                permissoes.InsertOnSubmit(permissaoEntity);
            }
        }

        public void Exclui(int idPasta)
        {
            var entity = Db.GetTable<PastaEntity>().Cast<PastaEntity>().Where(p => p.Id == idPasta).FirstOrDefault();
            if (entity == null)
                throw new Exception("Pasta não encontrada!");
            // Files block the delete; permissions do not, and are queued for deletion with the
            // folder below.
            if (Db.GetTable<ArquivoEntity>().Cast<ArquivoEntity>().Any(a => a.IdPasta == idPasta))
                throw new Exception("Não é possível excluir a pasta porque há arquivos nela!");
            var permissoes = Db.GetTable<PermissaoDePastaEntity>();
            permissoes.DeleteAllOnSubmit(permissoes.Where(p => p.IdPasta == idPasta).ToList());
            Db.GetTable<PastaEntity>().DeleteOnSubmit(entity);
        }
    }
}
