/*
 * One day's buying and selling rate of a currency; Atualiza checks a DTO and copies it into four
 * properties whose setters notify only on real changes.
 */
using System;
using DataTransfer.DTO;

namespace Domain.Financeiro
{
    /// <summary>
    /// The rate of a foreign currency in reais on one date, buying and selling.
    /// </summary>
    public class ValorDeMoedaBO : BasicBO
    {
        private int idMoeda;

        public int IdMoeda
        {
            get
            {
                return idMoeda;
            }
            set
            {
                if (idMoeda == value)
                    return;
                idMoeda = value;
                NotifyPropertyChanged(nameof(IdMoeda));
            }
        }

        private DateTime data;

        public DateTime Data
        {
            get
            {
                return data;
            }
            set
            {
                // DateTime.Equals compares ticks only, so the same instant with a different Kind
                // counts as equal and is not notified.
                if (DateTime.Equals(data, value))
                    return;
                data = value;
                NotifyPropertyChanged(nameof(Data));
            }
        }

        private decimal valorCompra;

        public decimal ValorCompra
        {
            get
            {
                return valorCompra;
            }
            set
            {
                // Decimal equality is by value, so setting 5.00 over 5.0 counts as equal and does
                // not notify.
                if (valorCompra == value)
                    return;
                valorCompra = value;
                NotifyPropertyChanged(nameof(ValorCompra));
            }
        }

        private decimal valorVenda;

        public decimal ValorVenda
        {
            get
            {
                return valorVenda;
            }
            set
            {
                if (valorVenda == value)
                    return;
                valorVenda = value;
                NotifyPropertyChanged(nameof(ValorVenda));
            }
        }

        /// <summary>
        /// Takes the currency, date and rates of the DTO; the date is kept without its hour, one
        /// rate per currency and day.
        /// </summary>
        public void Atualiza(ValorDeMoedaDTO dto)
        {
            // The check runs before any assignment, so a rejected DTO leaves every property
            // untouched; a zero or negative buying or selling rate is refused.
            if (dto.ValorCompra <= 0M || dto.ValorVenda <= 0M)
                throw new ArgumentException("A cotação da moeda deve ser maior que zero.");
            IdMoeda = dto.IdMoeda;
            // Dropping the time means a rate taken at 14:30 and one taken at 09:00 on the same day
            // get the same Data, midnight of that day.
            Data = dto.Data.Date;
            ValorCompra = dto.ValorCompra;
            ValorVenda = dto.ValorVenda;
        }
    }
}
