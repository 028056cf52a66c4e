/*
 * Reads and saves NBS service records through LINQ to SQL. It projects ServicoNbsEntity rows into
 * ServicoNbsBO objects and copies those objects back onto entities. Saving queues an insert for
 * new services and edits the stored entity for existing ones. Both changes stay pending on the Db
 * context until it submits them.
 */
using System;
using System.Linq;
using Domain.Servicos;
using Domain.interfaces;
using DataAccess.Entity;
using System.Data.Linq;
using Domain.entity;

namespace DataAccess.Repository
{
    public class ServicoNbsRepository : RepositoryBase, IServicoNbsRepository
    {
        #region Propiedades / Atributos
        public IQueryable<ServicoNbsBO> QueryServicos
        {
            get
            {
                return from servico in Db.GetTable<ServicoNbsEntity>() select new ServicoNbsBO
                {
                    Id = servico.Id,
                    TimeStamp = servico.TimeStamp,
                    Codigo = servico.Codigo,
                    Nome = servico.Nome,
                    IndOp = servico.IndOp,
                    IdSituacaoTributaria = servico.IdSituacaoTributaria,
                    IdClasseTributaria = servico.IdClasseTributaria,
                    IdServicoISS = servico.IdServicoISS
                };
            }
        }
        #endregion
        #region Métodos Públicos
        public ServicoNbsBO ConsultaServico(int id)
        {
            // Returns null when no service has this id.
            return QueryServicos.FirstOrDefault(i => i.Id == id);
        }
        public void SalvaServico(ServicoNbsBO servico)
        {
            ServicoNbsEntity entity;

            // Id 0 means a new service. Its entity is queued for insert, and the method returns
            // before the shared update code at the end.
            if (servico.Id == 0)
            {
                entity = new ServicoNbsEntity();
                adapta(servico, entity);

                entity.PropertyChanged += servico.EntityChanged;

                Db.GetTable<ServicoNbsEntity>().InsertOnSubmit(entity);
                return;
            }
            else
            {
                var servicos = Db.GetTable<ServicoNbsEntity>().Cast<ServicoNbsEntity>();
                // Existing services are loaded from the table so that the context tracks the edits
                // made to them.
                entity = servicos.Where(p => p.Id == servico.Id).FirstOrDefault();

                if (entity == null)
                {
                    // A nonzero Id that matches no row is an error here, not a silent skip.
                    throw new Exception(string.Format("Nomenclatura {0} não encontrada!", servico.Id));
                }
            }

            adapta(servico, entity);

            entity.PropertyChanged += servico.EntityChanged;
        }
        #endregion
        #region Métodos Auxiliares
        private void adapta(ServicoNbsBO bo, ServicoNbsEntity entity)
        {
            Copia(bo.TimeStamp, entity.TimeStamp);
            // Unlike the event mapping, Id is copied too, so a new entity starts with Id 0.
            entity.Id = bo.Id;
            entity.Codigo = bo.Codigo;
            entity.Nome = bo.Nome;
            entity.IndOp = bo.IndOp;
            entity.IdSituacaoTributaria = bo.IdSituacaoTributaria;
            entity.IdClasseTributaria = bo.IdClasseTributaria;
            entity.IdServicoISS = bo.IdServicoISS;
        }
        #endregion
    }
}
