/*
 * Maps delivery confirmations between a database table and ConfirmacaoDeEntregaPackingBO objects.
 * Reads go through the QueryConfirmacoes projection. Saves treat an Id of zero as an insert and
 * any other Id as an update of an existing row, copy fields with atualizaEntidade, and hook the
 * entity's PropertyChanged to the object. Deletes queue the matching rows for removal.
 */
using System;
using System.Linq;

using Domain.interfaces;
using Domain.Packing;
using DataAccess.Entity;

namespace DataAccess.Repository
{
    public class ConfirmacaoDeEntregaPackingRepository : RepositoryBase, IConfirmacaoDeEntregaPackingRepository
    {
        /// <summary>
        /// The projection stays an IQueryable, so filters that callers add (as
        /// ConsultaConfirmacaoDeEntrega does) are composed into the query before it runs.
        /// </summary>
        public IQueryable<ConfirmacaoDeEntregaPackingBO> QueryConfirmacoes
        {
            get
            {
                 return Db.GetTable<ConfirmacaoDeEntregaPackingEntity>().Select(confirmacao => new ConfirmacaoDeEntregaPackingBO
                {
                    Id = confirmacao.Id,
                    IdOrdemDeProducao = confirmacao.IdOrdemDeProducao,
                    IdPalletDaProducao = confirmacao.IdPalletDaProducao,
                    DataEHora = confirmacao.DataEHora,
                    NomeDoRecebedor = confirmacao.NomeDoRecebedor,
                    IsProblema = confirmacao.IsProblema,
                    Observacoes = confirmacao.Observacoes,
                    TimeStamp = confirmacao.TimeStamp
                });
            }
        }

        public ConfirmacaoDeEntregaPackingBO ConsultaConfirmacaoDeEntrega(int idConfirmacao)
        {
            // Returns null when no row has the given Id.
            return QueryConfirmacoes.Where(c => c.Id == idConfirmacao).FirstOrDefault();
        }

        public void SalvaConfirmacaoDeEntrega(ConfirmacaoDeEntregaPackingBO confirmacao)
        {
            salvaConfirmacao(confirmacao);
        }

        public void ExcluiConfirmacao(int idConfirmacao)
        {
            var table = Db.GetTable<ConfirmacaoDeEntregaPackingEntity>();
            var query = from c in table.Cast<ConfirmacaoDeEntregaPackingEntity>()
                        where idConfirmacao == c.Id
                        select c;
            // This only queues the matching rows for deletion. An Id with no row queues nothing
            // and raises no error.
            table.DeleteAllOnSubmit<ConfirmacaoDeEntregaPackingEntity>(query);
        }

        public void salvaConfirmacao(ConfirmacaoDeEntregaPackingBO confirmacao)
        {
            var table = Db.GetTable<ConfirmacaoDeEntregaPackingEntity>();
            // Loads every row into memory and searches the list. ent stays null when nothing
            // matches, which matters only on the update branch.
            var lst = table.ToList();
            var ent = lst.FirstOrDefault(e => e.Id == confirmacao.Id);

            if (confirmacao.Id == 0)
            {
                ent = new ConfirmacaoDeEntregaPackingEntity();
                // The new id is set on the object before copying, so both the entity and the
                // caller's object carry it. For example, a confirmation passed in with Id 0 leaves
                // this method holding the provider's next id.
                confirmacao.Id = IdProvider.NextId<ConfirmacaoDeEntregaPackingEntity>();

                atualizaEntidade(confirmacao, ent);

                // Both branches subscribe the object to the entity's PropertyChanged events.
                ent.PropertyChanged += confirmacao.EntityChanged;
                table.InsertOnSubmit(ent);
            }
            else
            {
                // A nonzero Id that matches no row throws instead of being inserted.
                if (ent == null)
                {
                    throw new Exception(string.Format("Confirmação de entrega {0} não encontrada!", confirmacao.Id));
                }
                else
                {
                    atualizaEntidade(confirmacao, ent);
                    ent.PropertyChanged += confirmacao.EntityChanged;
                }
            }
        }

        private void atualizaEntidade(ConfirmacaoDeEntregaPackingBO bo, ConfirmacaoDeEntregaPackingEntity ent)
        {
            ent.Id = bo.Id;
            ent.IdOrdemDeProducao = bo.IdOrdemDeProducao;
            ent.IdPalletDaProducao = bo.IdPalletDaProducao;
            ent.DataEHora = bo.DataEHora;
            ent.NomeDoRecebedor = bo.NomeDoRecebedor;
            ent.IsProblema = bo.IsProblema;
            ent.Observacoes = bo.Observacoes;

            Copia(bo.TimeStamp, ent.TimeStamp);
        }
    }
}
