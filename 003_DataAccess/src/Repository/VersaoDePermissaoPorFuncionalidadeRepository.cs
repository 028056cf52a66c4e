/*
 * Queues the insertion of a new permission version holding its date, time and user, with the
 * business object subscribed to the entity's PropertyChanged.
 */
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class VersaoDePermissaoPorFuncionalidadeRepository : RepositoryBase, IVersaoDePermissaoPorFuncionalidadeRepository
    {
        public void IncluiVersao(VersaoDePermissaoPorFuncionalidadeBO versao)
        {
            // Only DataEHora and IdUsuario are copied; the Id comes from the database when the
            // context submits.
            var entity = new VersaoDePermissaoPorFuncionalidadeEntity { DataEHora = versao.DataEHora, IdUsuario = versao.IdUsuario };
            entity.PropertyChanged += versao.EntityChanged;
            Db.GetTable<VersaoDePermissaoPorFuncionalidadeEntity>().InsertOnSubmit(entity);
        }
    }
}
