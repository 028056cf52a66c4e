/*
 * Reads and saves packing discard records, each holding three discard values for a production
 * order, converting between stored entities and business objects. ConsultaDescarte filters the
 * QueryDescartes projection by id. SalvaDescarte copies values through adapta, either into a new
 * entity queued for insert or into the loaded entity with the same id.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Packing;

namespace DataAccess.Repository
{
    public class DescarteDeMateriaPrimaPackingRepository :	RepositoryBase, IDescarteDeMateriaPrimaPackingRepository
	{
        public IQueryable<DescarteDeMateriaPrimaPackingBO> QueryDescartes
        {
            get
            {
                return 
                    from descarte in Db.GetTable<DescarteDeMateriaPrimaPackingEntity>()
                    select new DescarteDeMateriaPrimaPackingBO
                           {
                               Id = descarte.Id,
                               IdOrdemDeProducao = descarte.IdOrdemDeProducao,
                               DescartePreLimpeza = descarte.DescartePreLimpeza,
                               DescarteDeColheita = descarte.DescarteDeColheita,
                               DescarteDeEmbalamento = descarte.DescarteDeEmbalamento,
                               TimeStamp = descarte.TimeStamp
                           };
            }
        }

        public DescarteDeMateriaPrimaPackingBO ConsultaDescarte(int idDescarte)
        {
            // Returns null when no record has that id.
            return QueryDescartes.Where(i => i.Id == idDescarte).FirstOrDefault();
        }

        public void SalvaDescarte(DescarteDeMateriaPrimaPackingBO descarte)
        {
            var table = Db.GetTable<DescarteDeMateriaPrimaPackingEntity>();
            // Id 0 marks a record not yet stored. It gets a fresh id and is only queued, so it
            // reaches the table when the context submits its changes.
            if(descarte.Id==0)
            {
                DescarteDeMateriaPrimaPackingEntity newEntity = new DescarteDeMateriaPrimaPackingEntity();
                descarte.Id = IdProvider.NextId<DescarteDeMateriaPrimaPackingEntity>();
                adapta(descarte, newEntity);
                // Subscribing lets the business object's EntityChanged handler see later changes
                // to the entity's properties.
                newEntity.PropertyChanged += descarte.EntityChanged;
                table.InsertOnSubmit(newEntity);
                return;
            }
            // The existing record is loaded so the context tracks it, and the assignments made in
            // adapta then become updates.
            DescarteDeMateriaPrimaPackingEntity alterado = table.Cast<DescarteDeMateriaPrimaPackingEntity>().Where(o => o.Id == descarte.Id).FirstOrDefault();
            if (alterado == null)
            {
                throw new System.Exception("Descarte não encontrado!");
            }
            adapta(descarte, alterado);
            alterado.PropertyChanged += descarte.EntityChanged;
        }

        private void adapta(DescarteDeMateriaPrimaPackingBO bo, DescarteDeMateriaPrimaPackingEntity entity)
        {
            entity.Id = bo.Id;
            entity.IdOrdemDeProducao = bo.IdOrdemDeProducao;
            entity.DescartePreLimpeza = bo.DescartePreLimpeza;
            entity.DescarteDeColheita = bo.DescarteDeColheita;
            entity.DescarteDeEmbalamento = bo.DescarteDeEmbalamento;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
