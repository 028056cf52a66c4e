/*
 * QueryFretes turns each outgoing note into one Frete row whose value is the sum of its items'
 * freight. It keeps only notes with a positive sum that are not cancelled. The two ListaFretes
 * overloads then filter those rows by settlement state or by note ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    /// <summary>
    /// The freights of the sales: each outgoing note carried by a carrier with freight on its
    /// items; settled once the carrier's freight has a settlement date (DataDeLiquidacaoDoFrete).
    /// </summary>
    public class FretesDeVendasReader : BasicReader
    {
        /// <summary>
        /// One row per note with freight. IsLiquidado is computed in memory from DataDeLiquidacao
        /// and is never queried.
        /// </summary>
        public class Frete
        {
            public int IdNota { get; set; }
            public int IdEmpresa { get; set; }
            public string NumeroNotaFiscal { get; set; }
            public string SerieNotaFiscal { get; set; }
            public DateTime DataDeSaida { get; set; }
            public int IdCliente { get; set; }
            public string Cliente { get; set; }
            public int IdTransportadora { get; set; }
            public string Transportadora { get; set; }
            public string PlacaDoVeiculo { get; set; }
            public decimal ValorDoFrete { get; set; }
            public DateTime? DataDeLiquidacao { get; set; }
            public bool IsLiquidado => DataDeLiquidacao.HasValue;
        }

        private IQueryable<Frete> QueryFretes
        {
            get
            {
                // The client/supplier table is joined twice, once as carrier and once as customer,
                // and inner joins drop notes missing either. Casting to decimal? makes Sum return
                // null for a note with no items, and ?? 0 turns that into 0, which the where
                // clause then excludes. For items with freight 30 and 20, the note's value is 50.
                // Notes whose SituacaoNFe is null are kept.
                return from nota in Db.GetTable<NotaFiscalDeSaidaEntity>()
                       join transportadora in Db.GetTable<ClienteFornecedorEntity>() on nota.IdTransportadora equals transportadora.Id
                       join cliente in Db.GetTable<ClienteFornecedorEntity>() on nota.IdCliente equals cliente.Id
                       let valor = Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>().Where(i => i.IdNota == nota.Id).Sum(i => (decimal?)i.ValorFrete) ?? 0
                       where valor > 0 && (nota.SituacaoNFe == null || nota.SituacaoNFe != "Cancelada")
                       orderby nota.DataDeSaida, nota.Id
                       select new Frete
                       {
                           IdNota = nota.Id,
                           IdEmpresa = nota.IdEmpresa,
                           NumeroNotaFiscal = nota.NumeroNotaFiscal,
                           SerieNotaFiscal = nota.SerieNotaFiscal,
                           DataDeSaida = nota.DataDeSaida,
                           IdCliente = nota.IdCliente,
                           Cliente = cliente.Nome,
                           IdTransportadora = transportadora.Id,
                           Transportadora = transportadora.Nome,
                           PlacaDoVeiculo = nota.PlacaDoVeiculo,
                           ValorDoFrete = valor,
                           DataDeLiquidacao = nota.DataDeLiquidacaoDoFrete
                       };
            }
        }

        public List<Frete> ListaFretes(bool incluirFretesALiquidar, bool incluirFretesLiquidados)
        {
            // Both flags false returns nothing, and both true returns every freight row.
            return QueryFretes.Where(f => (incluirFretesALiquidar && f.DataDeLiquidacao == null) || (incluirFretesLiquidados && f.DataDeLiquidacao != null)).ToList();
        }

        public List<Frete> ListaFretes(IEnumerable<int> idsDasNotas)
        {
            // A null argument becomes an empty list. Distinct removes repeated ids before the
            // Contains check.
            var ids = (idsDasNotas ?? Enumerable.Empty<int>()).Distinct().ToList();
            return QueryFretes.Where(f => ids.Contains(f.IdNota)).ToList();
        }
    }
}
