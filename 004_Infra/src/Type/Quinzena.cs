using System;

namespace Infra.Type
{
    /// <summary>
    /// Fortnight of a month: number 1 runs from day 1 to day 15, number 2 from day 16 to the last
    /// day of the month. Storage costs are calculated and charged by fortnight.
    /// </summary>
    public class Quinzena
    {
        public int Ano { get; set; }
        public int Mes { get; set; }
        public int Numero { get; set; }

        /// <summary>
        /// Used when a fortnight is read from JSON; the properties are set afterwards.
        /// </summary>
        public Quinzena()
        {
        }

        public Quinzena(int ano, int mes, int numero)
        {
            if (mes < 1 || mes > 12) throw new ArgumentOutOfRangeException(nameof(mes), "Mês inválido!");
            if (numero < 1 || numero > 2) throw new ArgumentOutOfRangeException(nameof(numero), "Número da quinzena inválido!");
            Ano = ano;
            Mes = mes;
            Numero = numero;
        }

        /// <summary>
        /// The fortnight that contains the date: day 15 is still in the first one.
        /// </summary>
        public Quinzena(DateTime data) : this(data.Year, data.Month, data.Day <= 15 ? 1 : 2)
        {
        }

        public DateTime DataInicial => new DateTime(Ano, Mes, Numero == 1 ? 1 : 16);

        /// <summary>
        /// The last day of the fortnight at 00:00; callers comparing with dates that carry a time
        /// compare dates only.
        /// </summary>
        public DateTime DataFinal => Numero == 1 ? new DateTime(Ano, Mes, 15) : new DateTime(Ano, Mes, DateTime.DaysInMonth(Ano, Mes));

        /// <summary>
        /// Year, month and number as one increasing integer (2023, March, second fortnight gives
        /// 2023032), so fortnights sort and compare as integers.
        /// </summary>
        public int ToInteger => Ano * 1000 + Mes * 10 + Numero;

        /// <summary>
        /// For messages, for example "2ª quinzena de 03/2023".
        /// </summary>
        public string Descricao => string.Format("{0}ª quinzena de {1:00}/{2:0000}", Numero, Mes, Ano);

        public Quinzena Clona()
        {
            return new Quinzena(Ano, Mes, Numero);
        }

        /// <summary>
        /// Moves this fortnight forward by the given number of fortnights (backward when
        /// negative), crossing months and years.
        /// </summary>
        public void Incrementa(int quinzenas)
        {
            int indice = (Ano * 12 + (Mes - 1)) * 2 + (Numero - 1) + quinzenas;
            Numero = indice % 2 + 1;
            int meses = indice / 2;
            Mes = meses % 12 + 1;
            Ano = meses / 12;
        }

        public bool MaiorQue(Quinzena outra)
        {
            return ToInteger > outra.ToInteger;
        }

        public bool MaiorOuIgualA(Quinzena outra)
        {
            return ToInteger >= outra.ToInteger;
        }
    }
}
