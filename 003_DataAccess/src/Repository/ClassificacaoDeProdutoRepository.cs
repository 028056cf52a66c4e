/*
 * Reads and writes product gradings (moisture, impurity, damaged and broken percentages) as
 * ClassificacaoDeProdutoBO, through one projection query that every read starts from. Reads filter
 * that query by id or by weighing. Salva queues an insert for id 0, or copies the fields onto the
 * tracked row, and in both cases hooks the row's change events to the business object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Graos;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class ClassificacaoDeProdutoRepository : RepositoryBase, IClassificacaoDeProdutoRepository
    {
        /// <summary>
        /// Each read adds its filter to this query, so the filtering and the projection both run in
        /// the database.
        /// </summary>
        private IQueryable<ClassificacaoDeProdutoBO> QueryClassificacoes
        {
            get
            {
                return from c in Db.GetTable<ClassificacaoDeProdutoEntity>()
                       select new ClassificacaoDeProdutoBO
                       {
                           Id = c.Id,
                           TimeStamp = c.TimeStamp,
                           Data = c.Data,
                           IdItemDeEstoque = c.IdItemDeEstoque,
                           IdClienteFornecedor = c.IdClienteFornecedor,
                           IdPesagem = c.IdPesagem,
                           PercentagemDeUmidade = c.PercentagemDeUmidade,
                           PercentagemDeImpurezas = c.PercentagemDeImpurezas,
                           PercentagemDeAvariados = c.PercentagemDeAvariados,
                           PercentagemDeQuebrados = c.PercentagemDeQuebrados,
                           Observacoes = c.Observacoes
                       };
            }
        }

        public ClassificacaoDeProdutoBO Consulta(int idClassificacao)
        {
            return QueryClassificacoes.FirstOrDefault(c => c.Id == idClassificacao);
        }

        /// <summary>
        /// A weighing with no gradings gives an empty list, not null.
        /// </summary>
        public List<ClassificacaoDeProdutoBO> ListaClassificacoesDaPesagem(int idPesagem)
        {
            return QueryClassificacoes.Where(c => c.IdPesagem == idPesagem).ToList();
        }

        /// <summary>
        /// Queues the insert or the update; the key and row version reach the grading when the
        /// shared context is submitted.
        /// </summary>
        public void Salva(ClassificacaoDeProdutoBO classificacao)
        {
            ClassificacaoDeProdutoEntity entity;

            if (classificacao.Id == 0)
            {
                entity = new ClassificacaoDeProdutoEntity();
                adapta(classificacao, entity);
                // The subscription comes after adapta, so any change events raised while the
                // fields are copied are not passed to the business object.
                entity.PropertyChanged += classificacao.EntityChanged;
                Db.GetTable<ClassificacaoDeProdutoEntity>().InsertOnSubmit(entity);
            }
            else
            {
                // The row is fetched from the table so that the field changes become an update on
                // submit; an unknown id throws below.
                entity = Db.GetTable<ClassificacaoDeProdutoEntity>().Cast<ClassificacaoDeProdutoEntity>().Where(c => c.Id == classificacao.Id).FirstOrDefault();

                if (entity == null)
                    throw new Exception(String.Format("Classificação do produto {0} não encontrada!", classificacao.Id));

                adapta(classificacao, entity);
                entity.PropertyChanged += classificacao.EntityChanged;
            }
        }

        /// <summary>
        /// Copies the key and each graded value from the business object onto the entity.
        /// </summary>
        private void adapta(ClassificacaoDeProdutoBO bo, ClassificacaoDeProdutoEntity entity)
        {
            entity.Id = bo.Id;
            entity.Data = bo.Data;
            entity.IdItemDeEstoque = bo.IdItemDeEstoque;
            entity.IdClienteFornecedor = bo.IdClienteFornecedor;
            entity.IdPesagem = bo.IdPesagem;
            entity.PercentagemDeUmidade = bo.PercentagemDeUmidade;
            entity.PercentagemDeImpurezas = bo.PercentagemDeImpurezas;
            entity.PercentagemDeAvariados = bo.PercentagemDeAvariados;
            entity.PercentagemDeQuebrados = bo.PercentagemDeQuebrados;
            entity.Observacoes = bo.Observacoes;
        }
    }
}
