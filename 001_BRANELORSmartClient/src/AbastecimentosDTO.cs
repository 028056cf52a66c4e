/*
 * Data shapes for the JSON exchanged with the BRANELORSmart sync endpoints, mapped by
 * Newtonsoft.Json through JsonProperty names. AbastecimentosResponseDTO is what the client
 * deserializes from replies: a list of abastecimento records with nested posto, veiculo,
 * combustivel and motorista objects, plus a status block. AbastecimentosPayloadDTO goes the other
 * way, carrying per-record status entries that are serialized into POST bodies. Every scalar is a
 * string, so numbers, dates and flags arrive as raw text and parsing is left to the caller.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace BRANELORSmartClient
{
    /// <summary>
    /// Holds a response and a payload side by side; with no JsonProperty attributes its members
    /// serialize under their C# property names.
    /// </summary>
    public class AbastecimentosEnvelopeDTO
    {
        public AbastecimentosResponseDTO AbastecimentosResponse { get; set; }

        public AbastecimentosPayloadDTO AbastecimentosPayload { get; set; }
    }

    public class AbastecimentosPayloadDTO
    {
        [JsonProperty("abastecimentos")]
        public List<AbastecimentoStatusDTO> Abastecimentos { get; set; }
    }

    /// <summary>
    /// One entry of a status update: the record Id, a Status taken from the StatusAbastecimento
    /// constants, and MotivoErro, which RemoveAbastecimentoDaFila fills with the caller's reason.
    /// </summary>
    public class AbastecimentoStatusDTO
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("motivo_erro")]
        public string MotivoErro { get; set; }
    }

    public class AbastecimentosResponseDTO
    {
        [JsonProperty("abastecimentos")]
        public List<AbastecimentoDTO> Abastecimentos { get; set; }

        /// <summary>
        /// RemoveAbastecimentoDaFila reads this block to decide whether the server accepted a
        /// change.
        /// </summary>
        [JsonProperty("status")]
        public StatusDTO Status { get; set; }
    }

    public class AbastecimentoDTO
    {
        /// <summary>
        /// Dates and times come as separate text fields (data_inicio with hora_inicio, data_fim
        /// with hora_fim); combining and parsing them is up to the consumer.
        /// </summary>
        [JsonProperty("data_inicio")]
        public string DataInicio { get; set; }

        [JsonProperty("sequencial")]
        public string Sequencial { get; set; }

        [JsonProperty("horimetro")]
        public string Horimetro { get; set; }

        [JsonProperty("posto")]
        public PostoDTO Posto { get; set; }

        [JsonProperty("data_fim")]
        public string DataFim { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("hora_fim")]
        public string HoraFim { get; set; }

        [JsonProperty("veiculo")]
        public VeiculoDTO Veiculo { get; set; }

        /// <summary>
        /// Both volume fields stay as text, so no decimal parsing or culture handling happens here.
        /// </summary>
        [JsonProperty("volume_fixed")]
        public string VolumeFixed { get; set; }

        [JsonProperty("combustivel")]
        public CombustivelDTO Combustivel { get; set; }

        [JsonProperty("hora_inicio")]
        public string HoraInicio { get; set; }

        [JsonProperty("volume")]
        public string Volume { get; set; }

        [JsonProperty("odometro")]
        public string Odometro { get; set; }

        [JsonProperty("motorista")]
        public MotoristaDTO Motorista { get; set; }

        [JsonProperty("chave_nfe")]
        public string ChaveNfe { get; set; }
    }

    public class PostoDTO
    {
        [JsonProperty("codigo")]
        public string Codigo { get; set; }

        [JsonProperty("nome")]
        public string Nome { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }
    }

    public class VeiculoDTO
    {
        [JsonProperty("codigo")]
        public string Codigo { get; set; }

        [JsonProperty("nome")]
        public string Nome { get; set; }

        /// <summary>
        /// The usa_ flags and the decimal-place count are strings too, so callers compare text
        /// rather than test a bool or int.
        /// </summary>
        [JsonProperty("usa_odometro")]
        public string UsaOdometro { get; set; }

        [JsonProperty("modelo")]
        public string Modelo { get; set; }

        [JsonProperty("usa_horimetro")]
        public string UsaHorimetro { get; set; }

        [JsonProperty("casas_decimais_horimetro")]
        public string CasasDecimaisHorimetro { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("placa")]
        public string Placa { get; set; }
    }

    public class CombustivelDTO
    {
        [JsonProperty("codigo")]
        public string Codigo { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("descricao")]
        public string Descricao { get; set; }
    }

    public class MotoristaDTO
    {
        [JsonProperty("codigo")]
        public string Codigo { get; set; }

        [JsonProperty("cpf")]
        public string Cpf { get; set; }

        [JsonProperty("nome")]
        public string Nome { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }
    }

    public class StatusDTO
    {
        /// <summary>
        /// Any value other than 001 makes RemoveAbastecimentoDaFila throw with this code and
        /// Mensagem.
        /// </summary>
        [JsonProperty("codigo")]
        public string Codigo { get; set; }

        [JsonProperty("mensagem")]
        public string Mensagem { get; set; }
    }
}
