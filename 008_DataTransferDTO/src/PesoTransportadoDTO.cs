namespace DataTransfer.DTO
{
    /// <summary>
    /// The weight an invoice carries, in whole kilograms, as printed on the transport documents.
    /// </summary>
    public class PesoTransportadoDTO
    {
        public class Peso
        {
            public int PesoBruto { get; set; }
            public int Tara { get; set; }
            public int PesoLiquido { get; set; }
        }
    }
}
