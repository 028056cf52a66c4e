/*
 * Drives a serial check printer through four native calls. The port is opened once with a
 * "port:baud,N,8,1" string. Each check in the batch is sent as four commands: date, place, payee,
 * and value with bank code. The port is closed after the loop. Every command must be accepted and
 * answered with the exact reply "%000", or an exception carrying the reply text stops the batch.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using BrinoVel;

namespace MitaLia
{
    public class ImpressaoPertoCheckService
    {
        [DllImport(dllName: "PertoChekSer.dll")]
        public static extern int IniComm(string lpszParam);

        [DllImport(dllName: "PertoChekSer.dll")]
        public static extern int EndComm();

        [DllImport(dllName: "PertoChekSer.dll")]
        public static extern int EnvComm(string lpszBuf);

        [DllImport(dllName: "PertoChekSer.dll")]
        public static extern int RecComm(int nTimeout, StringBuilder lpszBuf);

        public string ImprimeCheques(Mensagem mensagem)
        {
            int retorno = IniComm(mensagem.LotePertoCheck.NomeDaPortaSerial
                               + ":"
                               + mensagem.LotePertoCheck.TaxaDeTransmissaoNaPortaSerial
                               + ",N,8,1");
            // Any result other than 1 means the port did not open.
            if (retorno != 1)
                throw new Exception("Falha na inicialização da impressora!");

            StringBuilder mensagemDeErro = new StringBuilder();

            foreach (var cheque in mensagem.LotePertoCheck.Cheques)
            {
                // The value becomes cents without a separator, padded to 12 digits: 1234.5 gives
                // "1234.50", then "123450", then "000000123450". Invariant culture keeps "." as
                // the separator that Replace removes.
                string valorFormatado = cheque.Valor.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture).Replace(".", "").PadLeft(12, '0');

                Comando(string.Format("!{0:ddMMyy}", cheque.Data), ref retorno, ref mensagemDeErro);            //Data de emissão do cheque
                Comando("#" + mensagem.LotePertoCheck.Localidade, ref retorno, ref mensagemDeErro);             //Localidade de onde está sendo impresso o cheque
                Comando("%" + cheque.NomeDoFavorecido, ref retorno, ref mensagemDeErro);                        //Nome do favorecido
                Comando("$0" + valorFormatado + mensagem.LotePertoCheck.CodigoDoBanco, ref retorno, ref mensagemDeErro); //Imprimi cheque e código de barras
            }

            EndComm();
            return "Sucesso";
        }

        /// <summary>
        /// Both the send and the reply read must return 1.
        /// </summary>
        private static void Comando(string comando, ref int retorno, ref StringBuilder mensagemDeErro)
        {
            retorno = EnvComm(comando);
            if (retorno != 1)
                throw new Exception("Falha ao enviar o comando " + comando + " para a impressora");

            retorno = RecComm(10, mensagemDeErro);

            if (retorno != 1 || mensagemDeErro.ToString() != "%000")
                throw new Exception(mensagemDeErro.ToString());
        }
    }
}
