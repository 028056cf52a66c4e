/*
 * Reads, saves and deletes supplier advances, and an advance may be linked to a fuel refuelling
 * through its Origem and IdOrigem. Both lookups build a query and hand it to adapta, which
 * projects the first match into the business object. Saves and deletes are staged on the data
 * context and written on the caller's SubmitChanges.
 */
using System;
using System.Linq;
using Domain.entity;
using Domain.Financeiro;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class AdiantamentoAFornecedorRepository : RepositoryBase, IAdiantamentoAFornecedorRepository
    {
        public AdiantamentoAFornecedorBO Consulta(int idAdiantamento)
        {
            return adapta(Db.GetTable<Adiantamento>().Cast<Adiantamento>().Where(a => a.Id == idAdiantamento));
        }

        public AdiantamentoAFornecedorBO ConsultaAdiantamentoVinculadoAAbastecimentoDeCombustivel(int idAbastecimento)
        {
            // The link is the Origem text AbastecimentoDeCombustivel together with the
            // refuelling's id in IdOrigem; null when nothing matches.
            return adapta(Db.GetTable<Adiantamento>()
                     .Where(a => a.Origem == "AbastecimentoDeCombustivel" && a.IdOrigem == idAbastecimento));
        }

        /// <summary>
        /// Null when the query has no rows. When it has several, the first one the database returns
        /// is taken, since no order is set. A null IdAnoAgricola or IdOrigem comes back as 0.
        /// </summary>
        private static AdiantamentoAFornecedorBO adapta(IQueryable<Adiantamento> adiantamentos)
        {
            return adiantamentos
                     .Select(a => new AdiantamentoAFornecedorBO
                     {
                         Id = a.Id,
                         TimeStamp = a.TimeStamp,
                         IdEmpresa = a.IdEmpresa,
                         IdContaDeAdiantamento = a.IdContaDeAdiantamento,
                         IdContaContabil = a.IdContaContabil,
                         IdClienteFornecedor = a.IdClienteFornecedor,
                         IdAnoAgricola = a.IdAnoAgricola ?? 0,
                         Data = a.Data,
                         Valor = a.Valor,
                         Historico = a.Historico,
                         Origem = a.Origem,
                         IdOrigem = a.IdOrigem ?? 0
                     })
                     .FirstOrDefault();
        }

        public void Salva(AdiantamentoAFornecedorBO adiantamento)
        {
            var tabela = Db.GetTable<Adiantamento>();
            Adiantamento entity;
            // Id 0 inserts a new row. Otherwise the stored row must exist, or the exception names
            // the id.
            if (adiantamento.Id == 0)
            {
                entity = new Adiantamento();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<Adiantamento>().Where(a => a.Id == adiantamento.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception(string.Format("Adiantamento {0} não encontrado!", adiantamento.Id));
            }
            entity.IdEmpresa = adiantamento.IdEmpresa;
            entity.IdContaDeAdiantamento = adiantamento.IdContaDeAdiantamento;
            entity.IdContaContabil = adiantamento.IdContaContabil;
            entity.IdClienteFornecedor = adiantamento.IdClienteFornecedor;
            entity.IdAnoAgricola = adiantamento.IdAnoAgricola;
            entity.Data = adiantamento.Data;
            entity.Valor = adiantamento.Valor;
            entity.Historico = adiantamento.Historico;
            entity.Origem = adiantamento.Origem;
            entity.IdOrigem = adiantamento.IdOrigem;
            Copia(adiantamento.TimeStamp, entity.TimeStamp);
            // The business object's EntityChanged now hears later property changes on the entity.
            entity.PropertyChanged += adiantamento.EntityChanged;
        }

        /// <summary>
        /// Throws naming the id when no advance has it; otherwise the delete waits for
        /// SubmitChanges.
        /// </summary>
        public void Exclui(int idAdiantamento)
        {
            var tabela = Db.GetTable<Adiantamento>();
            var entity = tabela.Cast<Adiantamento>().Where(a => a.Id == idAdiantamento).FirstOrDefault();
            if (entity == null)
                throw new Exception(string.Format("Adiantamento {0} não encontrado!", idAdiantamento));
            tabela.DeleteOnSubmit(entity);
        }
    }
}
