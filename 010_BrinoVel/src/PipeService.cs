/*
 * Carries one serializable request to a separate executable over a local named pipe and returns
 * its single reply. PipeService creates the pipe server before starting MitaLia.exe from the
 * application directory, so the pipe already exists when that process starts. SendMessage waits
 * for the connection, writes the Mensagem with BinaryFormatter and reads back one object, which
 * callers check for being an Exception. Both ends are closed after the exchange, so each
 * PipeService serves one message.
 */
using System;
using System.IO.Pipes;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using DataTransfer.DTO;

namespace BrinoVel
{
    /// <summary>
    /// BinaryFormatter rejects types without Serializable, and the receiving side must be able to
    /// deserialize this same type.
    /// </summary>
    [Serializable]
    public class Mensagem
    {
        public string Operacao { get; set; }
        public string Licenca { get; set; }
        public Object Conteudo { get; set; }
        public string NomeDoArquivo { get; set; }
        public string Layout { get; set; }
        public decimal PercentagemJurosDia { get; set; }
        public decimal PercentagemMulta { get; set; }
        public int NumeroDeSequenciaDoArquivo { get; set; }
        public bool IsEmissaoPeloBanco { get; set; }

        public string CodigoDoBanco { get; set; }
        public string ArquivoCedente { get; set; }
        public string ArquivoTitulos { get; set; }

        public LotePertoCheckDTO LotePertoCheck { get; set; }

        public Mensagem() { }

        public Mensagem(string operacao, string licenca) 
        {
            Operacao = operacao;
            Licenca = licenca;
        }

        public Mensagem(string operacao, string licenca, Object conteudo)
        {
            Operacao = operacao;
            Licenca = licenca;
            Conteudo = conteudo;
        }

        public Mensagem(string operacao, string licenca, Object conteudo, string nomeDoArquivo, string layout)
        {
            Operacao = operacao;
            Licenca = licenca;
            Conteudo = conteudo;
            NomeDoArquivo = nomeDoArquivo;
            Layout = layout;
        }

        public Mensagem(string operacao, string licenca, Object conteudo, string nomeDoArquivo, string layout, decimal percentagemJurosDia, decimal percentagemMulta, int numeroDeSequenciaDoArquivo, bool isEmissaoPeloBanco)
        {
            Operacao = operacao;
            Licenca = licenca;
            Conteudo = conteudo;
            NomeDoArquivo = nomeDoArquivo;
            Layout = layout;
            PercentagemJurosDia = percentagemJurosDia;
            PercentagemMulta = percentagemMulta;
            NumeroDeSequenciaDoArquivo = numeroDeSequenciaDoArquivo;
            IsEmissaoPeloBanco = isEmissaoPeloBanco;
        }
    }

    public class Operacoes
    {
        public const string ImpressaoNaPertoCheck = "ImpressaoNaPertoCheck";
    }

    #region Pipes

    public class PipeService
    {
        readonly NamedPipeServerStream server;
        readonly Process client;

        public PipeService()
        {
            // The pipe allows a single instance, so creating another "Boletos" server while this
            // one is open throws IOException.
            server = new NamedPipeServerStream("Boletos", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.None, 0, 0, criaSegurancaDoPipe());
            string baseDir = AppDomain.CurrentDomain.BaseDirectory.EndsWith("\\") ? AppDomain.CurrentDomain.BaseDirectory : AppDomain.CurrentDomain.BaseDirectory + "\\";
            
            client = new Process();
            client.StartInfo.FileName = baseDir + "MitaLia.exe";
            client.StartInfo.UseShellExecute = false;
            client.StartInfo.CreateNoWindow = true;
            client.StartInfo.RedirectStandardOutput = false;
            client.StartInfo.RedirectStandardError = false;
            client.Start();

        }

        /// <summary>
        /// Grants full control to the current user and denies the network SID. In Windows access
        /// checks a matching deny entry outweighs an allow, so network logons are refused even as
        /// that user.
        /// </summary>
        private static PipeSecurity criaSegurancaDoPipe()
        {
            PipeSecurity seguranca = new PipeSecurity();
            using (WindowsIdentity usuarioAtual = WindowsIdentity.GetCurrent())
            {
                seguranca.AddAccessRule(new PipeAccessRule(usuarioAtual.User, PipeAccessRights.FullControl, AccessControlType.Allow));
            }
            seguranca.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.NetworkSid, null), PipeAccessRights.FullControl, AccessControlType.Deny));
            return seguranca;
        }

        /// <summary>
        /// Blocks until the process connects, with no timeout. Any exception from the exchange
        /// propagates, while an Exception sent back as the reply is returned as an ordinary object.
        /// The finally block closes the pipe and releases the Process handle either way;
        /// Process.Close does not end the process itself.
        /// </summary>
        public object SendMessage(Mensagem message)
        {
            try
            {
                server.WaitForConnection();
                var formatter = new BinaryFormatter();
                formatter.Serialize(server, message);
                object retorno = formatter.Deserialize(server);
                return retorno;
            }
            finally
            {
                client.Close();
                server.Close();
            }
        }
    }

    #endregion
}
