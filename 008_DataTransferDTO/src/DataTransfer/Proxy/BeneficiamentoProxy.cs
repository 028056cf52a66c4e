/*
 * Plain mutable holder for one record's values, pairing referenced ids with display names plus a
 * date, lot number and quantity, with no logic or validation.
 */
using System;

namespace DataTransfer.Proxy
{
    public class BeneficiamentoProxy
    {
        public int Id { get; set; }
        public DateTime Data { get; set; }
        public int IdLocalDeArmazenagem { get; set; }
        public int IdItemDeEstoque { get; set; }
        public string NomeDoItemDeEstoque { get; set; }
        public string AbreviaturaDaUnidadeDeMedida { get; set; }
        public string NomeDoLocalDeArmazenagem { get; set; }
        public string NumeroDoLote { get; set; }
        /// <summary>
        /// Held as decimal, so fractional amounts keep exact base-ten values.
        /// </summary>
        public decimal Quantidade { get; set; }
    }
}
