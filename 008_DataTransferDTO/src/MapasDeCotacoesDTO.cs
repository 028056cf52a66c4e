using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The quotation maps by year and month (the tree), and a map as the lists show it.
    /// </summary>
    public class MapasDeCotacoesDTO
    {
        public class Ano
        {
            public int Numero { get; set; }
            public List<Mes> Meses { get; set; } = new List<Mes>();
        }

        public class Mes
        {
            public int Numero { get; set; }
            public int NumeroDeMapas { get; set; }
        }

        public class Mapa
        {
            public int Id { get; set; }
            public int IdEmpresa { get; set; }
            public DateTime Data { get; set; }
            public string Descricao { get; set; }
            public int NumeroDeFornecedores { get; set; }
            public int NumeroDeItens { get; set; }
        }
    }
}
