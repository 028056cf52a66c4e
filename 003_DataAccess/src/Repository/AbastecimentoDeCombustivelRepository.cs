/*
 * Reads, saves and deletes fuel refuelling records, moving values between the business object and
 * the table entity. Saves and deletes only stage the change on the data context; nothing reaches
 * the database until the caller calls SubmitChanges. A save creates the entity when the Id is 0
 * and otherwise loads the stored one. It then copies the fields through adapta and hooks the
 * business object's EntityChanged handler to the entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Frota;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class AbastecimentoDeCombustivelRepository : RepositoryBase, IAbastecimentoDeCombustivelRepository
    {
        public AbastecimentoDeCombustivelBO ConsultaAbastecimento(int idAbastecimento)
        {
            // Null when no record has the id.
            return Db.GetTable<AbastecimentoDeCombustivelEntity>()
                     .Where(a => a.Id == idAbastecimento)
                     .Select(a => new AbastecimentoDeCombustivelBO
                     {
                         Id = a.Id,
                         TimeStamp = a.TimeStamp,
                         DataReferencia = a.DataReferencia,
                         IdLocalDeArmazenagem = a.IdLocalDeArmazenagem,
                         IdItemDeEstoque = a.IdItemDeEstoque,
                         IdItemDeImobilizado = a.IdItemDeImobilizado,
                         Quantidade = a.Quantidade,
                         IdAnoAgricola = a.IdAnoAgricola,
                         IdContaDebito = a.IdContaDebito,
                         IdCentroDeCusto = a.IdCentroDeCusto
                     })
                     .FirstOrDefault();
        }

        public void SalvaAbastecimento(AbastecimentoDeCombustivelBO abastecimento)
        {
            var tabela = Db.GetTable<AbastecimentoDeCombustivelEntity>();
            AbastecimentoDeCombustivelEntity entity;
            // Id 0 marks a new record. The entity is registered for insert before its fields are
            // filled, which works because the insert is only pending.
            if (abastecimento.Id == 0)
            {
                entity = new AbastecimentoDeCombustivelEntity();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<AbastecimentoDeCombustivelEntity>().Where(a => a.Id == abastecimento.Id).FirstOrDefault();
                // An Id that is not 0 but has no stored row throws instead of inserting.
                if (entity == null)
                    throw new Exception("Abastecimento não encontrado!");
            }
            adapta(abastecimento, entity);
            entity.PropertyChanged += abastecimento.EntityChanged;
        }

        /// <summary>
        /// Each item goes through SalvaAbastecimento, so items whose Id is not 0 are updated. A
        /// missing one throws and stops the loop, leaving the earlier items staged.
        /// </summary>
        public void IncluiAbastecimentos(IEnumerable<AbastecimentoDeCombustivelBO> abastecimentos)
        {
            foreach (var abastecimento in abastecimentos)
            {
                SalvaAbastecimento(abastecimento);
            }
        }

        public void ExcluiAbastecimento(int idAbastecimento)
        {
            var tabela = Db.GetTable<AbastecimentoDeCombustivelEntity>();
            var entity = tabela.Cast<AbastecimentoDeCombustivelEntity>().Where(a => a.Id == idAbastecimento).FirstOrDefault();
            if (entity == null)
                throw new Exception("Abastecimento não encontrado!");
            tabela.DeleteOnSubmit(entity);
        }

        /// <summary>
        /// Copies every field except Id, which stays the entity's own; the TimeStamp goes through
        /// the base class's Copia.
        /// </summary>
        private void adapta(AbastecimentoDeCombustivelBO bo, AbastecimentoDeCombustivelEntity entity)
        {
            entity.DataReferencia = bo.DataReferencia;
            entity.IdLocalDeArmazenagem = bo.IdLocalDeArmazenagem;
            entity.IdItemDeEstoque = bo.IdItemDeEstoque;
            entity.IdItemDeImobilizado = bo.IdItemDeImobilizado;
            entity.Quantidade = bo.Quantidade;
            entity.IdAnoAgricola = bo.IdAnoAgricola;
            entity.IdContaDebito = bo.IdContaDebito;
            entity.IdCentroDeCusto = bo.IdCentroDeCusto;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
