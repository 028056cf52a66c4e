/*
 * Maps supplier equivalence rows to business objects and saves them back. QueryEquivalencias is a
 * deferred projection of the entity table, and the two read methods add filters to it before it
 * runs. ListaEquivalenciasAsDictionary builds on ListaEquivalencias to index the results by Valor.
 * SalvaEquivalencia either queues a new entity or updates a tracked one through adapta. In both
 * cases it hooks the business object to the entity's change notifications.
 */
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Repository
{
    public class EquivalenciaFornecedorRepository : RepositoryBase, Domain.interfaces.IEquivalenciaFornecedorRepository
    {
        /// <summary>
        /// The query is not run here, so the Where clauses that callers add are combined with it
        /// before it executes.
        /// </summary>
        public IQueryable<Domain.Estoques.EquivalenciaFornecedorBO> QueryEquivalencias
        {
            get
            {
                return from equivalencia in Db.GetTable<DataAccess.Entity.EquivalenciaFornecedorEntity>()
                       select new Domain.Estoques.EquivalenciaFornecedorBO 
                       {
                           Classe = equivalencia.Classe,
                           Id = equivalencia.Id,
                           IdEquivalente = equivalencia.IdEquivalente,
                           IdFornecedor = equivalencia.IdFornecedor,
                           TimeStamp = equivalencia.TimeStamp,
                           Valor = equivalencia.Valor
                       };
            }
        }

        public List<Domain.Estoques.EquivalenciaFornecedorBO> ListaEquivalencias(int idFornecedor, string classe)
        {
            return QueryEquivalencias
                    .Where(equivalencia => equivalencia.IdFornecedor == idFornecedor && equivalencia.Classe == classe)
                    .ToList();                
        }

        public Domain.Estoques.EquivalenciaFornecedorBO ConsultaEquivalencia(int idFornecedor, string classe, string valor)
        {
            return QueryEquivalencias
                    .Where(equivalencia => equivalencia.IdFornecedor == idFornecedor && equivalencia.Classe == classe && equivalencia.Valor == valor)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Keys are Valor. When two rows share a Valor, the one met first in the query result is
        /// kept and the rest are skipped. For example, rows with Ids 5 and 9 both valued "A"
        /// produce a single entry for whichever row came first.
        /// </summary>
        public Dictionary<string, Domain.Estoques.EquivalenciaFornecedorBO> ListaEquivalenciasAsDictionary(int idFornecedor, string classe)
        {
            List<Domain.Estoques.EquivalenciaFornecedorBO> lista = this.ListaEquivalencias(idFornecedor, classe);

            Dictionary<string, Domain.Estoques.EquivalenciaFornecedorBO> dicionario = new Dictionary<string, Domain.Estoques.EquivalenciaFornecedorBO>();

            foreach (Domain.Estoques.EquivalenciaFornecedorBO equivalencia in lista)
            {
                if (dicionario.ContainsKey(equivalencia.Valor))
                    continue;

                dicionario.Add(equivalencia.Valor, equivalencia);
            }

            return dicionario;
        }

        public void SalvaEquivalencia(Domain.Estoques.EquivalenciaFornecedorBO equivalencia)
        {
            var table = Db.GetTable<DataAccess.Entity.EquivalenciaFornecedorEntity>();

            // An Id of 0 marks a new record, and it is queued with InsertOnSubmit until the data
            // context submits.
            if (equivalencia.Id == 0)
            {
                Entity.EquivalenciaFornecedorEntity entity = new Entity.EquivalenciaFornecedorEntity();

                adapta(equivalencia, entity);
                
                // Subscribing EntityChanged lets the business object hear of property changes the
                // entity raises after this point.
                entity.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(equivalencia.EntityChanged);

                table.InsertOnSubmit(entity);
            }
            else
            {
                var entity = table.Cast<Entity.EquivalenciaFornecedorEntity>().Where(e => e.Id == equivalencia.Id).FirstOrDefault();

                // An Id with no matching row is ignored silently, and nothing is updated.
                if (entity == null)
                    return;

                adapta(equivalencia, entity);

                entity.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(equivalencia.EntityChanged);
            }
        }

        /// <summary>
        /// Copies every mapped field except Id, so an existing row keeps its key, and the time
        /// stamp is passed to Copia.
        /// </summary>
        private void adapta(Domain.Estoques.EquivalenciaFornecedorBO bo, Entity.EquivalenciaFornecedorEntity entity)
        {
            entity.Classe = bo.Classe;
            entity.IdEquivalente = bo.IdEquivalente;
            entity.IdFornecedor = bo.IdFornecedor;
            entity.Valor = bo.Valor;

            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
