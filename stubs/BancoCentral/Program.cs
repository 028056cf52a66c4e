// Stand-in for Banco Central do Brasil's PTAX rates service (the OData service "PTAX" of the
// Olinda portal, https://olinda.bcb.gov.br/olinda/servico/PTAX/versao/v1/odata/), which the
// product's BCBClient (002_BusinessObjects/src/BCBClient) calls. The real service cannot be reached
// here; this small HTTP server on 127.0.0.1 answers the one resource the client asks for, in the
// service's format:
//   GET .../CotacaoMoedaPeriodo(moeda=@moeda,dataInicial=@dataInicial,dataFinalCotacao=@dataFinalCotacao)
//       ?@moeda='EUR'&@dataInicial='MM-dd-yyyy'&@dataFinalCotacao='MM-dd-yyyy'&$format=json[&$select=a,b,...]
//   -> {"@odata.context":"...","value":[{"paridadeCompra","paridadeVenda","cotacaoCompra","cotacaoVenda",
//       "dataHoraCotacao":"yyyy-MM-dd HH:mm:ss.fff","tipoBoletim"}, ...]}
//   the bulletins of the currency published from the first day to the last (both included), oldest first.
//
// Usage: mono BancoCentralStandIn.exe <port> <cotacoes.json>
// The data file holds, for each currency code, its bulletins in the service's item format:
//   {"EUR":[{"paridadeCompra":1.17,"paridadeVenda":1.17,"cotacaoCompra":6.3,"cotacaoVenda":6.31,
//            "dataHoraCotacao":"2026-12-11 13:06:29.734","tipoBoletim":"Fechamento"}, ...], "GBP":[...]}
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BancoCentralStandIn
{
    /// <summary>
    /// Reads each currency's bulletins from the data file, keeping numbers as decimals and date
    /// strings as written, and sorts each list by its parsed time. It then answers GET requests one
    /// at a time in a single loop. atende takes the resource call from the last path segment and
    /// resolves each @ alias from the query string to a quoted literal. It returns the bulletins
    /// whose calendar day lies in the range, with only the $select fields, and gives an OData-style
    /// error body otherwise.
    /// </summary>
    static class Program
    {
        const string Recurso = "CotacaoMoedaPeriodo";
        static readonly string[] campos = { "paridadeCompra", "paridadeVenda", "cotacaoCompra", "cotacaoVenda", "dataHoraCotacao", "tipoBoletim" };
        static readonly string[] formatosDeDataHora = { "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss.ff", "yyyy-MM-dd HH:mm:ss.f", "yyyy-MM-dd HH:mm:ss" };
        static readonly string[] opcoesAceitas = { "$format", "$select" };

        // The bulletins of each currency, as loaded, with their date and time read.
        static readonly Dictionary<string, List<Tuple<DateTime, JObject>>> boletinsPorMoeda = new Dictionary<string, List<Tuple<DateTime, JObject>>>();
        static string contexto;

        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("uso: BancoCentralStandIn.exe <porta> <cotacoes.json>");
                return 2;
            }

            var porta = int.Parse(args[0], CultureInfo.InvariantCulture);
            JObject arquivo;
            using (var leitor = new JsonTextReader(new StreamReader(args[1], Encoding.UTF8)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                arquivo = JObject.Load(leitor);

            foreach (var moeda in arquivo.Properties())
            {
                var boletins = new List<Tuple<DateTime, JObject>>();
                foreach (JObject boletim in (JArray)moeda.Value)
                {
                    DateTime dataHora;
                    if (!DateTime.TryParseExact((string)boletim["dataHoraCotacao"], formatosDeDataHora, CultureInfo.InvariantCulture, DateTimeStyles.None, out dataHora))
                        throw new InvalidDataException("Boletim de " + moeda.Name + " sem dataHoraCotacao (yyyy-MM-dd HH:mm:ss.fff): " + boletim.ToString(Formatting.None));
                    boletins.Add(Tuple.Create(dataHora, boletim));
                }
                boletinsPorMoeda[moeda.Name.ToUpperInvariant()] = boletins.OrderBy(b => b.Item1).ToList();
            }

            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", porta));
            listener.Start();
            contexto = string.Format("http://127.0.0.1:{0}/olinda/servico/PTAX/versao/v1/odata$metadata#_CotacaoMoedaPeriodo", porta);
            Console.WriteLine("Banco Central stand-in: http://127.0.0.1:{0}/ ({1} moeda(s))", porta, boletinsPorMoeda.Count);
            Console.Out.Flush();

            while (true)
            {
                var requisicao = listener.GetContext();
                try
                {
                    atende(requisicao);
                }
                catch (Exception ex)
                {
                    responde(requisicao.Response, 500, erro(ex.Message));
                }
            }
        }

        static void atende(HttpListenerContext requisicao)
        {
            var request = requisicao.Request;
            // The resource and its parameters are the last segment of the path, as the client
            // sends it: CotacaoMoedaPeriodo(moeda=@moeda,dataInicial=...,dataFinalCotacao=...).
            var caminho = Uri.UnescapeDataString(request.Url.AbsolutePath);
            var segmento = caminho.Substring(caminho.LastIndexOf('/') + 1);
            var chamada = Regex.Match(segmento, @"^(\w+)\((.*)\)$");

            if (request.HttpMethod != "GET" || !chamada.Success || chamada.Groups[1].Value != Recurso)
            {
                responde(requisicao.Response, 404, erro("Recurso desconhecido: " + request.HttpMethod + " " + segmento));
                return;
            }

            // Only $format and $select are accepted here, and any other system query option gets
            // 400. An OData service such as PTAX also accepts options like $top, $filter and
            // $orderby.
            var opcoes = request.QueryString.AllKeys.Where(k => k != null && k.StartsWith("$")).ToList();
            var naoAceitas = opcoes.Where(o => !opcoesAceitas.Contains(o)).ToList();
            if (naoAceitas.Any())
            {
                responde(requisicao.Response, 400, erro("Opção não suportada: " + string.Join(", ", naoAceitas)));
                return;
            }
            if (request.QueryString["$format"] != "json")
            {
                responde(requisicao.Response, 400, erro("Formato não suportado: informe $format=json."));
                return;
            }

            var parametros = new Dictionary<string, string>();
            foreach (var parte in chamada.Groups[2].Value.Split(','))
            {
                var nomeEValor = parte.Split(new[] { '=' }, 2);
                if (nomeEValor.Length != 2)
                {
                    responde(requisicao.Response, 400, erro("Parâmetro mal formado: " + parte));
                    return;
                }
                var valor = nomeEValor[1].Trim();
                // A parameter is a literal ('EUR') or an alias (@moeda) given in the query string.
                if (valor.StartsWith("@"))
                    valor = request.QueryString[valor];
                parametros[nomeEValor[0].Trim()] = literal(valor);
            }

            string moeda;
            DateTime dataInicial, dataFinal;
            if (!parametros.TryGetValue("moeda", out moeda) || moeda == null || !Regex.IsMatch(moeda, "^[A-Za-z]{3}$"))
            {
                responde(requisicao.Response, 400, erro("Informe a moeda: o código de três letras, entre aspas simples."));
                return;
            }
            if (!data(parametros, "dataInicial", out dataInicial) || !data(parametros, "dataFinalCotacao", out dataFinal))
            {
                responde(requisicao.Response, 400, erro("Informe dataInicial e dataFinalCotacao no formato 'MM-dd-yyyy'."));
                return;
            }

            var selecionados = campos;
            var select = request.QueryString["$select"];
            if (select != null)
            {
                selecionados = select.Split(',').Select(c => c.Trim()).ToArray();
                var desconhecidos = selecionados.Where(c => !campos.Contains(c)).ToList();
                if (desconhecidos.Any())
                {
                    responde(requisicao.Response, 400, erro("Propriedade desconhecida em $select: " + string.Join(", ", desconhecidos)));
                    return;
                }
            }

            List<Tuple<DateTime, JObject>> boletins;
            boletinsPorMoeda.TryGetValue(moeda.ToUpperInvariant(), out boletins);

            var valores = new JArray();
            foreach (var boletim in boletins ?? new List<Tuple<DateTime, JObject>>())
            {
                if (boletim.Item1.Date < dataInicial || boletim.Item1.Date > dataFinal)
                    continue;
                var item = new JObject();
                foreach (var campo in selecionados)
                    item[campo] = boletim.Item2[campo];
                valores.Add(item);
            }

            var resposta = new JObject
            {
                ["@odata.context"] = contexto + "(" + string.Join(",", selecionados) + ")",
                ["value"] = valores
            };
            responde(requisicao.Response, 200, resposta);
        }

        static string literal(string valor)
        {
            if (valor == null)
                return null;
            valor = valor.Trim();
            if (valor.Length >= 2 && valor.StartsWith("'") && valor.EndsWith("'"))
                return valor.Substring(1, valor.Length - 2);
            return null;
        }

        static bool data(Dictionary<string, string> parametros, string nome, out DateTime resultado)
        {
            string texto;
            resultado = DateTime.MinValue;
            return parametros.TryGetValue(nome, out texto) && texto != null
                && DateTime.TryParseExact(texto, "MM-dd-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out resultado);
        }

        static JObject erro(string mensagem)
        {
            return new JObject { ["error"] = new JObject { ["code"] = "", ["message"] = mensagem } };
        }

        static void responde(HttpListenerResponse response, int codigoHttp, JObject corpo)
        {
            var bytes = Encoding.UTF8.GetBytes(corpo.ToString(Formatting.None));
            response.StatusCode = codigoHttp;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}
