using System.Web;

namespace VeldeVik.localServices
{
    public static class HttpHelper
    {
        /// <summary>
        /// The client's address as the request gives it: the first address of X-Forwarded-For when
        /// a proxy sent one, else the address the request came from; null without a request (a
        /// self-hosted service has no HttpContext).
        /// </summary>
        public static string ObtemIpDoCliente(HttpRequest request)
        {
            if (request == null)
                return null;
            string encaminhado = request.Headers["X-Forwarded-For"];
            if (!string.IsNullOrWhiteSpace(encaminhado))
                return encaminhado.Split(',')[0].Trim();
            return request.UserHostAddress;
        }
    }
}
