/*
 * Maps agricultural operations between the OperacaoAgricolaEntity table and OperacaoAgricolaBO
 * objects. Reads go through one shared projection. Saves and deletes only queue inserts, updates
 * or deletes on the Db context; nothing reaches the database until something later submits that
 * context. A save is refused when another row already has the same name, and a delete is refused
 * while the service-contract operations table still references the operation.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.ControleAgricola;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class OperacaoAgricolaRepository : RepositoryBase, IOperacaoAgricolaRepository
    {
        private IQueryable<OperacaoAgricolaBO> QueryOperacoes
        {
            get
            {
                // The projection stays an IQueryable, so a filter that a caller adds, such as
                // FirstOrDefault below, is folded into the same database query instead of running
                // on rows already loaded.
                return Db.GetTable<OperacaoAgricolaEntity>().Select(operacao => new OperacaoAgricolaBO()
                {
                    Ativa = operacao.Ativa,
                    Id = operacao.Id,
                    IdUnidadeDeMedida = operacao.IdUnidadeDeMedida,
                    Nome = operacao.Nome,
                    TimeStamp = operacao.TimeStamp
                });
            }
        }

        public OperacaoAgricolaBO Consulta(int idOperacao)
        {
            // Returns null when no row has this id.
            return QueryOperacoes.FirstOrDefault(o => o.Id == idOperacao);
        }

        public void SalvaOperacao(OperacaoAgricolaBO operacao)
        {
            var tabela = Db.GetTable<OperacaoAgricolaEntity>();
            // The name is unique among the operations (the table's UNIQUE key); checked here so the
            // client gets a message rather than a constraint violation.
            if (tabela.Cast<OperacaoAgricolaEntity>().Where(o => o.Nome == operacao.Nome && o.Id != operacao.Id).Any())
            {
                throw new Exception("Já existe uma operação agrícola com este nome!");
            }
            // Id 0 marks a new operation. Stored rows never have Id 0 in the check above, so a new
            // operation collides with any stored row of the same name.
            if (operacao.Id == 0)
            {
                var novaOperacao = new OperacaoAgricolaEntity();
                adapta(operacao, novaOperacao);
                // From here on, the BO's EntityChanged receives every PropertyChanged the new
                // entity raises, including any raised while the pending insert is submitted.
                novaOperacao.PropertyChanged += operacao.EntityChanged;
                tabela.InsertOnSubmit(novaOperacao);
                // The return skips the lookup below, which could not find a stored row for id 0.
                return;
            }
            var operacaoEntity = tabela.Cast<OperacaoAgricolaEntity>().Where(o => o.Id == operacao.Id).FirstOrDefault();
            if (operacaoEntity == null)
            {
                // A nonzero id without a row is an error, not a silent insert.
                throw new Exception("Operação não encontrada!");
            }
            adapta(operacao, operacaoEntity);
            operacaoEntity.PropertyChanged += operacao.EntityChanged;
        }

        public void ExcluiOperacao(int idOperacao)
        {
            var tabela = Db.GetTable<OperacaoAgricolaEntity>();
            var operacaoEntity = tabela.Cast<OperacaoAgricolaEntity>().Where(o => o.Id == idOperacao).FirstOrDefault();
            if (operacaoEntity == null)
            {
                throw new Exception("Operação não encontrada!");
            }
            // An operation still named by a service contract stays (the contract's key refers to it).
            if (Db.GetTable<OperacaoDeContratoDeServicoAgricolaEntity>().Where(o => o.IdOperacaoAgricola == idOperacao).Any())
            {
                throw new Exception("A operação agrícola está em uso em contratos de serviços agrícolas e não pode ser excluída!");
            }
            tabela.DeleteOnSubmit(operacaoEntity);
        }

        /// <summary>
        /// Copies the editable fields only. Id is never set here, so an existing entity keeps its
        /// key.
        /// </summary>
        private void adapta(OperacaoAgricolaBO bo, OperacaoAgricolaEntity entity)
        {
            entity.Ativa = bo.Ativa;
            entity.IdUnidadeDeMedida = bo.IdUnidadeDeMedida;
            entity.Nome = bo.Nome;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
