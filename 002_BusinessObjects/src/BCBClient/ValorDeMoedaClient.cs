using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace BCBClient
{
    /// <summary>
    /// Client of Banco Central's PTAX rates service (the OData service "PTAX" of the Olinda portal,
    /// resource CotacaoMoedaPeriodo). The service's base address is the appSetting
    /// <see cref="ChaveDoEndereco"/>, e.g. https://olinda.bcb.gov.br/olinda/servico/PTAX/versao/v1/odata/.
    /// </summary>
    public class ValorDeMoedaClient
    {
        public const string ChaveDoEndereco = "EnderecoDoServicoPTAX";

        /// <summary>
        /// Days looked back for the last closing bulletin: the service publishes none on weekends and
        /// bank holidays.
        /// </summary>
        const int DiasDeBusca = 10;

        const string Fechamento = "Fechamento";

        static readonly string[] formatosDeDataHora = { "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss.ff", "yyyy-MM-dd HH:mm:ss.f", "yyyy-MM-dd HH:mm:ss" };

        readonly string endereco;

        public ValorDeMoedaClient()
        {
            endereco = ConfigurationManager.AppSettings[ChaveDoEndereco];
            if (string.IsNullOrWhiteSpace(endereco))
                throw new ConfigurationErrorsException("O endereço do serviço PTAX do Banco Central não foi configurado (appSetting " + ChaveDoEndereco + ").");
            if (!endereco.EndsWith("/"))
                endereco += "/";
        }

        public ValorDeMoedaDTO UltimaCotacaoEuro()
        {
            return ultimaCotacao("EUR");
        }

        public ValorDeMoedaDTO UltimaCotacaoLibraEsterlina()
        {
            return ultimaCotacao("GBP");
        }

        /// <summary>
        /// The latest closing bulletin of the currency in the last days, or null when the service
        /// published none.
        /// </summary>
        ValorDeMoedaDTO ultimaCotacao(string moeda)
        {
            var hoje = DateTime.Today;
            var url = string.Format(CultureInfo.InvariantCulture,
                "{0}CotacaoMoedaPeriodo(moeda=@moeda,dataInicial=@dataInicial,dataFinalCotacao=@dataFinalCotacao)" +
                "?@moeda='{1}'&@dataInicial='{2:MM-dd-yyyy}'&@dataFinalCotacao='{3:MM-dd-yyyy}'" +
                "&$format=json&$select=cotacaoCompra,cotacaoVenda,dataHoraCotacao,tipoBoletim",
                endereco, moeda, hoje.AddDays(-DiasDeBusca), hoje);

            JObject resposta;
            using (var cliente = new WebClient())
            {
                cliente.Encoding = Encoding.UTF8;
                cliente.Headers[HttpRequestHeader.Accept] = "application/json";
                var texto = cliente.DownloadString(url);
                using (var leitor = new JsonTextReader(new StringReader(texto)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                    resposta = JObject.Load(leitor);
            }

            var boletins = resposta["value"] as JArray;
            if (boletins == null)
                throw new InvalidDataException("Resposta do serviço PTAX sem a lista de cotações: " + resposta.ToString(Formatting.None));

            // The closing bulletin is the day's official rate; its date (without the hour) is the
            // rate's date.
            var ultimo = boletins
                .Where(b => (string)b["tipoBoletim"] == Fechamento)
                .Select(b => new
                {
                    DataHora = DateTime.ParseExact((string)b["dataHoraCotacao"], formatosDeDataHora, CultureInfo.InvariantCulture, DateTimeStyles.None),
                    Compra = (decimal)b["cotacaoCompra"],
                    Venda = (decimal)b["cotacaoVenda"]
                })
                .OrderByDescending(b => b.DataHora)
                .FirstOrDefault();

            if (ultimo == null)
                return null;

            return new ValorDeMoedaDTO
            {
                Data = ultimo.DataHora.Date,
                ValorCompra = ultimo.Compra,
                ValorVenda = ultimo.Venda
            };
        }
    }
}
