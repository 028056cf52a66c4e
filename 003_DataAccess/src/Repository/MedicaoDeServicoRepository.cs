/*
 * Reads the service measurements of purchase orders into MedicaoDeServicoBO and queues their
 * insert, update or deletion on Db for a later submit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class MedicaoDeServicoRepository : RepositoryBase, IMedicaoDeServicoRepository
    {
        public List<MedicaoDeServicoBO> ListaMedicoesDaOrdem(int idOrdemDeCompra)
        {
            // Measurements of the order in Id order; an order without any gives an empty list.
            return Db.GetTable<MedicaoDeServicoEntity>().Where(m => m.IdOrdemDeCompra == idOrdemDeCompra).OrderBy(m => m.Id)
                     .Select(m => new MedicaoDeServicoBO { Id = m.Id, IdOrdemDeCompra = m.IdOrdemDeCompra, Data = m.Data, Quantidade = m.Quantidade, Valor = m.Valor, Aprovacao = m.Aprovacao, TimeStamp = m.TimeStamp })
                     .ToList();
        }

        public void ExcluiMedicoes(List<int> idsMedicoes)
        {
            var medicoes = Db.GetTable<MedicaoDeServicoEntity>().Where(m => idsMedicoes.Contains(m.Id)).ToList();
            // Comparing against the distinct count ignores repeated ids. Example: ids 4, 4, 9 with
            // only 4 stored give 1 found against 2 asked, so the method throws and queues nothing.
            // An empty list passes and deletes nothing.
            if (medicoes.Count != idsMedicoes.Distinct().Count())
                throw new Exception("Medição não encontrada!");
            Db.GetTable<MedicaoDeServicoEntity>().DeleteAllOnSubmit(medicoes);
        }

        public MedicaoDeServicoBO ConsultaMedicao(int idMedicao)
        {
            // Null when no measurement has this id.
            return Db.GetTable<MedicaoDeServicoEntity>().Cast<MedicaoDeServicoEntity>().Where(m => m.Id == idMedicao).Select(m => new MedicaoDeServicoBO
            {
                Id = m.Id,
                IdOrdemDeCompra = m.IdOrdemDeCompra,
                Data = m.Data,
                Quantidade = m.Quantidade,
                Valor = m.Valor,
                Aprovacao = m.Aprovacao,
                TimeStamp = m.TimeStamp
            }).FirstOrDefault();
        }

        public void SalvaMedicao(MedicaoDeServicoBO medicao)
        {
            var tabela = Db.GetTable<MedicaoDeServicoEntity>();
            MedicaoDeServicoEntity entity;
            if (medicao.Id == 0)
            {
                entity = new MedicaoDeServicoEntity();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<MedicaoDeServicoEntity>().Where(m => m.Id == medicao.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception("Medição não encontrada!");
                // TimeStamp goes through Copia only when a stored row is updated; a new entity
                // never receives the BO's value.
                Copia(medicao.TimeStamp, entity.TimeStamp);
            }
            entity.IdOrdemDeCompra = medicao.IdOrdemDeCompra;
            entity.Data = medicao.Data;
            entity.Quantidade = medicao.Quantidade;
            entity.Valor = medicao.Valor;
            entity.Aprovacao = medicao.Aprovacao;
            // The handler is attached after the fields are set, so the BO hears only changes the
            // entity raises later.
            entity.PropertyChanged += medicao.EntityChanged;
        }
    }
}
