using System;
using System.Collections.Generic;

namespace Domain.Vendas
{
    /// <summary>
    /// A grain sale contract as the invoices see it: its kind and price per Kg, where weight and
    /// grading are taken (Criterio: at the origin, the shipped loads count; at the destination,
    /// the confirmed deliveries count) and the loads apportioned to it so far.
    /// </summary>
    public class ContratoDeVendaDeGraosBO : BasicBO
    {
        public const string CriterioNaOrigem = "ORIGEM";
        public const string CriterioNoDestino = "DESTINO";

        public string Numero { get; set; }

        public string NumeroDoContratoDoCliente { get; set; }

        public string Criterio { get; set; }

        public string Tipo { get; set; }

        public decimal PrecoPorKg { get; set; }

        /// <summary>
        /// The quantity negotiated (Kg) and the contract's gross value.
        /// </summary>
        public decimal VolumeNegociado { get; set; }

        public decimal ValorTotalBruto { get; set; }

        /// <summary>
        /// The instalments agreed in the contract, by date, each with the quantity it pays for.
        /// </summary>
        public List<Parcela> Parcelas { get; } = new List<Parcela>();

        public bool IsPesoEClassificacaoNaOrigem => string.Equals(Criterio?.Trim(), CriterioNaOrigem, StringComparison.OrdinalIgnoreCase);

        public bool IsPesoEClassificacaoNoDestino => string.Equals(Criterio?.Trim(), CriterioNoDestino, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The shipped loads: each invoice item apportioned to the contract, with the invoice as
        /// its document and the apportioned quantity.
        /// </summary>
        public List<Carga> CargasExpedidas { get; } = new List<Carga>();

        /// <summary>
        /// The confirmed loads: each confirmed delivery apportioned to the contract, with the
        /// delivered invoice as its document and the apportioned quantity.
        /// </summary>
        public List<Carga> CargasConfirmadas { get; } = new List<Carga>();

        public class Parcela
        {
            public DateTime Data { get; set; }

            public decimal Quantidade { get; set; }
        }

        public class Carga
        {
            public string TipoDeDocumento { get; set; }

            public int IdDocumento { get; set; }

            public decimal Quantidade { get; set; }
        }
    }
}
