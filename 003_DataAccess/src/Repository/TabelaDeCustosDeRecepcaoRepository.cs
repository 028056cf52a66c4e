/*
 * Reads and queues writes for reception cost tables, each a header row plus moisture bands.
 * Consulta loads the header and its bands in two queries. SalvaTabela and ExcluiTabela only queue
 * inserts, updates and deletes on the shared Db context, so nothing reaches the database until
 * that context submits. When saving, the business objects are subscribed to their entities'
 * PropertyChanged events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Graos;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class TabelaDeCustosDeRecepcaoRepository : RepositoryBase, ITabelaDeCustosDeRecepcaoRepository
    {
        /// <summary>
        /// A deferred projection of headers only; Consulta fills Faixas.
        /// </summary>
        private IQueryable<TabelaDeCustosDeRecepcaoBO> QueryTabelas
        {
            get
            {
                return from tabela in Db.GetTable<TabelaDeCustosDeRecepcaoEntity>()
                       select new TabelaDeCustosDeRecepcaoBO
                       {
                           Id = tabela.Id,
                           Nome = tabela.Nome,
                           IdItemDeEstoque = tabela.IdItemDeEstoque,
                           Ativa = tabela.Ativa,
                           TimeStamp = tabela.TimeStamp
                       };
            }
        }

        /// <summary>
        /// Covers the bands of every table; callers filter by IdTabela.
        /// </summary>
        private IQueryable<TabelaDeCustosDeRecepcaoBO.FaixaBO> QueryFaixas
        {
            get
            {
                return from faixa in Db.GetTable<FaixaDeCustoDeRecepcaoEntity>()
                       select new TabelaDeCustosDeRecepcaoBO.FaixaBO
                       {
                           Id = faixa.Id,
                           IdTabela = faixa.IdTabela,
                           Umidade = faixa.Umidade,
                           CustoPorTonelada = faixa.CustoPorTonelada,
                           PercDeRetencao = faixa.PercDeRetencao,
                           TimeStamp = faixa.TimeStamp
                       };
            }
        }

        /// <summary>
        /// Returns null for an unknown id; otherwise the table with its bands by ascending moisture.
        /// </summary>
        public TabelaDeCustosDeRecepcaoBO Consulta(int idTabela)
        {
            TabelaDeCustosDeRecepcaoBO tabela = QueryTabelas.FirstOrDefault(t => t.Id == idTabela);
            if (tabela == null)
            {
                return null;
            }
            tabela.Faixas.AddRange(QueryFaixas.Where(f => f.IdTabela == idTabela).OrderBy(f => f.Umidade).ToList());
            return tabela;
        }

        /// <summary>
        /// Validates the table and queues the header and its bands: stored bands matched by Id are
        /// updated, the others are inserted and stored bands left over are deleted. A new table's
        /// bands take its Id when the database generates it, before they are inserted.
        /// </summary>
        public void SalvaTabela(TabelaDeCustosDeRecepcaoBO tabela)
        {
            // Validation runs before any entity is created or changed.
            tabela.Valida();

            TabelaDeCustosDeRecepcaoEntity entity;
            if (tabela.Id == 0)
            {
                entity = new TabelaDeCustosDeRecepcaoEntity();
                adapta(tabela, entity);
                Db.GetTable<TabelaDeCustosDeRecepcaoEntity>().InsertOnSubmit(entity);
            }
            else
            {
                // An unknown id is refused rather than inserted.
                entity = Db.GetTable<TabelaDeCustosDeRecepcaoEntity>().Cast<TabelaDeCustosDeRecepcaoEntity>().Where(t => t.Id == tabela.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception(string.Format("Tabela de custos de recepção {0} não encontrada!", tabela.Id));
                }
                adapta(tabela, entity);
            }
            entity.PropertyChanged += tabela.EntityChanged;

            var faixas = Db.GetTable<FaixaDeCustoDeRecepcaoEntity>();
            // These are the stored bands, keyed by Id; a new table has none. Whatever is still in
            // this dictionary after the loop is deleted.
            Dictionary<int, FaixaDeCustoDeRecepcaoEntity> paraExcluir = tabela.Id == 0
                ? new Dictionary<int, FaixaDeCustoDeRecepcaoEntity>()
                : faixas.Where(f => f.IdTabela == tabela.Id).ToDictionary(f => f.Id);

            foreach (TabelaDeCustosDeRecepcaoBO.FaixaBO faixa in tabela.Faixas)
            {
                FaixaDeCustoDeRecepcaoEntity faixaEntity;
                // Example: stored bands 1, 2 and 3, with bands 2 and 0 in the object. Band 2 is
                // updated, a new row is inserted, and 1 and 3 are deleted. An Id not stored for
                // this table is treated as a new band.
                if (faixa.Id != 0 && paraExcluir.TryGetValue(faixa.Id, out faixaEntity))
                {
                    paraExcluir.Remove(faixa.Id);
                    adapta(faixa, faixaEntity);
                }
                else
                {
                    // The object is reset to match the row it now stands for, which is a new one.
                    faixa.Id = 0;
                    faixaEntity = new FaixaDeCustoDeRecepcaoEntity();
                    adapta(faixa, faixaEntity);
                    faixas.InsertOnSubmit(faixaEntity);
                }
                // For a new table, entity.Id is still 0 at this point; the handler below replaces
                // it.
                faixaEntity.IdTabela = entity.Id;
                FaixaDeCustoDeRecepcaoEntity faixaDaTabela = faixaEntity;
                // Follows the key the database gives a new table, so the band's insert carries it.
                entity.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(TabelaDeCustosDeRecepcaoEntity.Id))
                        faixaDaTabela.IdTabela = ((TabelaDeCustosDeRecepcaoEntity)sender).Id;
                };
                faixaEntity.PropertyChanged += faixa.EntityChanged;
            }

            if (paraExcluir.Any())
            {
                faixas.DeleteAllOnSubmit(paraExcluir.Values);
            }
        }

        /// <summary>
        /// Queues the deletion of the table and its bands. A table still named by a product of a
        /// storage contract is refused, since the contract's reception costs are calculated
        /// with it.
        /// </summary>
        public void ExcluiTabela(int idTabela)
        {
            TabelaDeCustosDeRecepcaoEntity entity = Db.GetTable<TabelaDeCustosDeRecepcaoEntity>().Cast<TabelaDeCustosDeRecepcaoEntity>().Where(t => t.Id == idTabela).FirstOrDefault();
            if (entity == null)
            {
                throw new Exception(string.Format("Tabela de custos de recepção {0} não encontrada!", idTabela));
            }

            // Distinct, because one contract can have several products naming the same table. The
            // ids are listed in ascending order in the message.
            List<int> idsContratos = Db.GetTable<ProdutoDeContratoDeArmazenagemEntity>()
                .Where(p => p.IdTabelaDeCustosDeRecepcao == idTabela)
                .Select(p => p.IdContrato)
                .Distinct()
                .ToList();
            if (idsContratos.Any())
            {
                throw new Exception(string.Format("A tabela de custos de recepção {0} é usada nos contratos de armazenagem {1}!", entity.Nome, string.Join(", ", idsContratos.OrderBy(id => id))));
            }

            var faixas = Db.GetTable<FaixaDeCustoDeRecepcaoEntity>();
            // The bands are queued for deletion together with the header.
            faixas.DeleteAllOnSubmit(faixas.Where(f => f.IdTabela == idTabela).ToList());
            Db.GetTable<TabelaDeCustosDeRecepcaoEntity>().DeleteOnSubmit(entity);
        }

        private void adapta(TabelaDeCustosDeRecepcaoBO bo, TabelaDeCustosDeRecepcaoEntity entity)
        {
            // The Id is copied as well: 0 for a new table, or the loaded row's own id.
            entity.Id = bo.Id;
            entity.Nome = bo.Nome;
            entity.IdItemDeEstoque = bo.IdItemDeEstoque;
            entity.Ativa = bo.Ativa;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }

        /// <summary>
        /// Id and IdTabela are left alone, and SalvaTabela sets IdTabela itself.
        /// </summary>
        private void adapta(TabelaDeCustosDeRecepcaoBO.FaixaBO bo, FaixaDeCustoDeRecepcaoEntity entity)
        {
            entity.Umidade = bo.Umidade;
            entity.CustoPorTonelada = bo.CustoPorTonelada;
            entity.PercDeRetencao = bo.PercDeRetencao;
        }
    }
}
