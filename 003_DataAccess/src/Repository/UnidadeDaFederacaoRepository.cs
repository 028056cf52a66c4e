/*
 * Reads, saves and deletes federative units, serving lookups by Id from a per-database cache. The
 * cache is built on first use from QueryUnidades and stored in the CacheContext for the current
 * database. Later lookups by Id read that stored list. Lookups by sigla, or the explicit no-cache
 * method, query the table directly. Saves and deletes use the LINQ table, so they take effect only
 * when the data context submits.
 */
using System;
using System.Linq;

namespace DataAccess.Repository
{
    public class UnidadeDaFederacaoRepository : RepositoryBase, Domain.interfaces.IUnidadeDaFederacaoRepository
    {
        private IQueryable<Domain.Financeiro.UnidadeDaFederacaoBO> QueryUnidades
        {
            get
            {
                return from unidade in Db.GetTable<DataAccess.Entity.UnidadeDaFederacaoEntity>()
                       select new Domain.Financeiro.UnidadeDaFederacaoBO {                          
                                  CsrtNFeHomologacao = unidade.CsrtNFeHomologacao,
                                  CsrtNFeProducao = unidade.CsrtNFeProducao,
                                  Id = unidade.Id,
                                  IdCsrtNFeHomologacao = unidade.IdCsrtNFeHomologacao,
                                  IdCsrtNFeProducao = unidade.IdCsrtNFeProducao,
                                  Nome = unidade.Nome,
                                  Sigla = unidade.Sigla,
                                  TimeStamp = unidade.TimeStamp
                       };
            }
        }

        /// <summary>
        /// The context is looked up by the connection's database name. If it holds no unit cache
        /// yet, one is built from every row and assigned through ??, so later calls reuse it.
        /// </summary>
        private Cache.UnidadeDaFederacaoCache cache
        {
            get
            {
                Cache.CacheContext context = Cache.CacheProvider.RecuperaCache(Db.Connection.Database);

                return context.UnidadesDaFederacao ?? (context.UnidadesDaFederacao = new Cache.UnidadeDaFederacaoCache(QueryUnidades.ToList()));
            }
        }

        /// <summary>
        /// Answers from the cached snapshot and returns null for an unknown Id.
        /// ConsultaUnidadeSemUsarCache reads the table instead.
        /// </summary>
        public Domain.Financeiro.UnidadeDaFederacaoBO ConsultaUnidade(int idUnidade)
        {
            if (!cache.UnidadesPorId.ContainsKey(idUnidade))
                return null;

            return cache.UnidadesPorId[idUnidade];
        }

        public Domain.Financeiro.UnidadeDaFederacaoBO ConsultaUnidade(string sigla)
        {
            // A null, empty or whitespace sigla returns null without querying.
            if (string.IsNullOrWhiteSpace(sigla))
                return null;

            // The argument is uppercased before comparison, so "sp" matches a stored "SP" but not
            // a stored "Sp".
            return QueryUnidades.FirstOrDefault(u => u.Sigla == sigla.ToUpper());
        }

        public Domain.Financeiro.UnidadeDaFederacaoBO ConsultaUnidadeSemUsarCache(int idUnidade)
        {
            return QueryUnidades.FirstOrDefault(m => m.Id == idUnidade);
        }

        public void SalvaUnidade(Domain.Financeiro.UnidadeDaFederacaoBO unidade)
        {
            // This one mapping is shared by the insert and update branches. It copies only Nome,
            // Sigla and the time stamp, and leaves the CSRT fields and Id unchanged.
            Action<DataAccess.Entity.UnidadeDaFederacaoEntity> adapta = entity =>
            {
                entity.Nome = unidade.Nome;
                entity.Sigla = unidade.Sigla;
                Copia(unidade.TimeStamp, entity.TimeStamp);
            };

            if (unidade.Id == 0)
            {
                DataAccess.Entity.UnidadeDaFederacaoEntity newEntity = new Entity.UnidadeDaFederacaoEntity();
                adapta(newEntity);

                newEntity.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(unidade.EntityChanged);

                Db.GetTable<DataAccess.Entity.UnidadeDaFederacaoEntity>().InsertOnSubmit(newEntity);
            }
            else
            {
                DataAccess.Entity.UnidadeDaFederacaoEntity entity = Db.GetTable<DataAccess.Entity.UnidadeDaFederacaoEntity>().Cast<DataAccess.Entity.UnidadeDaFederacaoEntity>().Where(u => u.Id == unidade.Id).FirstOrDefault();

                // Unlike the supplier equivalence save, a missing Id raises an exception with the
                // Id in its message.
                if (entity == null)
                    throw new Exception(string.Format("Unidade da federação {0} não encontrada!", unidade.Id));

                adapta(entity);

                entity.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(unidade.EntityChanged);
            }
        }

        public void ExcluiUnidade(int idUnidade)
        {
            DataAccess.Entity.UnidadeDaFederacaoEntity entity = Db.GetTable<DataAccess.Entity.UnidadeDaFederacaoEntity>().Cast<DataAccess.Entity.UnidadeDaFederacaoEntity>().Where(u => u.Id == idUnidade).FirstOrDefault();

            if (entity == null)
                throw new Exception(string.Format("Unidade da federação {0} não encontrada!", idUnidade));

            // The entity is only marked for deletion here. It is removed when the data context
            // submits.
            Db.GetTable<DataAccess.Entity.UnidadeDaFederacaoEntity>().DeleteOnSubmit(entity);
        }
    }
}
