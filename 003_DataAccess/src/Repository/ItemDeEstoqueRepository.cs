/*
 * Reads stock items by id or by name, and saves them. A private projection maps the item row's
 * columns onto ItemDeEstoqueBO, and both lookups filter that projection. Salva inserts a new row
 * when the object has no Id and otherwise updates the stored one. It copies the fields through
 * adapta and subscribes the object to the entity's changes.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.Estoques;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Stock items.
    /// </summary>
    public class ItemDeEstoqueRepository : RepositoryBase, IItemDeEstoqueRepository
    {
        private IQueryable<ItemDeEstoqueBO> QueryItens
        {
            get
            {
                return Db.GetTable<ItemDeEstoqueEntity>().Select(item => new ItemDeEstoqueBO
                {
                    Aplicacao = item.Aplicacao,
                    CodigoNcm = item.CodigoNcm,
                    CodigoExcecaoIpi = item.CodigoExcecaoIpi,
                    GTIN = item.GTIN,
                    Cest = item.Cest,
                    OrigemMercadoria = item.OrigemMercadoria,
                    CodigoAnp = item.CodigoAnp,
                    NomeAnp = item.NomeAnp,
                    AliquotaIcmsAdRem = item.AliquotaIcmsAdRem,
                    Ativo = item.Ativo,
                    Id = item.Id,
                    IdCultura = item.IdCultura,
                    IdGrupoDeEstoque = item.IdGrupoDeEstoque,
                    IdTipo = item.IdTipo,
                    IdUnidade = item.IdUnidade,
                    IdUnidadeTributavel = item.IdUnidadeTributavel,
                    Nome = item.Nome,
                    Referencia = item.Referencia,
                    ReferenciaAlternativa = item.ReferenciaAlternativa,
                    TimeStamp = item.TimeStamp
                });
            }
        }

        public ItemDeEstoqueBO Consulta(int idItem)
        {
            // An unknown id gives null.
            return QueryItens.FirstOrDefault(i => i.Id == idItem);
        }

        public ItemDeEstoqueBO Consulta(string nome)
        {
            // A null, empty or blank name finds nothing, without querying.
            if (string.IsNullOrWhiteSpace(nome))
            {
                return null;
            }
            string procurado = nome.Trim().ToUpper();
            // The match ignores case and surrounding spaces: " adubo " finds a stored "ADUBO". The
            // query has no order, so when two items share a name, which one is returned is not
            // fixed.
            return QueryItens.FirstOrDefault(i => i.Nome.Trim().ToUpper() == procurado);
        }

        public void Salva(ItemDeEstoqueBO item)
        {
            var tabela = Db.GetTable<ItemDeEstoqueEntity>();
            // A new item is filled and subscribed before it is queued, so the object can follow
            // the row's changes once it is inserted.
            if (item.Id == 0)
            {
                var novoItem = new ItemDeEstoqueEntity();
                adapta(item, novoItem);
                novoItem.PropertyChanged += item.EntityChanged;
                tabela.InsertOnSubmit(novoItem);
                return;
            }
            var itemEntity = tabela.Cast<ItemDeEstoqueEntity>().Where(i => i.Id == item.Id).FirstOrDefault();
            if (itemEntity == null)
            {
                // A nonzero Id without a stored row stops the save.
                throw new Exception("Item de estoque não encontrado!");
            }
            adapta(item, itemEntity);
            itemEntity.PropertyChanged += item.EntityChanged;
        }

        private void adapta(ItemDeEstoqueBO bo, ItemDeEstoqueEntity entity)
        {
            // Every field but Id is copied, the same way for insert and update; a field left out
            // here would never be saved.
            entity.Aplicacao = bo.Aplicacao;
            entity.CodigoNcm = bo.CodigoNcm;
            entity.CodigoExcecaoIpi = bo.CodigoExcecaoIpi;
            entity.GTIN = bo.GTIN;
            entity.Cest = bo.Cest;
            entity.OrigemMercadoria = bo.OrigemMercadoria;
            entity.CodigoAnp = bo.CodigoAnp;
            entity.AliquotaIcmsAdRem = bo.AliquotaIcmsAdRem;
            entity.NomeAnp = bo.NomeAnp;
            entity.Ativo = bo.Ativo;
            entity.IdCultura = bo.IdCultura;
            entity.IdGrupoDeEstoque = bo.IdGrupoDeEstoque;
            entity.IdTipo = bo.IdTipo;
            entity.IdUnidade = bo.IdUnidade;
            entity.IdUnidadeTributavel = bo.IdUnidadeTributavel;
            entity.Nome = bo.Nome;
            entity.Referencia = bo.Referencia;
            entity.ReferenciaAlternativa = bo.ReferenciaAlternativa;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
