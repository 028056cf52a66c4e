/*
 * Reads the stored runs and the still-open exceptions from their own tables and projects each row
 * into a proxy. The two methods are independent of each other and share only the reader's Db.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.Proxy;

namespace DataAccess.Reader
{
    /// <summary>
    /// The read runs of the DORNEVO purchases and their open exceptions.
    /// </summary>
    public class LeiturasFrotasReader : BasicReader
    {
        /// <summary>
        /// The runs of the days from dataInicial to dataFinal, latest first.
        /// </summary>
        public List<LeituraFrotasProxy> ListaLeituras(DateTime dataInicial, DateTime dataFinal)
        {
            // The end bound is midnight of the day after dataFinal, and it is exclusive, so any
            // time on the last day is included. For example, day 2 to day 5 with any times reads
            // from day 2 at midnight up to, but not including, day 6 at midnight.
            DateTime inicio = dataInicial.Date, fim = dataFinal.Date.AddDays(1);
            return Db.GetTable<LeituraFrotasEntity>()
                     .Where(l => l.DataEHora >= inicio && l.DataEHora < fim)
                     .OrderByDescending(l => l.DataEHora)
                     .Select(l => new LeituraFrotasProxy
                     {
                         Id = l.Id,
                         DataEHora = l.DataEHora,
                         QuantidadeDeCompras = l.QuantidadeDeCompras,
                         QuantidadeDeFalhas = l.QuantidadeDeFalhas
                     }).ToList();
        }

        /// <summary>
        /// Returns only exceptions not marked resolved, oldest first. Once a row is marked
        /// resolved, it drops out of this list.
        /// </summary>
        public List<ExcecaoFrotasProxy> ListaExcecoes()
        {
            return Db.GetTable<ExcecaoFrotasEntity>()
                     .Where(e => !e.Resolvida)
                     .OrderBy(e => e.Data)
                     .Select(e => new ExcecaoFrotasProxy
                     {
                         Id = e.Id,
                         IdCompra = e.IdCompra,
                         Data = e.Data,
                         Documento = e.Documento,
                         Fornecedor = e.Fornecedor,
                         Categoria = e.Categoria,
                         Valor = e.Valor,
                         Motivo = e.Motivo
                     }).ToList();
        }
    }
}
