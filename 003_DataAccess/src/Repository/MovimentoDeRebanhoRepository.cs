/*
 * Reads herd movements by id or by transfer, tells whether a lot has any, and queues their insert,
 * update or deletion on Db. ValidaSaldoDoLote replays a lot's stored movements date by date and
 * throws at the first date on which its running animal count turns negative. It looks up the lot
 * number only to build that message. Saves go through adapta, which copies every field except Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Pecuaria;

namespace DataAccess.Repository
{
    /// <summary>
    /// Movements of the livestock herd, mapped between MovimentoDeRebanhoBO and its entity.
    /// </summary>
    public class MovimentoDeRebanhoRepository : RepositoryBase, IMovimentoDeRebanhoRepository
    {
        private IQueryable<MovimentoDeRebanhoBO> QueryMovimentos
        {
            get
            {
                // A query expression that is not run here; each caller below adds its own filter
                // before it executes.
                return from movimento in Db.GetTable<MovimentoDeRebanhoEntity>()
                       select new MovimentoDeRebanhoBO
                       {
                           Id = movimento.Id,
                           Data = movimento.Data,
                           IdEmpresa = movimento.IdEmpresa,
                           IdLocal = movimento.IdLocal,
                           IdLote = movimento.IdLote,
                           IdTipoDeMovimento = movimento.IdTipoDeMovimento,
                           Natureza = movimento.Natureza,
                           NumeroDeAnimais = movimento.NumeroDeAnimais,
                           Peso = movimento.Peso,
                           GanhoDePeso = movimento.GanhoDePeso,
                           NumeroDaGTA = movimento.NumeroDaGTA,
                           IdEmpresaGTA = movimento.IdEmpresaGTA,
                           NumeroDocumento = movimento.NumeroDocumento,
                           IdTransferencia = movimento.IdTransferencia,
                           IdPesagemVacinacao = movimento.IdPesagemVacinacao,
                           TimeStamp = movimento.TimeStamp
                       };
            }
        }

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public MovimentoDeRebanhoBO Consulta(int idMovimento)
        {
            return QueryMovimentos.FirstOrDefault(m => m.Id == idMovimento);
        }

        public List<MovimentoDeRebanhoBO> ListaMovimentosDaTransferencia(int idTransferencia)
        {
            // Movements linked to the transfer in Id order; empty when there are none.
            return QueryMovimentos.Where(m => m.IdTransferencia == idTransferencia).OrderBy(m => m.Id).ToList();
        }

        public bool ExistemMovimentosDoLote(int idLote)
        {
            // Any becomes an existence test, so no rows are loaded.
            return Db.GetTable<MovimentoDeRebanhoEntity>().Any(m => m.IdLote == idLote);
        }

        public void Salva(MovimentoDeRebanhoBO movimento)
        {
            MovimentoDeRebanhoEntity entity;
            // Id 0 inserts a new entity; any other Id must be stored, or the method throws with
            // that Id.
            if (movimento.Id == 0)
            {
                entity = new MovimentoDeRebanhoEntity();
                adapta(movimento, entity);
                Db.GetTable<MovimentoDeRebanhoEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<MovimentoDeRebanhoEntity>().Cast<MovimentoDeRebanhoEntity>().Where(m => m.Id == movimento.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception(string.Format("Movimento de rebanho {0} não encontrado!", movimento.Id));
                adapta(movimento, entity);
            }
            // Both paths attach the BO's handler after adapta, so it hears only changes the entity
            // raises later.
            entity.PropertyChanged += movimento.EntityChanged;
        }

        public void Exclui(int idMovimento)
        {
            var entity = Db.GetTable<MovimentoDeRebanhoEntity>().Cast<MovimentoDeRebanhoEntity>().Where(m => m.Id == idMovimento).FirstOrDefault();
            if (entity == null)
                throw new Exception(string.Format("Movimento de rebanho {0} não encontrado!", idMovimento));
            Db.GetTable<MovimentoDeRebanhoEntity>().DeleteOnSubmit(entity);
        }

        /// <summary>
        /// Refuses a lot whose stored movements, day by day (entries before exits), would at some
        /// date have taken out more animals than had entered.
        /// </summary>
        public void ValidaSaldoDoLote(int idLote)
        {
            // Grouping by Data lets all the movements of one day net out before the running
            // balance is checked.
            var porDia = Db.GetTable<MovimentoDeRebanhoEntity>()
                           .Where(m => m.IdLote == idLote)
                           .GroupBy(m => m.Data)
                           .Select(g => new { Data = g.Key, Saldo = g.Sum(m => m.Natureza == MovimentoDeRebanhoBO.Entrada ? m.NumeroDeAnimais : -m.NumeroDeAnimais) })
                           .ToList()
                           .OrderBy(d => d.Data);
            // A lot with no movements passes, because the loop never runs.
            int saldo = 0;
            foreach (var dia in porDia)
            {
                // Example: day 1 enters 10 (balance 10). Day 2 exits 12 and enters 3, a day total
                // of -9 (balance 1). Day 3 exits 2 (balance -1), so the method throws naming day
                // 3.
                saldo += dia.Saldo;
                if (saldo < 0)
                {
                    // If no lot row matches, FirstOrDefault gives the default of Numero's type,
                    // and that is what the message shows.
                    var lote = Db.GetTable<LoteDeAnimaisEntity>().Cast<LoteDeAnimaisEntity>().Where(l => l.Id == idLote).Select(l => l.Numero).FirstOrDefault();
                    throw new Exception(string.Format("Saldo de animais do lote {0} insuficiente em {1:dd/MM/yyyy}!", lote, dia.Data));
                }
            }
        }

        private void adapta(MovimentoDeRebanhoBO bo, MovimentoDeRebanhoEntity entity)
        {
            // Id is not copied, so updates keep the stored key.
            entity.Data = bo.Data;
            entity.IdEmpresa = bo.IdEmpresa;
            entity.IdLocal = bo.IdLocal;
            entity.IdLote = bo.IdLote;
            entity.IdTipoDeMovimento = bo.IdTipoDeMovimento;
            entity.Natureza = bo.Natureza;
            entity.NumeroDeAnimais = bo.NumeroDeAnimais;
            entity.Peso = bo.Peso;
            entity.GanhoDePeso = bo.GanhoDePeso;
            entity.NumeroDaGTA = bo.NumeroDaGTA;
            entity.IdEmpresaGTA = bo.IdEmpresaGTA;
            entity.NumeroDocumento = bo.NumeroDocumento;
            entity.IdTransferencia = bo.IdTransferencia;
            entity.IdPesagemVacinacao = bo.IdPesagemVacinacao;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
