/*
 * Reads and writes packing technical sheets together with their component items. Sheets and items
 * come from two tables through two projections. ListaFichas loads the requested sheets and then
 * all of their items in one more query, and ConsultaFicha is ListaFichas for a single id.
 * SalvaFicha writes the sheet and then reconciles its items with the stored ones: new items are
 * inserted, known ones updated, and stored ones missing from the object deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Packing;

namespace DataAccess.Repository
{
    public class FichaTecnicaPackingRepository : RepositoryBase, IFichaTecnicaPackingRepository
    {
        private IQueryable<FichaTecnicaPackingBO> QueryFichas
        {
            get
            {
                return Db.GetTable<FichaTecnicaPackingEntity>().Select(f => new FichaTecnicaPackingBO
                {
                    Id = f.Id,
                    TimeStamp = f.TimeStamp,
                    Descricao = f.Descricao,
                    IdProduto = f.IdProduto,
                    PesoLiquido = f.PesoLiquido
                });
            }
        }

        private IQueryable<FichaTecnicaPackingBO.ItemBO> QueryItens
        {
            get
            {
                // Ordering by Id gives each sheet's item list a fixed order.
                return Db.GetTable<ItemDeFichaTecnicaPackingEntity>().OrderBy(i => i.Id).Select(i => new FichaTecnicaPackingBO.ItemBO
                {
                    Id = i.Id,
                    TimeStamp = i.TimeStamp,
                    IdFichaTecnica = i.IdFichaTecnica,
                    IdItemDeEstoque = i.IdItemDeEstoque,
                    Quantidade = i.Quantidade
                });
            }
        }

        public FichaTecnicaPackingBO ConsultaFicha(int idFicha)
        {
            // An unknown id gives an empty list, so the result is null.
            return ListaFichas(new[] { idFicha }).FirstOrDefault();
        }

        public List<FichaTecnicaPackingBO> ListaFichas(IEnumerable<int> idsFichas)
        {
            // Repeated ids are dropped before they go into the query.
            var ids = idsFichas.Distinct().ToList();
            var fichas = QueryFichas.Where(f => ids.Contains(f.Id)).ToList();
            // The items of all the sheets come in one query.
            var itens = QueryItens.Where(i => ids.Contains(i.IdFichaTecnica)).ToLookup(i => i.IdFichaTecnica);
            foreach (var ficha in fichas)
            {
                // A lookup returns an empty sequence for a key it lacks, so a sheet with no items
                // gets an empty list.
                ficha.Itens.AddRange(itens[ficha.Id]);
            }
            return fichas;
        }

        public void SalvaFicha(FichaTecnicaPackingBO ficha)
        {
            var tabela = Db.GetTable<FichaTecnicaPackingEntity>();
            FichaTecnicaPackingEntity entity;
            if (ficha.Id == 0)
            {
                entity = new FichaTecnicaPackingEntity();
                adapta(ficha, entity);
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<FichaTecnicaPackingEntity>().Where(f => f.Id == ficha.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception("Ficha técnica não encontrada!");
                }
                adapta(ficha, entity);
            }
            // For a new sheet, this subscription lets the object receive the generated Id;
            // salvaItens then hooks the new items to the same entity.
            entity.PropertyChanged += ficha.EntityChanged;
            salvaItens(ficha, entity);
        }

        public void ExcluiFicha(int idFicha)
        {
            var tabela = Db.GetTable<FichaTecnicaPackingEntity>();
            var entity = tabela.Cast<FichaTecnicaPackingEntity>().Where(f => f.Id == idFicha).FirstOrDefault();
            if (entity == null)
            {
                throw new Exception("Ficha técnica não encontrada!");
            }
            var itens = Db.GetTable<ItemDeFichaTecnicaPackingEntity>();
            // All of the sheet's item rows are queued for removal along with the sheet itself,
            // items first.
            itens.DeleteAllOnSubmit(itens.Where(i => i.IdFichaTecnica == idFicha).ToList());
            tabela.DeleteOnSubmit(entity);
        }

        /// <summary>
        /// The items of a new sheet take its generated Id when the sheet is inserted, since they
        /// follow the sheet entity's changes.
        /// </summary>
        private void salvaItens(FichaTecnicaPackingBO ficha, FichaTecnicaPackingEntity fichaEntity)
        {
            var tabela = Db.GetTable<ItemDeFichaTecnicaPackingEntity>();
            // A new sheet has no stored items, so nothing is read here and nothing can be deleted
            // at the end.
            var existentes = ficha.Id == 0 ? new Dictionary<int, ItemDeFichaTecnicaPackingEntity>() : tabela.Where(i => i.IdFichaTecnica == ficha.Id).ToDictionary(i => i.Id);
            var idsMantidos = new HashSet<int>();
            foreach (var item in ficha.Itens)
            {
                ItemDeFichaTecnicaPackingEntity entity;
                if (item.Id == 0)
                {
                    entity = new ItemDeFichaTecnicaPackingEntity();
                    tabela.InsertOnSubmit(entity);
                }
                else if (!existentes.TryGetValue(item.Id, out entity))
                {
                    // An Id that is not among this sheet's stored items, such as one belonging to
                    // another sheet, stops the save.
                    throw new Exception(string.Format("Item {0} da ficha técnica não encontrado!", item.Id));
                }
                idsMantidos.Add(item.Id);
                // For a new sheet this writes 0; the handler added below replaces it once the
                // sheet gets its Id.
                entity.IdFichaTecnica = ficha.Id;
                entity.IdItemDeEstoque = item.IdItemDeEstoque;
                entity.Quantidade = item.Quantidade;
                Copia(item.TimeStamp, entity.TimeStamp);
                if (ficha.Id == 0)
                {
                    var itemEntity = entity;
                    fichaEntity.PropertyChanged += (sender, e) => { if (e.PropertyName == "Id") itemEntity.IdFichaTecnica = fichaEntity.Id; };
                }
                entity.PropertyChanged += item.EntityChanged;
            }
            // Stored items whose Id is not among the object's items are removed. With stored items
            // 5, 6 and 7 and an object holding 5, 7 and a new one, 6 is deleted and one row is
            // inserted.
            tabela.DeleteAllOnSubmit(existentes.Values.Where(e => !idsMantidos.Contains(e.Id)).ToList());
        }

        private void adapta(FichaTecnicaPackingBO bo, FichaTecnicaPackingEntity entity)
        {
            // Every field but Id is copied, so the same method serves both insert and update.
            entity.Descricao = bo.Descricao;
            entity.IdProduto = bo.IdProduto;
            entity.PesoLiquido = bo.PesoLiquido;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
