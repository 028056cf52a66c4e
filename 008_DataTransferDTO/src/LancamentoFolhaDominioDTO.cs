/*
 * Payroll posting of a debit and credit account code, description and amount, with the date held
 * as separate day, month and year parts.
 */
using System;

namespace DataTransfer.DTO
{
    public class LancamentoFolhaDominioDTO
    {
        public int Dia { get; set; }
        public int Mes { get; set; }
        public int Ano { get; set; }

        /// <summary>
        /// Built again on every read; a part set that isn't a real date, such as Dia 31 and Mes 2,
        /// makes the constructor throw and returns today's date instead.
        /// </summary>
        public DateTime Data
        {
            get
            {
                try
                {
                    return new DateTime(Ano, Mes, Dia);
                }
                catch
                {
                    return DateTime.Today;
                }
            }
        }

        public int CodigoContaDebito { get; set; }
        public int CodigoContaCredito { get; set; }
        public string Historico { get; set; }
        public decimal Valor { get; set; }
    }
}
