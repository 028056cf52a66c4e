namespace DataTransfer.DTO
{
    /// <summary>
    /// A service of the ISS list (LC 116), with its CNAE and municipal codes.
    /// </summary>
    public class ServicoISSDTO
    {
        public int Id { get; set; }
        public string Codigo { get; set; }
        public string CodigoCnae { get; set; }
        public string CodigoMunicipal { get; set; }
        public string Descricao { get; set; }
    }
}
