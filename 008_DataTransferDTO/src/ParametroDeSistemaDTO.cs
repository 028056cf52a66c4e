namespace DataTransfer.DTO
{
    /// <summary>
    /// A system parameter as the screens show and edit it.
    /// </summary>
    public class ParametroDeSistemaDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }
        public string Valor { get; set; }
        public bool Protegido { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
