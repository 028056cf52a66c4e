/*
 * Reads and queues saves of one incoming slip at a time, over the same RomaneioEntity table that
 * RomaneioRepository queries. ConsultaRomaneio builds the business object inside the query.
 * SalvaRomaneio picks insert or update by the business object's Id and copies fields with adapta.
 * Nothing is written until the shared context is submitted.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.Graos;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class RomaneioDeEntradaRepository : RepositoryBase, IRomaneioDeEntradaRepository
    {
        public RomaneioDeEntradaBO ConsultaRomaneio(int idRomaneio)
        {
            // The projection runs in the query, so only these columns are fetched. Returns null
            // when no slip has that id.
            return (from r in Db.GetTable<RomaneioEntity>()
                    where r.Id == idRomaneio
                    select new RomaneioDeEntradaBO
                    {
                        Id = r.Id,
                        TimeStamp = r.TimeStamp,
                        Data = r.Data,
                        IdAnoAgricola = r.IdAnoAgricola,
                        Safra = r.Safra,
                        IdItemDeEstoque = r.IdItemDeEstoque,
                        TipoDeOrigem = r.TipoDeOrigem,
                        IdLavoura = r.IdLavoura,
                        InscricaoEstadual = r.InscricaoEstadual,
                        NumeroRomaneioOrigem = r.NumeroRomaneioOrigem,
                        NumeroNotaFiscalOrigem = r.NumeroNotaFiscalOrigem,
                        IdCliente = r.IdCliente,
                        IdLocalDestino = r.IdLocalDestino,
                        NumeroRomaneioDestino = r.NumeroRomaneioDestino,
                        NumeroNotaFiscalDestino = r.NumeroNotaFiscalDestino,
                        PesoLiquidoDestino = r.PesoLiquidoDestino,
                        PercentagemDeUmidade = r.PercentagemDeUmidade,
                        IdTransportador = r.IdTransportador,
                        ValorLiquidoFrete = r.ValorLiquidoFrete,
                        IdAutorizacaoDePagamentoDoFrete = r.IdAutorizacaoDePagamentoDoFrete
                    }).FirstOrDefault();
        }

        /// <summary>
        /// Queues the insert or the update; the key and row version reach the slip when the shared
        /// context is submitted. The freight payment authorisation is not written here.
        /// </summary>
        public void SalvaRomaneio(RomaneioDeEntradaBO romaneio)
        {
            RomaneioEntity entity;

            // Id 0 selects insert: the entity is filled and subscribed before it is queued.
            if (romaneio.Id == 0)
            {
                entity = new RomaneioEntity();
                adapta(romaneio, entity);
                entity.PropertyChanged += romaneio.EntityChanged;
                Db.GetTable<RomaneioEntity>().InsertOnSubmit(entity);
            }
            else
            {
                // An existing slip must already be in the table; its entity is updated in place.
                entity = Db.GetTable<RomaneioEntity>().Cast<RomaneioEntity>().Where(r => r.Id == romaneio.Id).FirstOrDefault();

                // Example: Id 42 with no row throws "Romaneio 42 não encontrado!", and nothing is
                // queued.
                if (entity == null)
                    throw new Exception(String.Format("Romaneio {0} não encontrado!", romaneio.Id));

                adapta(romaneio, entity);
                entity.PropertyChanged += romaneio.EntityChanged;
            }
        }

        private void adapta(RomaneioDeEntradaBO bo, RomaneioEntity entity)
        {
            // Id is written too: 0 on a new slip, and on an existing one the same key that was
            // used to find the entity.
            entity.Id = bo.Id;
            entity.Data = bo.Data;
            entity.IdAnoAgricola = bo.IdAnoAgricola;
            entity.Safra = bo.Safra;
            entity.IdItemDeEstoque = bo.IdItemDeEstoque;
            entity.TipoDeOrigem = bo.TipoDeOrigem;
            entity.IdLavoura = bo.IdLavoura;
            entity.InscricaoEstadual = bo.InscricaoEstadual;
            entity.NumeroRomaneioOrigem = bo.NumeroRomaneioOrigem;
            entity.NumeroNotaFiscalOrigem = bo.NumeroNotaFiscalOrigem;
            entity.IdCliente = bo.IdCliente;
            entity.IdLocalDestino = bo.IdLocalDestino;
            entity.NumeroRomaneioDestino = bo.NumeroRomaneioDestino;
            entity.NumeroNotaFiscalDestino = bo.NumeroNotaFiscalDestino;
            entity.PesoLiquidoDestino = bo.PesoLiquidoDestino;
            entity.PercentagemDeUmidade = bo.PercentagemDeUmidade;
            entity.IdTransportador = bo.IdTransportador;
            entity.ValorLiquidoFrete = bo.ValorLiquidoFrete;
        }
    }
}
