namespace DataTransfer.DTO
{
    /// <summary>
    /// A crop variety as edited by the client; Id 0 means a new variety.
    /// </summary>
    public class VariedadeDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public int IdCultura { get; set; }
        public bool Ativo { get; set; }
        public int Ciclo { get; set; }
        public string Cor { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
