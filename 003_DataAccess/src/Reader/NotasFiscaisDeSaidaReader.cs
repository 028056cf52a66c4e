/*
 * Lists outgoing invoices with the names of their company, client and nature of operation. Four
 * optional filters narrow the list: a set of company ids, a set of client ids, an emission-date
 * window and an exact invoice number. The result is ordered by emission date, then id. The whole
 * filter runs as one database query that is projected straight into the flat Nota row.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>The outgoing notes list: the notes issued in the period, of the companies and clients asked for.</summary>
    public class NotasFiscaisDeSaidaReader : BasicReader
    {
        /// <summary>
        /// Flat result row: the invoice's own columns plus the company name, client name and
        /// nature-of-operation description taken from the joins.
        /// </summary>
        public class Nota
        {
            public int Id { get; set; }
            public int IdEmpresa { get; set; }
            public string Empresa { get; set; }
            public int IdCliente { get; set; }
            public string Cliente { get; set; }
            public string NaturezaDeOperacao { get; set; }
            public string NumeroNotaFiscal { get; set; }
            public string SerieNotaFiscal { get; set; }
            public System.DateTime DataDeEmissao { get; set; }
            public System.DateTime DataDeSaida { get; set; }
            public int TipoDeNotaFiscal { get; set; }
            public decimal ValorLiquido { get; set; }
            public string SituacaoNFe { get; set; }
            public string ChaveDeAcesso { get; set; }
        }

        /// <summary>
        /// Each id filter applies only when its IsFiltrar flag is set. If the flag is set but the
        /// list is null, the list becomes empty, so no invoice matches rather than every invoice.
        /// </summary>
        public List<Nota> ListaNotas(FiltroDeNotasFiscaisDeSaidaDTO filtro)
        {
            var idsEmpresas = filtro.IdsEmpresas ?? new List<int>();
            var idsClientes = filtro.IdsClientes ?? new List<int>();
            // With no period given, both date flags are false, so neither date bound is applied.
            var periodo = filtro.Periodo ?? new BasicPeriodoDTO { ConsiderarDataInicial = false, ConsiderarDataFinal = false };
            var considerarInicio = periodo.ConsiderarDataInicial;
            var considerarFim = periodo.ConsiderarDataFinal;
            var inicio = periodo.DataInicial.Date;
            // The end bound is exclusive: the day after DataFinal at midnight. For example, a
            // DataFinal of 10 March 15:30 gives 11 March 00:00, so every invoice issued at any
            // time on 10 March is included.
            var fim = periodo.DataFinal.Date.AddDays(1);
            // A blank or whitespace number means no number filter. Otherwise the trimmed text must
            // equal the stored number exactly.
            var numero = string.IsNullOrWhiteSpace(filtro.NumeroNotaFiscal) ? null : filtro.NumeroNotaFiscal.Trim();
            // These are inner joins, so an invoice without a matching company, client or
            // nature-of-operation row is left out. Ordering by Id after the date keeps invoices
            // with the same date in a stable order.
            return (from nota in Db.GetTable<NotaFiscalDeSaidaEntity>()
                    join empresa in Db.GetTable<EmpresaEntity>() on nota.IdEmpresa equals empresa.Id
                    join cliente in Db.GetTable<ClienteFornecedorEntity>() on nota.IdCliente equals cliente.Id
                    join natureza in Db.GetTable<NaturezaDeOperacaoEntity>() on nota.IdNaturezaDeOperacao equals natureza.Id
                    where (!filtro.IsFiltrarEmpresas || idsEmpresas.Contains(nota.IdEmpresa))
                          && (!filtro.IsFiltrarClientes || idsClientes.Contains(nota.IdCliente))
                          && (!considerarInicio || nota.DataDeEmissao >= inicio)
                          && (!considerarFim || nota.DataDeEmissao < fim)
                          && (numero == null || nota.NumeroNotaFiscal == numero)
                    orderby nota.DataDeEmissao, nota.Id
                    select new Nota
                    {
                        Id = nota.Id,
                        IdEmpresa = nota.IdEmpresa,
                        Empresa = empresa.Nome,
                        IdCliente = nota.IdCliente,
                        Cliente = cliente.Nome,
                        NaturezaDeOperacao = natureza.Descricao,
                        NumeroNotaFiscal = nota.NumeroNotaFiscal,
                        SerieNotaFiscal = nota.SerieNotaFiscal,
                        DataDeEmissao = nota.DataDeEmissao,
                        DataDeSaida = nota.DataDeSaida,
                        TipoDeNotaFiscal = nota.TipoDeNotaFiscal,
                        ValorLiquido = nota.ValorLiquido,
                        SituacaoNFe = nota.SituacaoNFe,
                        ChaveDeAcesso = nota.ChaveDeAcesso
                    }).ToList();
        }
    }
}
