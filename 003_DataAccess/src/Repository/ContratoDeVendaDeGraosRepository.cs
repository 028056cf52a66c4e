/*
 * Builds one grain sale contract from four queries: the contract row, its instalments (Parcelas),
 * the loads shipped and the loads confirmed. The shipped loads come from outgoing note items
 * apportioned to the contract; the confirmed loads come from delivery-confirmation items
 * apportioned to it. Both load lists point at an outgoing note id and carry the same document
 * type. Nothing is written.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    /// <summary>
    /// Grain sale contracts, read by the invoices apportioned to them, with the loads shipped
    /// and confirmed on each.
    /// </summary>
    public class ContratoDeVendaDeGraosRepository : RepositoryBase, IContratoDeVendaDeGraosRepository
    {
        /// <summary>
        /// This document type is set on every Carga, whether shipped or confirmed.
        /// </summary>
        private const string NotaFiscalDeSaida = "NF DE SAÍDA";

        /// <summary>
        /// Returns null when no contract has this id.
        /// </summary>
        public ContratoDeVendaDeGraosBO Consulta(int idContrato)
        {
            var contrato = (from entity in Db.GetTable<ContratoDeVendaDeGraosEntity>().Cast<ContratoDeVendaDeGraosEntity>()
                            where entity.Id == idContrato
                            select new ContratoDeVendaDeGraosBO
                            {
                                Id = entity.Id,
                                TimeStamp = entity.TimeStamp,
                                Numero = entity.Numero,
                                NumeroDoContratoDoCliente = entity.NumeroDoContratoDoCliente,
                                Criterio = entity.Criterio,
                                Tipo = entity.Tipo,
                                PrecoPorKg = entity.PrecoPorKg,
                                VolumeNegociado = entity.VolumeNegociado,
                                ValorTotalBruto = entity.ValorTotalBruto
                            }).FirstOrDefault();

            // A missing contract returns before the three child queries run.
            if (contrato == null)
                return null;

            // Instalments are ordered by date, and instalments on the same date by id.
            contrato.Parcelas.AddRange((from parcela in Db.GetTable<ParcelaDeContratoDeVendaDeGraosEntity>().Cast<ParcelaDeContratoDeVendaDeGraosEntity>()
                                        where parcela.IdContrato == idContrato
                                        orderby parcela.Data, parcela.Id
                                        select new ContratoDeVendaDeGraosBO.Parcela { Data = parcela.Data, Quantidade = parcela.Quantidade }).ToList());

            // Yields one row per apportionment, not per note. A note with two items apportioned to
            // this contract gives two loads with the same IdDocumento. Each quantity is the
            // apportioned quantity, not the item's full quantity.
            var expedidas = from apropriacao in Db.GetTable<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>().Cast<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>()
                            join item in Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>().Cast<ItemDeNotaFiscalDeSaidaEntity>() on apropriacao.IdItemDeNota equals item.Id
                            where apropriacao.IdContrato == idContrato
                            orderby item.IdNota, item.Id
                            select new { item.IdNota, apropriacao.Quantidade };

            // ToList runs the query first, and the Carga objects, with their constant document
            // type, are then built in memory.
            contrato.CargasExpedidas.AddRange(expedidas.ToList().Select(c => new ContratoDeVendaDeGraosBO.Carga
            {
                TipoDeDocumento = NotaFiscalDeSaida,
                IdDocumento = c.IdNota,
                Quantidade = c.Quantidade
            }));

            // The note is reached through apportionment → confirmation item → confirmation, and
            // the confirmation's IdNota is used. Because these are inner joins, an apportionment
            // whose item or confirmation row is missing is dropped.
            var confirmadas = from apropriacao in Db.GetTable<ApropriacaoDeEntregaAContratoDeVendaEntity>().Cast<ApropriacaoDeEntregaAContratoDeVendaEntity>()
                              join itemDaConfirmacao in Db.GetTable<ItemDeConfirmacaoDeEntregaEntity>().Cast<ItemDeConfirmacaoDeEntregaEntity>() on apropriacao.IdItemDeConfirmacaoDeEntrega equals itemDaConfirmacao.Id
                              join confirmacao in Db.GetTable<ConfirmacaoDeEntregaEntity>().Cast<ConfirmacaoDeEntregaEntity>() on itemDaConfirmacao.IdConfirmacao equals confirmacao.Id
                              where apropriacao.IdContrato == idContrato
                              orderby confirmacao.IdNota, itemDaConfirmacao.Id
                              select new { confirmacao.IdNota, apropriacao.Quantidade };

            contrato.CargasConfirmadas.AddRange(confirmadas.ToList().Select(c => new ContratoDeVendaDeGraosBO.Carga
            {
                TipoDeDocumento = NotaFiscalDeSaida,
                IdDocumento = c.IdNota,
                Quantidade = c.Quantidade
            }));

            return contrato;
        }
    }
}
