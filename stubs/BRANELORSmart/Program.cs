// Stand-in for the BRANELORSmart server (the fuel-management service that
// 001_BRANELORSmartClient talks to). The real server cannot be had here; this small HTTP server on
// 127.0.0.1 answers the two routes the client calls, in the client's wire format:
//   GET  .../SvWebSincronizaAbastecimentos?formato=json&data_inicio=dd/MM/yyyy&hora_inicio=HH:mm
//        -> {"abastecimentos":[...pending fill-ups from that date and time...],"status":{...}}
//   POST .../SvWebInformaSincronismoAbastecimentos?formato=json
//        body {"abastecimentos":[{"id","status","motivo_erro"}]} -> {"status":{"codigo","mensagem"}}
// Every request must carry "Authorization: Bearer <token>" (RestSharp's JwtAuthenticator).
//
// Usage: mono BRANELORSmartStandIn.exe <port> <token> <abastecimentos.json>
// The JSON file holds {"abastecimentos":[...]} with the fields of the client's AbastecimentoDTO.
// Every fill-up starts PENDENTE; a posted status replaces it, and only PENDENTE ones are served.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRANELORSmartStandIn
{
    /// <summary>
    /// Loads the fill-ups from the file named on the command line into an in-memory queue, marks
    /// each one pending by id, then serves requests one at a time in a single loop. atende checks
    /// the bearer token and formato=json before routing: the GET picks the pending fill-ups whose
    /// parsed start is at or after the requested one, and the POST rewrites the status and reason
    /// kept per id, so every change lasts only while the process runs.
    /// </summary>
    static class Program
    {
        const string Pendente = "PENDENTE";
        static readonly string[] statusValidos = { "SUCESSO", "ERRO", Pendente, "REVERTIDO" };
        static readonly string[] formatosDeData = { "dd/MM/yyyy HH:mm", "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy H:mm", "dd/MM/yyyy" };

        // The queue, in file order: each fill-up as loaded, and its current status.
        static readonly List<JObject> abastecimentos = new List<JObject>();
        static readonly Dictionary<string, string> statusPorId = new Dictionary<string, string>();
        static readonly Dictionary<string, string> motivoPorId = new Dictionary<string, string>();
        static string token;

        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("uso: BRANELORSmartStandIn.exe <porta> <token> <abastecimentos.json>");
                return 2;
            }

            var porta = int.Parse(args[0], CultureInfo.InvariantCulture);
            token = args[1];
            var arquivo = JObject.Parse(File.ReadAllText(args[2]));
            foreach (JObject abastecimento in (JArray)arquivo["abastecimentos"] ?? new JArray())
            {
                var id = (string)abastecimento["id"];
                if (string.IsNullOrEmpty(id) || statusPorId.ContainsKey(id))
                    throw new InvalidDataException("Abastecimento sem id ou com id repetido no arquivo: " + id);
                abastecimentos.Add(abastecimento);
                statusPorId[id] = Pendente;
            }

            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", porta));
            listener.Start();
            Console.WriteLine("BRANELORSmart stand-in: http://127.0.0.1:{0}/ ({1} abastecimentos)", porta, abastecimentos.Count);
            Console.Out.Flush();

            while (true)
            {
                var contexto = listener.GetContext();
                try
                {
                    atende(contexto);
                }
                catch (Exception ex)
                {
                    responde(contexto.Response, 500, status("999", ex.Message));
                }
            }
        }

        static void atende(HttpListenerContext contexto)
        {
            var request = contexto.Request;
            var rota = request.Url.AbsolutePath.TrimEnd('/');
            rota = rota.Substring(rota.LastIndexOf('/') + 1);

            if (request.Headers["Authorization"] != "Bearer " + token)
            {
                responde(contexto.Response, 401, status("401", "Token de acesso inválido."));
                return;
            }

            if (request.QueryString["formato"] != "json")
            {
                responde(contexto.Response, 400, status("400", "Formato não suportado: informe formato=json."));
                return;
            }

            if (rota == "SvWebSincronizaAbastecimentos" && request.HttpMethod == "GET")
                sincronizaAbastecimentos(contexto);
            else if (rota == "SvWebInformaSincronismoAbastecimentos" && request.HttpMethod == "POST")
                informaSincronismo(contexto);
            else
                responde(contexto.Response, 404, status("404", "Rota desconhecida: " + request.HttpMethod + " " + rota));
        }

        /// <summary>The pending fill-ups that started at or after data_inicio + hora_inicio.</summary>
        static void sincronizaAbastecimentos(HttpListenerContext contexto)
        {
            var query = contexto.Request.QueryString;
            var inicio = leDataEHora(query["data_inicio"], query["hora_inicio"]);
            if (inicio == null)
            {
                responde(contexto.Response, 400, status("400", "data_inicio (dd/MM/yyyy) e hora_inicio (HH:mm) são obrigatórios."));
                return;
            }

            var pendentes = new JArray();
            foreach (var abastecimento in abastecimentos)
            {
                var data = leDataEHora((string)abastecimento["data_inicio"], (string)abastecimento["hora_inicio"]);
                if (statusPorId[(string)abastecimento["id"]] == Pendente && data != null && data >= inicio)
                    pendentes.Add(abastecimento);
            }

            var resposta = status("001", pendentes.Count + " abastecimento(s) pendente(s).");
            resposta["abastecimentos"] = pendentes;
            responde(contexto.Response, 200, resposta);
        }

        /// <summary>
        /// Records the posted statuses. Ids the queue does not hold (or statuses it does not know)
        /// are refused with code 002 (003) and their message; the others are recorded.
        /// </summary>
        static void informaSincronismo(HttpListenerContext contexto)
        {
            string corpo;
            using (var leitor = new StreamReader(contexto.Request.InputStream, Encoding.UTF8))
                corpo = leitor.ReadToEnd();

            JArray itens;
            try
            {
                itens = JObject.Parse(corpo)["abastecimentos"] as JArray;
            }
            catch (JsonException)
            {
                itens = null;
            }
            if (itens == null || itens.Count == 0)
            {
                responde(contexto.Response, 400, status("400", "Informe a lista abastecimentos."));
                return;
            }

            var desconhecidos = new List<string>();
            var statusInvalidos = new List<string>();
            foreach (var item in itens)
            {
                var id = (string)item["id"];
                var novoStatus = (string)item["status"];
                if (id == null || !statusPorId.ContainsKey(id))
                    desconhecidos.Add(id ?? "(sem id)");
                else if (!statusValidos.Contains(novoStatus))
                    statusInvalidos.Add(id + ": " + (novoStatus ?? "(sem status)"));
                else
                {
                    statusPorId[id] = novoStatus;
                    motivoPorId[id] = (string)item["motivo_erro"];
                    Console.WriteLine("abastecimento {0}: {1} {2}", id, novoStatus, motivoPorId[id]);
                }
            }

            if (desconhecidos.Any())
                responde(contexto.Response, 200, status("002", "Abastecimento não encontrado: " + string.Join(", ", desconhecidos)));
            else if (statusInvalidos.Any())
                responde(contexto.Response, 200, status("003", "Status inválido: " + string.Join(", ", statusInvalidos)));
            else
                responde(contexto.Response, 200, status("001", itens.Count + " status registrado(s)."));
        }

        static DateTime? leDataEHora(string data, string hora)
        {
            if (string.IsNullOrWhiteSpace(data))
                return null;

            DateTime resultado;
            var texto = (data.Trim() + " " + (hora ?? "").Trim()).Trim();
            if (DateTime.TryParseExact(texto, formatosDeData, CultureInfo.InvariantCulture, DateTimeStyles.None, out resultado))
                return resultado;

            return null;
        }

        static JObject status(string codigo, string mensagem)
        {
            return new JObject { ["status"] = new JObject { ["codigo"] = codigo, ["mensagem"] = mensagem } };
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
