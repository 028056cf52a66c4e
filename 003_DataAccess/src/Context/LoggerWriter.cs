using System;
using System.IO;

namespace DataAccess.Context
{
    /// <summary>
    /// The service's log file: one line per message, with date and time. Writing never throws,
    /// so a full disk or a locked file does not stop the caller.
    /// </summary>
    public static class LoggerWriter
    {
        private static readonly object trava = new object();
        private static string arquivo;

        public static void Init(string caminho)
        {
            lock (trava)
            {
                arquivo = caminho;
            }
        }

        public static void Write(string mensagem)
        {
            try
            {
                lock (trava)
                {
                    string destino = arquivo ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "selleZa.log");
                    File.AppendAllText(destino, string.Format("{0:yyyy-MM-dd HH:mm:ss} - {1}{2}", DateTime.Now, mensagem, Environment.NewLine));
                }
            }
            catch (Exception)
            {
                // Logging is best-effort.
            }
        }
    }
}
