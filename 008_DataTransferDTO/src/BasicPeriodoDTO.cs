using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Período de um filtro. ConsiderarDataInicial/ConsiderarDataFinal dizem se cada limite
    /// filtra; um período informado considera os dois limites até que se diga o contrário.
    /// </summary>
    public class BasicPeriodoDTO
    {
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public bool ConsiderarDataInicial { get; set; } = true;
        public bool ConsiderarDataFinal { get; set; } = true;

        public BasicPeriodoDTO()
        {
        }

        public BasicPeriodoDTO(DateTime dataInicial, DateTime dataFinal)
        {
            DataInicial = dataInicial;
            DataFinal = dataFinal;
        }

        public BasicPeriodoDTO Clone()
        {
            return new BasicPeriodoDTO(DataInicial, DataFinal)
            {
                ConsiderarDataInicial = ConsiderarDataInicial,
                ConsiderarDataFinal = ConsiderarDataFinal
            };
        }
    }
}
