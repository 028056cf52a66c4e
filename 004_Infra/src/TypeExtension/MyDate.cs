using System;

namespace Infra.TypeExtension
{
    public static class MyDate
    {
        /// <summary>
        /// Dias corridos de uma data até a outra, sem contar as horas (negativo se a outra for
        /// anterior).
        /// </summary>
        public static int DiferencaEmDias(this DateTime inicio, DateTime fim)
        {
            return (fim.Date - inicio.Date).Days;
        }

        public static DateTime UltimoDiaDoMes(int mes, int ano)
        {
            return new DateTime(ano, mes, DateTime.DaysInMonth(ano, mes));
        }

        /// <summary>
        /// A mesma data e hora em UTC; uma data sem fuso informado é tomada como hora local.
        /// </summary>
        public static DateTime ToUtc(this DateTime data)
        {
            return data.ToUniversalTime();
        }

        public static DateTime? ToUtc(this DateTime? data)
        {
            return data?.ToUniversalTime();
        }
    }
}
