namespace DataTransfer.DTO
{
    /// <summary>
    /// One variety as its edit form shows and saves it; HasErrors tells the form that the save
    /// failed.
    /// </summary>
    public class EditaVariedadeDTO
    {
        public int IdVariedade { get; set; }
        public int IdCultura { get; set; }
        public string Nome { get; set; }
        public bool IsAtiva { get; set; }
        public int Ciclo { get; set; }
        public bool HasErrors { get; set; }
    }
}
