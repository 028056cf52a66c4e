/*
 * Reads and writes weighing records for scales. Reads go through one query that left-joins each
 * weighing row to a linked-documents view and projects the result into the business object. Saving
 * either inserts a new row with the scale's next ticket number or loads the existing row and
 * overwrites its fields. In both cases the entity is only staged in the shared data context, and
 * the business object is subscribed to the entity's property changes.
 */
using Domain.interfaces;
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Linq;
using Domain.Estoques;
using DataAccess.Entity;
using Constants;

namespace DataAccess.Repository
{
    public class PesagemRepository : RepositoryBase, IPesagemRepository
    {
        /// <summary>
        /// Deferred query, so the filters applied by callers are translated into SQL together with
        /// the join.
        /// </summary>
        private IQueryable<PesagemBO> QueryPesagens
        {
            get
            {
                var pesagens = Db.GetTable<PesagemEntity>();
                var vinculosDePesagem = Db.GetTable<DataAccess.DBView.VinculosDePesagemDBView>();

                return from pesagem in pesagens
                       join vinculo in vinculosDePesagem
                            on pesagem.Id equals vinculo.IdPesagem
                            into vinculos
                       from vinculo in vinculos.DefaultIfEmpty()
                       select new PesagemBO
                       {
                           DataEHoraDaEmissaoDoTicket = pesagem.DataEHoraDaEmissaoDoTicket,
                           DataEHoraDaEntrada = pesagem.DataEHoraDaEntrada,
                           DataEHoraDaSaida = pesagem.DataEHoraDaSaida,
                           DataEHoraDoCancelamento = pesagem.DataEHoraDoCancelamento,
                           Id = pesagem.Id,
                           IdBalanca = pesagem.IdBalanca,
                           IdItemDeEstoque = pesagem.IdItemDeEstoque,
                           IdLavoura = pesagem.IdLavoura,
                           NomeDoMotorista = pesagem.NomeDoMotorista,
                           NumeroDoTicket = pesagem.NumeroDoTicket,
                           Observacoes = pesagem.Observacoes,
                           PesoLiquido = pesagem.PesoLiquido,
                           PesoNaEntrada = pesagem.PesoNaEntrada,
                           PesoNaSaida = pesagem.PesoNaSaida,
                           PrimeiraPlaca = pesagem.PrimeiraPlaca,
                           SegundaPlaca = pesagem.SegundaPlaca,
                           TimeStamp = pesagem.TimeStamp,
                           TipoDeMovimentacao = pesagem.TipoDeMovimentacao,
                           PesoVinculadoEntrada = vinculo == null ? 0 : vinculo.PesoVinculadoEntrada,
                           PesoVinculadoSaida = vinculo == null ? 0 : vinculo.PesoVinculadoSaida,
                           NumeroDeDocumentosVinculados = vinculo == null ? 0 : vinculo.NumeroDeDocumentos
                       };
            }
        }

        /// <summary>
        /// Returns null when no weighing has this id.
        /// </summary>
        public PesagemBO ConsultaPesagem(int idPesagem)
        {
            return QueryPesagens.FirstOrDefault(p => p.Id == idPesagem);
        }

        /// <summary>
        /// Looks a ticket up by scale, because ticket numbers are counted separately for each
        /// scale. Returns null when there is no match.
        /// </summary>
        public PesagemBO ConsultaPesagem(int idBalanca, int numeroDoTicket)
        {
            return QueryPesagens.FirstOrDefault(p => p.IdBalanca == idBalanca && p.NumeroDoTicket == numeroDoTicket);
        }

        public void SalvaPesagem(PesagemBO pesagem)
        {
            PesagemEntity entity;

            // An Id of 0 marks a weighing that has not been stored yet.
            if (pesagem.Id == 0)
            {
                entity = new PesagemEntity();

                // The ticket number is set on the business object before adapta runs, so the copy
                // carries it into the entity.
                pesagem.NumeroDoTicket = obtemProximoNumeroDeTicket(pesagem.IdBalanca);

                adapta(pesagem, entity);

                // Subscribed only after adapta, so copying the fields does not notify the business
                // object. Later changes to the entity, after this point, do.
                entity.PropertyChanged += pesagem.EntityChanged;

                // This only queues the insert. The row is written when the data context submits
                // its changes.
                Db.GetTable<PesagemEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<PesagemEntity>().Cast<PesagemEntity>().Where(p => p.Id == pesagem.Id).FirstOrDefault();

                if (entity == null)
                {
                    // An update of an id that has no row is rejected and nothing is changed.
                    throw new Exception(String.Format("Pesagem {0} não encontrada!", pesagem.Id));
                }

                adapta(pesagem, entity);

                entity.PropertyChanged += pesagem.EntityChanged;
            }
        }

        /// <summary>
        /// Next ticket for a scale is its highest ticket number plus 1, so with tickets 5 and 7 the
        /// next is 8.
        /// </summary>
        private int obtemProximoNumeroDeTicket(int idBalanca)
        {
            try
            {
                return Db.GetTable<PesagemEntity>().Where(p => p.IdBalanca == idBalanca).Max(p => p.NumeroDoTicket) + 1;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// Copies every stored field, Id included. The linked weights and document count come from
        /// the view and are not written back.
        /// </summary>
        private void adapta(PesagemBO bo, PesagemEntity entity)
        {
            entity.Id = bo.Id;
            entity.IdBalanca = bo.IdBalanca;
            entity.NumeroDoTicket = bo.NumeroDoTicket;
            entity.TipoDeMovimentacao = bo.TipoDeMovimentacao;
            entity.NomeDoMotorista = bo.NomeDoMotorista;
            entity.PrimeiraPlaca = bo.PrimeiraPlaca;
            entity.SegundaPlaca = bo.SegundaPlaca;
            entity.DataEHoraDaEntrada = bo.DataEHoraDaEntrada;
            entity.DataEHoraDaSaida = bo.DataEHoraDaSaida;
            entity.PesoNaEntrada = bo.PesoNaEntrada;
            entity.PesoNaSaida = bo.PesoNaSaida;
            entity.PesoLiquido = bo.PesoLiquido;
            entity.DataEHoraDaEmissaoDoTicket = bo.DataEHoraDaEmissaoDoTicket;
            entity.DataEHoraDoCancelamento = bo.DataEHoraDoCancelamento;
            entity.IdItemDeEstoque = bo.IdItemDeEstoque;
            entity.IdLavoura = bo.IdLavoura;
            entity.Observacoes = bo.Observacoes;
        }
    }
}
