namespace DataTransfer.DTO
{
    /// <summary>
    /// The subject and body of an e-mail of one kind (Tipo), for one company or for all.
    /// </summary>
    public class ModeloDeEmailDTO
    {
        public int Id { get; set; }
        public string Tipo { get; set; }
        public int? IdEmpresa { get; set; }
        public string Assunto { get; set; }
        public string Corpo { get; set; }
    }
}
