// Stand-in for the Nuntec server (the fuel-station telemetry that
// 009_VeldeVik/src/scheduled/SincronizacaoNuntecService.cs reads). The real server cannot be had
// here; this small HTTP server on 127.0.0.1 answers the one route the sync calls:
//   GET .../fuelings.xml?created_at=yyyy-MM-dd&created_at_time=HH:mm:ss
//       -> <fuelings type="array"><fueling>...</fueling>...</fuelings>, the fill-ups whose
//          created-at is at or after that date and time, or <nil-classes type="array"/> when none.
// Every request must carry HTTP Basic authentication with the user and password it was started
// with (RestSharp's HttpBasicAuthenticator); others get 401.
//
// Usage: mono NuntecStandIn.exe <port> <user> <password> <fuelings.xml>
// The data file holds <fuelings><fueling>...</fueling></fuelings>, each fueling with the elements
// of Domain.Nuntec.fuelings (id, created-at and start-at as yyyy-MM-ddTHH:mm:ss, vehicle-code,
// reservoir-name, product-name, pointing/amount). It is read at every request.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace NuntecStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("uso: NuntecStandIn.exe <porta> <usuario> <senha> <fuelings.xml>");
                return 2;
            }

            var porta = int.Parse(args[0], CultureInfo.InvariantCulture);
            var credenciais = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(args[1] + ":" + args[2]));
            var arquivo = args[3];

            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", porta));
            listener.Start();
            Console.WriteLine("Nuntec stand-in: http://127.0.0.1:{0}/", porta);
            Console.Out.Flush();

            while (true)
            {
                var contexto = listener.GetContext();
                try
                {
                    atende(contexto, credenciais, arquivo);
                }
                catch (Exception ex)
                {
                    responde(contexto.Response, 500, new XElement("errors", new XElement("error", ex.Message)));
                }
            }
        }

        static void atende(HttpListenerContext contexto, string credenciais, string arquivo)
        {
            var request = contexto.Request;
            if (request.Headers["Authorization"] != credenciais)
            {
                contexto.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Nuntec\"");
                responde(contexto.Response, 401, new XElement("errors", new XElement("error", "Usuário ou senha inválidos.")));
                return;
            }
            if (request.HttpMethod != "GET" || !request.Url.AbsolutePath.EndsWith("/fuelings.xml", StringComparison.Ordinal))
            {
                responde(contexto.Response, 404, new XElement("errors", new XElement("error", "Rota desconhecida: " + request.HttpMethod + " " + request.Url.AbsolutePath)));
                return;
            }

            DateTime inicio;
            var texto = request.QueryString["created_at"] + " " + (request.QueryString["created_at_time"] ?? "00:00:00");
            if (!DateTime.TryParseExact(texto, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out inicio))
            {
                responde(contexto.Response, 400, new XElement("errors", new XElement("error", "created_at (yyyy-MM-dd) e created_at_time (HH:mm:ss) são obrigatórios.")));
                return;
            }

            var abastecimentos = XDocument.Load(arquivo).Root.Elements("fueling")
                .Where(f => DateTime.Parse((string)f.Element("created-at"), CultureInfo.InvariantCulture) >= inicio)
                .ToList();
            responde(contexto.Response, 200, abastecimentos.Any()
                ? new XElement("fuelings", new XAttribute("type", "array"), abastecimentos)
                : new XElement("nil-classes", new XAttribute("type", "array")));
        }

        static void responde(HttpListenerResponse response, int codigoHttp, XElement corpo)
        {
            var bytes = Encoding.UTF8.GetBytes(new XDeclaration("1.0", "UTF-8", null) + "\n" + corpo.ToString(SaveOptions.DisableFormatting));
            response.StatusCode = codigoHttp;
            response.ContentType = "application/xml; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
