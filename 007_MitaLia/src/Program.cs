/*
 * Handles one request per run: it reads one message, dispatches on its operation name, writes back
 * either the result or the exception, then closes the pipe.
 */
using System;
using BrinoVel;

namespace MitaLia
{
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Created outside the try, so connect or ownership failures leave Main instead of
            // being sent back.
            PipeService service = new PipeService();
            try
            {
                // If the object is another type, `as` yields null and reading Operacao throws,
                // which the catch sends back.
                var message = service.GetMessage() as Mensagem;

                object retorno;
                switch (message.Operacao)
                {
                    case "ImpressaoNaPertoCheck": retorno = new ImpressaoPertoCheckService().ImprimeCheques(message); break;
                    default: throw new Exception("Operação desconhecida!");
                }

                service.SendMessage(retorno);
            }
            catch(Exception ex)
            {
                // The exception object itself is serialized as the reply.
                service.SendMessage(ex);
            }
            finally
            {
                service.Close();
            }
        }
    }
}
