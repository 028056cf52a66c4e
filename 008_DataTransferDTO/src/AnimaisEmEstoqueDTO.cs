namespace DataTransfer.DTO
{
    /// <summary>
    /// The animals a lot holds at a date: those that entered less those that left, and their
    /// weight (entries and weight gains less exits).
    /// </summary>
    public class AnimaisEmEstoqueDTO
    {
        public int IdLocal { get; set; }
        public string NomeDoLocal { get; set; }
        public int IdLote { get; set; }
        public string NumeroDoLote { get; set; }
        public int NumeroDeAnimais { get; set; }
        public decimal Peso { get; set; }
    }
}
