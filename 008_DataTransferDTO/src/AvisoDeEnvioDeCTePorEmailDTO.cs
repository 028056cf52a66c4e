namespace DataTransfer.DTO
{
    /// <summary>
    /// The client e-mailed the CT-e.
    /// </summary>
    public class AvisoDeEnvioDeCTePorEmailDTO
    {
        public int IdCTe { get; set; }
        public string Email { get; set; }
    }
}
