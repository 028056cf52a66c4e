/*
 * Maps the stored MetaDeProducaoPackingEntity rows to and from MetaDeProducaoPackingBO objects,
 * each with a date range and a ProducaoKg value. Every read goes through
 * QueryMetaDeProducaoPacking, which turns rows into new BOs. Writes find or create the entity,
 * copy fields with adapta, attach the BO's EntityChanged handler, and queue inserts or deletes on
 * the table. None of these methods submits the queued changes.
 */
using DataAccess.Entity;
using Domain;
using Domain.interfaces;
using Domain.Packing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Repository
{
	public class MetaDeProducaoPackingRepository : RepositoryBase, IMetaDeProducaoPackingRepository
	{
		/// <summary>
		/// The query is returned unexecuted, so the Where, Any and FirstOrDefault calls below are
		/// added to it and run as a single query.
		/// </summary>
		public IQueryable<MetaDeProducaoPackingBO> QueryMetaDeProducaoPacking
		{
			get
			{
				return from meta in Db.GetTable<MetaDeProducaoPackingEntity>()
					   select new MetaDeProducaoPackingBO
					   {
						   Id = meta.Id,
						   DataFinal = meta.DataFinal,
						   DataInicial = meta.DataInicial,
						   ProducaoKg = meta.ProducaoKg,
						   TimeStamp = meta.TimeStamp
					   };
			}
		}

		public List<MetaDeProducaoPackingBO> ListaMetas() => QueryMetaDeProducaoPacking.ToList();

		public List<MetaDeProducaoPackingBO> ListaMetas(IEnumerable<int> idsMetas)
			=> QueryMetaDeProducaoPacking.Where(m => idsMetas.Contains(m.Id)).ToList();

		public MetaDeProducaoPackingBO ConsultaMeta(int idMeta) =>
			QueryMetaDeProducaoPacking.FirstOrDefault(m => m.Id == idMeta);

		/// <summary>
		/// Both ends of a range are inclusive. A stored range from day 1 to day 10 overlaps a
		/// requested range from day 10 to day 20, because 1 &lt;= 20 and 10 &gt;= 10. Leaving out
		/// idMeta stops a record from conflicting with itself when it is edited.
		/// </summary>
		public bool ExisteSobreposicao(int idMeta, DateTime dataInicial, DateTime dataFinal) => QueryMetaDeProducaoPacking.Any(m =>
			   m.Id != idMeta &&
			   m.DataInicial <= dataFinal &&
			   m.DataFinal >= dataInicial);

		/// <summary>
		/// This uses the same test as ExisteSobreposicao, but returns the conflicting records
		/// ordered by start date.
		/// </summary>
		public List<MetaDeProducaoPackingBO> ListaSobrepostas(int idMeta, DateTime dataInicial, DateTime dataFinal)
		{
			return QueryMetaDeProducaoPacking.Where(m =>
				m.Id != idMeta &&
				m.DataInicial <= dataFinal &&
				m.DataFinal >= dataInicial).OrderBy(m=>m.DataInicial).ToList();
		}

		public void SalvaMeta(MetaDeProducaoPackingBO meta)
		{
			var lista = Db.GetTable<MetaDeProducaoPackingEntity>();
			// An Id of 0 marks a record that is not yet stored. Any other Id must match an
			// existing row, or the method throws.
			if (meta.Id == 0)
			{
				var metaEntity = new MetaDeProducaoPackingEntity();
				adapta(meta, metaEntity);
				// Attaching the handler here lets later property changes on the entity reach the
				// BO.
				metaEntity.PropertyChanged += meta.EntityChanged;
				lista.InsertOnSubmit(metaEntity);
			}
			else
			{
				MetaDeProducaoPackingEntity metaEntity =
					(from o in lista.Cast<MetaDeProducaoPackingEntity>()
					 where ((MetaDeProducaoPackingEntity)o).Id == meta.Id
					 select o).FirstOrDefault();

				if (metaEntity == null)
				{
					throw new Exception("Meta de produção não encontrada!");
				}

				adapta(meta, metaEntity);
				metaEntity.PropertyChanged += meta.EntityChanged;
			}
		}

		public void SalvaMetas(IEnumerable<MetaDeProducaoPackingBO> metas)
		{
			var lista = Db.GetTable<MetaDeProducaoPackingEntity>();
			// A missing Id throws partway through the loop, after earlier items in metas have
			// already been queued or modified.
			foreach (var meta in metas)
			{
				if (meta.Id == 0)
				{
					var metaEntity = new MetaDeProducaoPackingEntity();
					adapta(meta, metaEntity);
					metaEntity.PropertyChanged += meta.EntityChanged;
					lista.InsertOnSubmit(metaEntity);
				}
				else
				{
					MetaDeProducaoPackingEntity metaEntity =
						(from o in lista.Cast<MetaDeProducaoPackingEntity>()
						 where ((MetaDeProducaoPackingEntity)o).Id == meta.Id
						 select o).FirstOrDefault();

					if (metaEntity == null)
					{
						throw new Exception("Meta de produção não encontrada!");
					}

					adapta(meta, metaEntity);
					metaEntity.PropertyChanged += meta.EntityChanged;
				}
			}
		}

		public void ExcluiMeta(int idMeta)
		{
			var tableWithLinqSupport = Db.GetTable<MetaDeProducaoPackingEntity>();

			var metas = (from m in tableWithLinqSupport.Cast<MetaDeProducaoPackingEntity>()
							 where m.Id == idMeta
							 select m).ToList();
			if (!metas.Any())
			{
				throw new Exception("Meta de produção não encontrada!");
			}

			tableWithLinqSupport.DeleteAllOnSubmit(metas);
		}

		public void ExcluiMetas(IEnumerable<int> idsMetas)
		{
			var tableWithLinqSupport = Db.GetTable<MetaDeProducaoPackingEntity>();

			var metas = (from m in tableWithLinqSupport.Cast<MetaDeProducaoPackingEntity>()
						 where idsMetas.Contains(m.Id)
						 select m).ToList();

			// This throws only when none of the ids match. Ids with no row are otherwise ignored,
			// and the matching rows are still deleted.
			if (!metas.Any())
			{
				throw new Exception("Metas de produção não encontradas!");
			}

			tableWithLinqSupport.DeleteAllOnSubmit(metas);
		}

		private void adapta(MetaDeProducaoPackingBO bo, MetaDeProducaoPackingEntity entity)
		{
			// Id is copied only when it is nonzero, so a new entity's Id is left untouched.
			if (bo.Id != 0)
			{
				entity.Id = bo.Id;
			}

			entity.DataInicial = bo.DataInicial;
			entity.DataFinal = bo.DataFinal;
			entity.ProducaoKg = bo.ProducaoKg;
			Copia(bo.TimeStamp, entity.TimeStamp);
		}
	}

}
