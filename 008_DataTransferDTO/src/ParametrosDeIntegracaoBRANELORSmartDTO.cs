namespace DataTransfer.DTO
{
    /// <summary>
    /// Settings of the BRANELORSmart integration as the screen edits them.
    /// </summary>
    public class ParametrosDeIntegracaoBRANELORSmartDTO
    {
        public string EnderecoDoServidor { get; set; }
        public string Token { get; set; }
    }
}
