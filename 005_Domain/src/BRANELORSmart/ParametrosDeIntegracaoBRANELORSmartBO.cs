using System;
using DataTransfer.DTO;
using Newtonsoft.Json;

namespace Domain.BRANELORSmart
{
    /// <summary>
    /// Address and bearer token of the BRANELORSmart server. They are kept as JSON in the system
    /// parameter INTEGRACAO_CTASMART; only the members marked JsonProperty go into that text (the
    /// base members, the repository among them, stay out of it).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ParametrosDeIntegracaoBRANELORSmartBO : BasicBO
    {
        private string enderecoDoServidor;

        [JsonProperty]
        public string EnderecoDoServidor
        {
            get
            {
                return enderecoDoServidor;
            }
            set
            {
                if (String.Equals(enderecoDoServidor, value, StringComparison.Ordinal))
                    return;
                enderecoDoServidor = value;
                NotifyPropertyChanged(nameof(EnderecoDoServidor));
            }
        }

        private string token;

        [JsonProperty]
        public string Token
        {
            get
            {
                return token;
            }
            set
            {
                if (String.Equals(token, value, StringComparison.Ordinal))
                    return;
                token = value;
                NotifyPropertyChanged(nameof(Token));
            }
        }

        public ParametrosDeIntegracaoBRANELORSmartDTO GeraDTO()
        {
            return new ParametrosDeIntegracaoBRANELORSmartDTO
            {
                EnderecoDoServidor = EnderecoDoServidor,
                Token = Token
            };
        }

        /// <summary>
        /// Takes the values of the screen; blanks around the address and the token are dropped.
        /// </summary>
        public void Atualiza(ParametrosDeIntegracaoBRANELORSmartDTO dto)
        {
            EnderecoDoServidor = dto.EnderecoDoServidor?.Trim();
            Token = dto.Token?.Trim();
        }
    }
}
