/*
 * Reads, saves and deletes financing categories through the LINQ to SQL table of
 * CategoriaDeFinanciamentoEntity and maps each row to a CategoriaDeFinanciamentoBO for callers.
 * Reads project into the business object inside the query itself. Saves and deletes work on
 * tracked entities and only queue an insert, an update or a delete on the shared Db context, so
 * nothing reaches the database until that context's changes are submitted.
 */
using DataAccess.Entity;
using DataAccess.Repository;
using Domain.Financeiro;
using Domain.interfaces;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Data.Linq;

namespace DataAccess.Repository
{
    public class CategoriaDeFinanciamentoRepository : RepositoryBase, ICategoriaDeFinanciamentoRepository
    {
        /// <summary>
        /// Kept as a query rather than a list, so filters added by callers, such as the one in
        /// ConsultaCategoria, are translated into SQL instead of running in memory.
        /// </summary>
        private IQueryable<CategoriaDeFinanciamentoBO> QueryCategorias
        {
            get
            {
                return from categoria in Db.GetTable<CategoriaDeFinanciamentoEntity>()
                       select new CategoriaDeFinanciamentoBO()
                       {
                           Id = categoria.Id,
                           Nome = categoria.Nome,
                           TimeStamp = categoria.TimeStamp,
                       };
            }
        }

        public CategoriaDeFinanciamentoBO ConsultaCategoria(int idCategoria)
        {
            // Returns null when no row has that id.
            return QueryCategorias.FirstOrDefault(a => a.Id == idCategoria);
        }

        public void SalvaCategoria(CategoriaDeFinanciamentoBO categoria)
        {
            Action<CategoriaDeFinanciamentoEntity> copia = entity =>
            {
                entity.Nome = categoria.Nome;
                Copia(categoria.TimeStamp, entity.TimeStamp);
            };

            // An Id of 0 marks a category not yet stored, so a new entity is created; any other
            // value must match an existing row.
            if (categoria.Id == 0)
            {
                var entity = new CategoriaDeFinanciamentoEntity();
                copia(entity);
                // The handler is attached after copying, so only later changes to the entity reach
                // the business object.
                entity.PropertyChanged += categoria.EntityChanged;
                Db.GetTable<CategoriaDeFinanciamentoEntity>().InsertOnSubmit(entity);
            }
            else
            {
                var entity = Db.GetTable<CategoriaDeFinanciamentoEntity>().Cast<CategoriaDeFinanciamentoEntity>()
                                            .Where(c => c.Id == categoria.Id)
                                            .FirstOrDefault();
                // An unknown id is an error rather than a silent insert.
                if (entity == null)
                {
                    throw new Exception("Categoria não encontrada!");
                }
                // Changing the tracked entity is enough; LINQ to SQL writes the update when the
                // context is submitted.
                copia(entity);
                entity.PropertyChanged += categoria.EntityChanged;
            }
        }

        public void ExcluiCategoria(int idCategoria)
        {
            var entity = Db.GetTable<CategoriaDeFinanciamentoEntity>().Cast<CategoriaDeFinanciamentoEntity>()
                                            .Where(c => c.Id == idCategoria)
                                            .FirstOrDefault();
            if (entity == null)
            {
                throw new Exception("Categoria não encontrada!");
            }
            // Only queues the delete; the row is removed when the context is submitted.
            Db.GetTable<CategoriaDeFinanciamentoEntity>().DeleteOnSubmit(entity);
        }
    }
}
