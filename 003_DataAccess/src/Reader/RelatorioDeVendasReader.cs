/*
 * Lists sold invoice items for a date range as flat Venda rows, built by one joined query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    /// <summary>
    /// The sales report: one line per item of the outgoing (sale) notes that left in the period,
    /// cancelled notes aside.
    /// </summary>
    public class RelatorioDeVendasReader : BasicReader
    {
        /// <summary>
        /// One row per invoice item: the invoice fields repeat on each of its items, and company,
        /// customer and nature travel as text, not ids.
        /// </summary>
        public class Venda
        {
            public int IdNota { get; set; }
            public DateTime DataDeSaida { get; set; }
            public string NumeroNotaFiscal { get; set; }
            public string SerieNotaFiscal { get; set; }
            public string Empresa { get; set; }
            public string Cliente { get; set; }
            public string NaturezaDeOperacao { get; set; }
            public string Especificacoes { get; set; }
            public decimal Quantidade { get; set; }
            public decimal ValorUnitario { get; set; }
            public decimal ValorLiquido { get; set; }
        }

        public List<Venda> Consulta(DateTime dataInicial, DateTime dataFinal)
        {
            // The range is half-open on whole days: a dataFinal of the 31st at 14:00 becomes the
            // 1st at midnight, so every sale on the 31st counts.
            var inicio = dataInicial.Date;
            var fim = dataFinal.Date.AddDays(1);
            // Only notes whose TipoDeNotaFiscal is 1 are read. The explicit null test keeps notes
            // with no NFe status, which the inequality alone could drop under SQL null comparison.
            // Sorting by note id and then item id keeps each note's items together and in order.
            return (from nota in Db.GetTable<NotaFiscalDeSaidaEntity>()
                    join item in Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>() on nota.Id equals item.IdNota
                    join empresa in Db.GetTable<EmpresaEntity>() on nota.IdEmpresa equals empresa.Id
                    join cliente in Db.GetTable<ClienteFornecedorEntity>() on nota.IdCliente equals cliente.Id
                    join natureza in Db.GetTable<NaturezaDeOperacaoEntity>() on nota.IdNaturezaDeOperacao equals natureza.Id
                    where nota.TipoDeNotaFiscal == 1 && nota.DataDeSaida >= inicio && nota.DataDeSaida < fim
                          && (nota.SituacaoNFe == null || nota.SituacaoNFe != "Cancelada")
                    orderby nota.DataDeSaida, nota.Id, item.Id
                    select new Venda
                    {
                        // NaturezaDeOperacao takes the nature's Descricao field.
                        IdNota = nota.Id,
                        DataDeSaida = nota.DataDeSaida,
                        NumeroNotaFiscal = nota.NumeroNotaFiscal,
                        SerieNotaFiscal = nota.SerieNotaFiscal,
                        Empresa = empresa.Nome,
                        Cliente = cliente.Nome,
                        NaturezaDeOperacao = natureza.Descricao,
                        Especificacoes = item.Especificacoes,
                        Quantidade = item.Quantidade,
                        ValorUnitario = item.ValorUnitario,
                        ValorLiquido = item.ValorLiquido
                    }).ToList();
        }
    }
}
