namespace DataTransfer.DTO
{
    /// <summary>
    /// A phase of a crop's cycle (e.g. sowing, growth, harvest), in the order of Sequencia.
    /// </summary>
    public class FaseDeCulturaDTO
    {
        public int Id { get; set; }
        public int IdCultura { get; set; }
        public string NomeDaCultura { get; set; }
        public int Sequencia { get; set; }
        public string Nome { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
