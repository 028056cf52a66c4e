using System;

namespace Domain.ContabilidadeGerencial
{
    /// <summary>
    /// Agricultural year: the twelve months from DataInicial to DataFinal, both days included,
    /// shown as AnoFormatado ("2023/2024", or "2024" when it starts in January). Entries, invoices
    /// and contracts are assigned to one.
    /// </summary>
    public class AnoAgricolaBO : BasicBO
    {
        private string anoFormatado;
        private DateTime dataInicial;
        private DateTime dataFinal;

        public string AnoFormatado
        {
            get { return anoFormatado; }
            set
            {
                if (string.Equals(anoFormatado, value)) return;
                anoFormatado = value;
                OnPropertyChanged(nameof(AnoFormatado));
            }
        }

        public DateTime DataInicial
        {
            get { return dataInicial; }
            set
            {
                if (dataInicial == value) return;
                dataInicial = value;
                OnPropertyChanged(nameof(DataInicial));
            }
        }

        public DateTime DataFinal
        {
            get { return dataFinal; }
            set
            {
                if (dataFinal == value) return;
                dataFinal = value;
                OnPropertyChanged(nameof(DataFinal));
            }
        }

        /// <summary>
        /// True when the date, taken without its time, falls inside the year.
        /// </summary>
        public bool Contem(DateTime data)
        {
            return data.Date >= DataInicial.Date && data.Date <= DataFinal.Date;
        }

        /// <summary>
        /// The year that contains the date when years start on the first day of mesInicial (1 to
        /// 12; any other value is taken as January). For example, with mesInicial 7 the date
        /// 2024-03-10 gives 2023-07-01 to 2024-06-30, "2023/2024".
        /// </summary>
        public static AnoAgricolaBO CriaPara(DateTime data, int mesInicial)
        {
            if (mesInicial < 1 || mesInicial > 12) mesInicial = 1;
            int anoInicial = data.Month >= mesInicial ? data.Year : data.Year - 1;
            DateTime inicio = new DateTime(anoInicial, mesInicial, 1);
            DateTime fim = inicio.AddYears(1).AddDays(-1);
            return new AnoAgricolaBO
            {
                DataInicial = inicio,
                DataFinal = fim,
                AnoFormatado = inicio.Year == fim.Year ? inicio.Year.ToString() : string.Format("{0}/{1}", inicio.Year, fim.Year)
            };
        }
    }
}
