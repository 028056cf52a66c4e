/*
 * Queues each purchase requisition version as a new row, and subscribes the business object to the
 * entity's PropertyChanged.
 */
using DataAccess.Entity;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class VersaoDeRequisicaoDeCompraRepository : RepositoryBase, IVersaoDeRequisicaoDeCompraRepository
    {
        /// <summary>
        /// Queues a new version; versions are never changed.
        /// </summary>
        public void SalvaVersao(VersaoDeRequisicaoDeCompraBO versao)
        {
            // Dados is stored exactly as given, alongside the requisition and version number that
            // identify it.
            var entity = new VersaoDeRequisicaoDeCompraEntity
            {
                IdRequisicao = versao.IdRequisicao,
                NumeroDaVersao = versao.NumeroDaVersao,
                DataEHora = versao.DataEHora,
                Dados = versao.Dados
            };
            entity.PropertyChanged += versao.EntityChanged;
            Db.GetTable<VersaoDeRequisicaoDeCompraEntity>().InsertOnSubmit(entity);
        }
    }
}
