namespace DataTransfer.DTO
{
    /// <summary>
    /// An outgoing e-mail account: SMTP server, port, credentials and reply address.
    /// </summary>
    public class ContaDeEmailDTO
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
        public string ServidorSMTP { get; set; }
        public int Porta { get; set; }
        public string Dominio { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public bool IsSslHabilitado { get; set; }
        public string Token { get; set; }
        public string EmailParaResposta { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
