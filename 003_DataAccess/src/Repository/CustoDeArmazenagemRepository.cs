/*
 * Reads and queues storage costs, one row per storage location, stock item and fortnight (Ano,
 * Mes, NumeroDaQuinzena). Both reads share one projection and return rows in chronological order.
 * SalvaCustos matches each new cost to a stored row by that key and reuses the row, and it refuses
 * a matched fortnight whose IdFaturavel is set. Writes are only queued on Db.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Graos;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class CustoDeArmazenagemRepository : RepositoryBase, ICustoDeArmazenagemRepository
    {
        private IQueryable<CustoDeArmazenagemBO> QueryCustos
        {
            get
            {
                return from custo in Db.GetTable<CustoDeArmazenagemEntity>()
                       select new CustoDeArmazenagemBO
                       {
                           Id = custo.Id,
                           IdLocalDeArmazenagem = custo.IdLocalDeArmazenagem,
                           IdItemDeEstoque = custo.IdItemDeEstoque,
                           Ano = custo.Ano,
                           Mes = custo.Mes,
                           NumeroDaQuinzena = custo.NumeroDaQuinzena,
                           Entradas = custo.Entradas,
                           Saidas = custo.Saidas,
                           Estoque = custo.Estoque,
                           BaseDeCalculo = custo.BaseDeCalculo,
                           QuebraTecnica = custo.QuebraTecnica,
                           RetencaoRecepcao = custo.RetencaoRecepcao,
                           RetencaoArmazenagem = custo.RetencaoArmazenagem,
                           CustoRecepcao = custo.CustoRecepcao,
                           CustoArmazenagem = custo.CustoArmazenagem,
                           IdFaturavel = custo.IdFaturavel,
                           TimeStamp = custo.TimeStamp
                       };
            }
        }

        /// <summary>
        /// The costs with these ids in chronological order; ids not found are left out.
        /// </summary>
        public List<CustoDeArmazenagemBO> ListaCustos(IEnumerable<int> idsCustos)
        {
            List<int> ids = idsCustos.Distinct().ToList();
            // Sorting by location and item first keeps each series together; within a series, Mes
            // 3 fortnight 2 comes before Mes 4 fortnight 1. An empty id list returns no rows.
            return QueryCustos.Where(c => ids.Contains(c.Id))
                              .OrderBy(c => c.IdLocalDeArmazenagem).ThenBy(c => c.IdItemDeEstoque)
                              .ThenBy(c => c.Ano).ThenBy(c => c.Mes).ThenBy(c => c.NumeroDaQuinzena)
                              .ToList();
        }

        /// <summary>
        /// Every stored fortnight of the item at the location, in chronological order.
        /// </summary>
        public List<CustoDeArmazenagemBO> ListaCustos(int idLocalDeArmazenagem, int idItemDeEstoque)
        {
            // The rows are in the same chronological order as the other overload, without the
            // location and item keys.
            return QueryCustos.Where(c => c.IdLocalDeArmazenagem == idLocalDeArmazenagem && c.IdItemDeEstoque == idItemDeEstoque)
                              .OrderBy(c => c.Ano).ThenBy(c => c.Mes).ThenBy(c => c.NumeroDaQuinzena)
                              .ToList();
        }

        /// <summary>
        /// Queues the costs. A new cost (Id 0) replaces the stored cost of the same location, item
        /// and fortnight, so a calculation run again updates its fortnights instead of repeating
        /// them; a fortnight already sent to billing is not recalculated.
        /// </summary>
        public void SalvaCustos(IEnumerable<CustoDeArmazenagemBO> custos)
        {
            var tabela = Db.GetTable<CustoDeArmazenagemEntity>();
            foreach (CustoDeArmazenagemBO custo in custos)
            {
                CustoDeArmazenagemEntity entity;
                if (custo.Id == 0)
                {
                    // The key lookup queries the database, so a cost queued for insert earlier in
                    // this same loop is not found. Two new costs for the same fortnight in one
                    // call are therefore both queued for insert.
                    entity = tabela.Where(c => c.IdLocalDeArmazenagem == custo.IdLocalDeArmazenagem && c.IdItemDeEstoque == custo.IdItemDeEstoque
                                               && c.Ano == custo.Ano && c.Mes == custo.Mes && c.NumeroDaQuinzena == custo.NumeroDaQuinzena)
                                   .FirstOrDefault();
                    // A throw stops the loop, and the costs handled before it remain queued on the
                    // context.
                    if (entity != null && entity.IdFaturavel.HasValue)
                    {
                        throw new Exception(string.Format("{0} do local {1} já enviada para faturamento!", custo.Quinzena.Descricao, custo.IdLocalDeArmazenagem));
                    }
                    if (entity == null)
                    {
                        // adapta copies the business object's Id, 0 here, onto the new entity.
                        entity = new CustoDeArmazenagemEntity();
                        adapta(custo, entity);
                        tabela.InsertOnSubmit(entity);
                    }
                    else
                    {
                        // The stored Id and TimeStamp must be on the business object before adapta
                        // runs. adapta writes bo.Id into entity.Id, so with Id 0 still on the
                        // object it would overwrite the key of the tracked row with 0.
                        custo.Id = entity.Id;
                        custo.TimeStamp = entity.TimeStamp;
                        adapta(custo, entity);
                    }
                }
                else
                {
                    // A cost with a nonzero Id must already exist, or an exception is thrown.
                    entity = tabela.Cast<CustoDeArmazenagemEntity>().Where(c => c.Id == custo.Id).FirstOrDefault();
                    if (entity == null)
                    {
                        throw new Exception(string.Format("Custo de armazenagem {0} não encontrado!", custo.Id));
                    }
                    adapta(custo, entity);
                }
                // The business object listens to the entity's changes on all three paths: insert,
                // matched fortnight and update by id.
                entity.PropertyChanged += custo.EntityChanged;
            }
        }

        /// <summary>
        /// Unlike the other adapta methods, this one also copies Id. IdFaturavel comes from the
        /// business object like every other field.
        /// </summary>
        private void adapta(CustoDeArmazenagemBO bo, CustoDeArmazenagemEntity entity)
        {
            entity.Id = bo.Id;
            entity.IdLocalDeArmazenagem = bo.IdLocalDeArmazenagem;
            entity.IdItemDeEstoque = bo.IdItemDeEstoque;
            entity.Ano = bo.Ano;
            entity.Mes = bo.Mes;
            entity.NumeroDaQuinzena = bo.NumeroDaQuinzena;
            entity.Entradas = bo.Entradas;
            entity.Saidas = bo.Saidas;
            entity.Estoque = bo.Estoque;
            entity.BaseDeCalculo = bo.BaseDeCalculo;
            entity.QuebraTecnica = bo.QuebraTecnica;
            entity.RetencaoRecepcao = bo.RetencaoRecepcao;
            entity.RetencaoArmazenagem = bo.RetencaoArmazenagem;
            entity.CustoRecepcao = bo.CustoRecepcao;
            entity.CustoArmazenagem = bo.CustoArmazenagem;
            entity.IdFaturavel = bo.IdFaturavel;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
