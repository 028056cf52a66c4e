using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Settings of the Nuntec integration as the screen edits them: the server and its Basic
    /// credentials, whether the scheduled sync runs, the accounts the fill-ups are posted to and
    /// the checkpoint (the creation time of the last fill-up brought in).
    /// </summary>
    public class ParametrosDeIntegracaoNuntecDTO
    {
        public bool IsIntegracaoAtiva { get; set; }
        public string EnderecoDoServidor { get; set; }
        public string NomeDoUsuario { get; set; }
        public string Senha { get; set; }
        public int? IdContaContabilConsumo { get; set; }
        public int? IdCentroDeCustosConsumo { get; set; }
        public DateTime? DataEHoraDoUltimoAbastecimento { get; set; }
    }
}
