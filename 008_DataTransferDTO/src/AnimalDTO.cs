using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// An animal of the herd with its lot and location and its last weighing.
    /// </summary>
    public class AnimalDTO
    {
        public int Id { get; set; }
        public string Codigo { get; set; }
        public int IdLote { get; set; }
        public string NumeroDoLote { get; set; }
        public int IdLocal { get; set; }
        public string NomeDoLocal { get; set; }
        public string Raca { get; set; }
        public string Sexo { get; set; }
        public DateTime? DataDeNascimento { get; set; }
        public DateTime? DataDoUltimoPeso { get; set; }
        public decimal? UltimoPeso { get; set; }
    }

    /// <summary>
    /// The animals of a livestock location (or of one lot; 0 means all) weighed in a period.
    /// </summary>
    public class FiltroDeDesempenhoPorAnimalDTO
    {
        public int IdLocal { get; set; }
        public int IdLote { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
    }

    /// <summary>
    /// The weight gain of an animal between its first and last weighings of the period, in total
    /// and per day.
    /// </summary>
    public class DesempenhoPorAnimalDTO
    {
        public int IdAnimal { get; set; }
        public string Codigo { get; set; }
        public string NumeroDoLote { get; set; }
        public DateTime DataInicial { get; set; }
        public decimal PesoInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public decimal PesoFinal { get; set; }
        public int Dias { get; set; }
        public decimal GanhoDePeso { get; set; }
        public decimal GanhoMedioDiario { get; set; }
    }

    /// <summary>
    /// The feed costs of an animal: each consumption of its lot shared among the animals the lot
    /// held that day.
    /// </summary>
    public class CustosDeAnimalDTO
    {
        public int IdAnimal { get; set; }
        public string Codigo { get; set; }
        public List<Custo> Custos { get; set; } = new List<Custo>();
        public decimal ValorTotal { get; set; }

        public class Custo
        {
            public int IdConsumo { get; set; }
            public DateTime Data { get; set; }
            public string NomeDoItemDeEstoque { get; set; }
            public decimal ValorDoLote { get; set; }
            public int NumeroDeAnimaisDoLote { get; set; }
            public decimal Valor { get; set; }
        }
    }
}
