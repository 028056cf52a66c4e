using System;
using DataTransfer.DTO;
using Newtonsoft.Json;

namespace Domain.Nuntec
{
    /// <summary>
    /// Settings of the Nuntec integration: the server (EnderecoDoServidor, answering fuelings.xml)
    /// with its Basic credentials, whether the scheduled sync runs, the account and cost centre the
    /// fill-ups are posted to, and the checkpoint: the creation time of the last fill-up brought in.
    /// They are kept as JSON in the system parameter INTEGRACAO_NUNTEC; only the members marked
    /// JsonProperty go into that text.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ParametrosDeIntegracaoNuntecBO : BasicBO
    {
        [JsonProperty]
        public bool IsIntegracaoAtiva { get; set; }

        [JsonProperty]
        public string EnderecoDoServidor { get; set; }

        [JsonProperty]
        public string NomeDoUsuario { get; set; }

        [JsonProperty]
        public string Senha { get; set; }

        [JsonProperty]
        public int? IdContaContabilConsumo { get; set; }

        [JsonProperty]
        public int? IdCentroDeCustosConsumo { get; set; }

        [JsonProperty]
        public DateTime? DataEHoraDoUltimoAbastecimento { get; set; }

        public ParametrosDeIntegracaoNuntecDTO GeraDTO()
        {
            return new ParametrosDeIntegracaoNuntecDTO
            {
                IsIntegracaoAtiva = IsIntegracaoAtiva,
                EnderecoDoServidor = EnderecoDoServidor,
                NomeDoUsuario = NomeDoUsuario,
                Senha = Senha,
                IdContaContabilConsumo = IdContaContabilConsumo,
                IdCentroDeCustosConsumo = IdCentroDeCustosConsumo,
                DataEHoraDoUltimoAbastecimento = DataEHoraDoUltimoAbastecimento
            };
        }

        /// <summary>
        /// Takes the values of the screen (blanks around the texts dropped). The checkpoint is the
        /// sync's own: the screen sets it only to restart the sync from another time.
        /// </summary>
        public void Atualiza(ParametrosDeIntegracaoNuntecDTO dto)
        {
            IsIntegracaoAtiva = dto.IsIntegracaoAtiva;
            EnderecoDoServidor = dto.EnderecoDoServidor?.Trim();
            NomeDoUsuario = dto.NomeDoUsuario?.Trim();
            Senha = dto.Senha;
            IdContaContabilConsumo = dto.IdContaContabilConsumo;
            IdCentroDeCustosConsumo = dto.IdCentroDeCustosConsumo;
            DataEHoraDoUltimoAbastecimento = dto.DataEHoraDoUltimoAbastecimento;
        }
    }
}
