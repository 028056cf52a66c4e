using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The herd movements of a location in a period, headed by the opening balance, with the
    /// running balance of animals and weight after each one and the invoices behind them.
    /// </summary>
    public class MovimentosDeRebanhoDTO
    {
        public List<Movimento> Movimentos { get; set; }

        /// <summary>
        /// Works through the list in its order: each row's balance is the previous row's plus its
        /// entries and weight gain, less its exits.
        /// </summary>
        public void CalculaSaldos()
        {
            int animais = 0;
            decimal peso = 0;
            foreach (var movimento in Movimentos)
            {
                animais += (movimento.NumeroDeAnimaisEntrada ?? 0) - (movimento.NumeroDeAnimaisSaida ?? 0);
                peso += (movimento.PesoEntrada ?? 0) + (movimento.GanhoDePeso ?? 0) - (movimento.PesoSaida ?? 0);
                movimento.SaldoDeAnimais = animais;
                movimento.SaldoDePeso = peso;
            }
        }

        public class Movimento
        {
            public DateTime Data { get; set; }
            public int? IdMovimento { get; set; }
            public int IdLocal { get; set; }
            public string NomeDoLocal { get; set; }
            public int IdLote { get; set; }
            public string NumeroDoLote { get; set; }
            public int IdTipoDeMovimento { get; set; }
            public string Natureza { get; set; }
            public string NumeroDaGTA { get; set; }
            public int? IdEmpresaGTA { get; set; }
            public string NomeDaEmpresaGTA { get; set; }
            public string NumeroDocumento { get; set; }
            public int? IdTransferencia { get; set; }
            public int? IdPesagemVacinacao { get; set; }
            public int? NumeroDeAnimaisEntrada { get; set; }
            public int? NumeroDeAnimaisSaida { get; set; }
            public decimal? PesoEntrada { get; set; }
            public decimal? GanhoDePeso { get; set; }
            public decimal? PesoSaida { get; set; }
            public int SaldoDeAnimais { get; set; }
            public decimal SaldoDePeso { get; set; }
            public List<NotaFiscalVinculada> NotasDeFornecedores { get; set; }
            public List<NotaFiscalVinculada> NotasDeSaida { get; set; }
        }

        /// <summary>
        /// An invoice of the movement's company whose number is the movement's document: a
        /// supplier's for an entry, an outgoing one for an exit.
        /// </summary>
        public class NotaFiscalVinculada
        {
            public int? IdMovimento { get; set; }
            public int IdEmpresa { get; set; }
            public int IdLocal { get; set; }
            public DateTime Data { get; set; }
            public int? IdEmpresaGTA { get; set; }
            public int IdNota { get; set; }
            public string NumeroNotaFiscal { get; set; }
            public string SerieNotaFiscal { get; set; }
            public string NomeDoClienteFornecedor { get; set; }
            public decimal ValorLiquido { get; set; }
        }
    }
}
