/*
 * Lists the invoices issued in one month, joined to their client's name, as flat Fatura rows built
 * in a single query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    /// <summary>The faturas (invoices) issued in a month.</summary>
    public class FaturasReader : BasicReader
    {
        /// <summary>
        /// A flat row holding the invoice's totals together with the client's name.
        /// </summary>
        public class Fatura
        {
            public int Id { get; set; }
            public int IdEmpresa { get; set; }
            public int IdCliente { get; set; }
            public string Cliente { get; set; }
            public string TipoDeFatura { get; set; }
            public DateTime DataDeEmissao { get; set; }
            public decimal ValorTotalBruto { get; set; }
            public decimal ValorTotalDosDescontos { get; set; }
            public decimal ValorTotalLiquido { get; set; }
        }

        public List<Fatura> ListaFaturas(int ano, int mes)
        {
            // A mes outside 1 to 12 makes the DateTime constructor throw
            // ArgumentOutOfRangeException.
            var inicio = new DateTime(ano, mes, 1);
            // The range is half-open, from the first day of the month up to but not including the
            // first day of the next. For mes 12, AddMonths gives January 1 of ano + 1.
            var fim = inicio.AddMonths(1);
            // Being an inner join, it drops any invoice whose client row is absent. Ordering by
            // date and then Id gives a stable order for invoices of the same moment.
            return (from fatura in Db.GetTable<FaturaEntity>()
                    join cliente in Db.GetTable<ClienteFornecedorEntity>() on fatura.IdCliente equals cliente.Id
                    where fatura.DataDeEmissao >= inicio && fatura.DataDeEmissao < fim
                    orderby fatura.DataDeEmissao, fatura.Id
                    select new Fatura
                    {
                        Id = fatura.Id,
                        IdEmpresa = fatura.IdEmpresa,
                        IdCliente = fatura.IdCliente,
                        Cliente = cliente.Nome,
                        TipoDeFatura = fatura.TipoDeFatura,
                        DataDeEmissao = fatura.DataDeEmissao,
                        ValorTotalBruto = fatura.ValorTotalBruto,
                        ValorTotalDosDescontos = fatura.ValorTotalDosDescontos,
                        ValorTotalLiquido = fatura.ValorTotalLiquido
                    }).ToList();
        }
    }
}
