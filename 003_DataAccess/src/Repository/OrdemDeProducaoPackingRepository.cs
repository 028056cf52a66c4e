/*
 * Stores packing-house production orders and the set of outbound invoices linked to each order. A
 * shared projection turns order rows into business objects. ConsultaOrdem also fills the linked
 * invoice ids, which live in a separate link table and are saved on their own by
 * SalvaRelacaoNotasFiscaisDeSaida. Saves and deletes only queue changes on the Db context.
 * Deletion is refused for orders that already have pallets or raw-material entries, and the
 * orders' invoice links are deleted along with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Packing;

namespace DataAccess.Repository
{
    public class OrdemDeProducaoPackingRepository : RepositoryBase, IOrdemDeProducaoPackingRepository
    {
        private IQueryable<OrdemDeProducaoPackingBO> QueryOrdens
        {
            get
            {
                // Kept as an IQueryable so that callers' filters run in the database.
                return Db.GetTable<OrdemDeProducaoPackingEntity>().Select(ordem => new OrdemDeProducaoPackingBO
                {
                    Id = ordem.Id,
                    TimeStamp = ordem.TimeStamp,
                    IdPackingHouse = ordem.IdPackingHouse,
                    IdLavouraDeOrigem1 = ordem.IdLavouraDeOrigem1,
                    IdLavouraDeOrigem2 = ordem.IdLavouraDeOrigem2,
                    IdCliente = ordem.IdCliente,
                    IdProduto = ordem.IdProduto,
                    IdFichaTecnica1 = ordem.IdFichaTecnica1,
                    IdFichaTecnica2 = ordem.IdFichaTecnica2,
                    IdFichaTecnica3 = ordem.IdFichaTecnica3,
                    IdImportador = ordem.IdImportador,
                    NomeImportador = ordem.NomeImportador,
                    IdLocalDeArmazenagemEmbalagens = ordem.IdLocalDeArmazenagemEmbalagens,
                    DataDeLancamento = ordem.DataDeLancamento
                });
            }
        }

        public OrdemDeProducaoPackingBO ConsultaOrdem(int idOrdem)
        {
            // The projection does not set IdsNotasFiscaisDeSaida. ConsultaOrdem fills it, but
            // ListaOrdens and OrdensDeFicha do not.
            var ordem = QueryOrdens.Where(o => o.Id == idOrdem).FirstOrDefault();
            if (ordem != null)
            {
                ordem.IdsNotasFiscaisDeSaida = Db.GetTable<NotaFiscalDeSaidaDeOrdemDeProducaoPackingEntity>()
                    .Where(n => n.IdOrdemDeProducao == idOrdem)
                    .Select(n => n.IdNotaFiscalDeSaida)
                    .ToList();
            }
            // Returns null when no order has this id.
            return ordem;
        }

        public List<OrdemDeProducaoPackingBO> ListaOrdens(List<int> idsOrdens)
        {
            return QueryOrdens.Where(o => idsOrdens.Contains(o.Id)).ToList();
        }

        public List<OrdemDeProducaoPackingBO> OrdensDeFicha(int idFicha)
        {
            // An order matches a technical sheet when any of its three sheet columns holds the id.
            return QueryOrdens.Where(o => o.IdFichaTecnica1 == idFicha || o.IdFichaTecnica2 == idFicha || o.IdFichaTecnica3 == idFicha).ToList();
        }

        public void SalvaOrdem(OrdemDeProducaoPackingBO ordem)
        {
            var tabela = Db.GetTable<OrdemDeProducaoPackingEntity>();
            OrdemDeProducaoPackingEntity entity;
            // Id 0 queues a new row. Any other id must already have a stored row.
            if (ordem.Id == 0)
            {
                entity = new OrdemDeProducaoPackingEntity();
                adapta(ordem, entity);
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<OrdemDeProducaoPackingEntity>().Where(o => o.Id == ordem.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception("Ordem de produção não encontrada!");
                }
                adapta(ordem, entity);
            }
            // Subscribes for new and updated orders alike.
            entity.PropertyChanged += ordem.EntityChanged;
        }

        /// <summary>
        /// Makes the stored links match ordem.IdsNotasFiscaisDeSaida. Links whose ids are no longer
        /// listed are deleted, listed ids without a link are inserted, and matching links are left
        /// untouched. A null list counts as empty and removes every link. Example: stored 10 and
        /// 11, list 11, 12, 12 → 10 is deleted and 12 is inserted once. ordem.Id is used as it
        /// stands, so the order must already have its key.
        /// </summary>
        public void SalvaRelacaoNotasFiscaisDeSaida(OrdemDeProducaoPackingBO ordem)
        {
            var tabela = Db.GetTable<NotaFiscalDeSaidaDeOrdemDeProducaoPackingEntity>();
            var ids = (ordem.IdsNotasFiscaisDeSaida ?? new List<int>()).Distinct().ToList();
            // The existing links are loaded once, so the delete filter and the insert test both
            // work against the same snapshot.
            var existentes = tabela.Where(n => n.IdOrdemDeProducao == ordem.Id).ToList();
            tabela.DeleteAllOnSubmit(existentes.Where(n => !ids.Contains(n.IdNotaFiscalDeSaida)));
            foreach (var idNota in ids.Where(id => !existentes.Any(n => n.IdNotaFiscalDeSaida == id)))
            {
                tabela.InsertOnSubmit(new NotaFiscalDeSaidaDeOrdemDeProducaoPackingEntity
                {
                    IdOrdemDeProducao = ordem.Id,
                    IdNotaFiscalDeSaida = idNota
                });
            }
        }

        public void ExcluiOrdens(List<int> idsOrdens)
        {
            // Both checks run before anything is queued, so a refused call leaves nothing pending
            // from this method.
            if (Db.GetTable<PalletDaProducaoPackingEntity>().Any(p => idsOrdens.Contains(p.IdOrdemDeProducao)))
            {
                throw new Exception("Não é possível excluir ordens de produção que já possuem pallets produzidos!");
            }
            if (Db.GetTable<EntradaDeMateriaPrimaPackingEntity>().Any(e => idsOrdens.Contains(e.IdOrdemDeProducao)))
            {
                throw new Exception("Não é possível excluir ordens de produção que já possuem entradas de matéria prima!");
            }
            var notas = Db.GetTable<NotaFiscalDeSaidaDeOrdemDeProducaoPackingEntity>();
            // An empty id list queues nothing for either table.
            notas.DeleteAllOnSubmit(notas.Where(n => idsOrdens.Contains(n.IdOrdemDeProducao)).ToList());
            var tabela = Db.GetTable<OrdemDeProducaoPackingEntity>();
            tabela.DeleteAllOnSubmit(tabela.Where(o => idsOrdens.Contains(o.Id)).ToList());
        }

        private void adapta(OrdemDeProducaoPackingBO bo, OrdemDeProducaoPackingEntity entity)
        {
            entity.IdPackingHouse = bo.IdPackingHouse;
            entity.IdLavouraDeOrigem1 = bo.IdLavouraDeOrigem1;
            entity.IdLavouraDeOrigem2 = bo.IdLavouraDeOrigem2;
            entity.IdCliente = bo.IdCliente;
            entity.IdProduto = bo.IdProduto;
            entity.IdFichaTecnica1 = bo.IdFichaTecnica1;
            entity.IdFichaTecnica2 = bo.IdFichaTecnica2;
            entity.IdFichaTecnica3 = bo.IdFichaTecnica3;
            entity.IdImportador = bo.IdImportador;
            entity.NomeImportador = bo.NomeImportador;
            entity.IdLocalDeArmazenagemEmbalagens = bo.IdLocalDeArmazenagemEmbalagens;
            entity.DataDeLancamento = bo.DataDeLancamento;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
