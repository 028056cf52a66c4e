/*
 * Builds the list of animal lots for livestock apportionment at a reference date, keeping lots
 * that have not left or that left recently, ordered by lot number.
 */
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Helpers;
using Domain.interfaces;
using System;
using System.Linq;

namespace DataAccess.Reader
{
    public partial class LocaisELotesParaRateioPecuarioReader : BasicReader
    {
        public LocaisELotesParaRateioPecuarioDTO ListaLocaisELotes(DateTime dataDeReferencia)
        {
            // Keeps the time part of the reference date. For example, 10:00 gives a limit 30 days
            // earlier at 10:00, so a lot that left at 09:00 that day is excluded.
            var dataLimite = dataDeReferencia.AddDays(-30);
            var itens = QueryLocaisELotes
                .Where(lote => lote.DataDaSaida == null || lote.DataDaSaida >= dataLimite)
                .OrderBy(lote => lote.NumeroDoLote);
            var dto = new LocaisELotesParaRateioPecuarioDTO()
            {
                Itens = itens.ToList(),
            };

            return dto;
        }

    }
}
