using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BrinoVel;
using DataTransfer.DTO;
using MitaLia;
using Xunit;

namespace Tests.Cheques
{
    /// <summary>
    /// The PertoCheck stand-in (stubs/PertoCheck) appends what the printer receives to the file
    /// named by PERTOCHECK_SAIDA; the variable and the driver's open port are process-wide, so
    /// these tests share one class and run one after the other.
    /// </summary>
    public class ImpressaoDeChequesTests : IDisposable
    {
        private readonly string saida = Path.Combine(Path.GetTempPath(), "pertocheck-" + Guid.NewGuid().ToString("N") + ".txt");

        public ImpressaoDeChequesTests()
        {
            Environment.SetEnvironmentVariable("PERTOCHECK_SAIDA", saida);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PERTOCHECK_SAIDA", null);
            File.Delete(saida);
        }

        private static LotePertoCheckDTO lote(string porta, params ChequePertoCheckDTO[] cheques)
        {
            return new LotePertoCheckDTO
            {
                NomeDaPortaSerial = porta,
                TaxaDeTransmissaoNaPortaSerial = 9600,
                Localidade = "Londrina",
                CodigoDoBanco = "001",
                Cheques = new List<ChequePertoCheckDTO>(cheques)
            };
        }

        private static ChequePertoCheckDTO cheque(string favorecido, decimal valor)
        {
            return new ChequePertoCheckDTO { Data = new DateTime(2024, 3, 5), NomeDoFavorecido = favorecido, Valor = valor };
        }

        /// <summary>
        /// Runs MitaLia's printing as MitaLia.exe runs it: in a domain based on MitaLia's own folder,
        /// beside the driver (the test runner shadow-copies assemblies away from it). The message
        /// crosses into that domain serialized, as it crosses the pipe.
        /// </summary>
        private static T naMitaLia<T>(Func<Impressora, T> trabalho)
        {
            var pasta = Path.GetDirectoryName(new Uri(typeof(ImpressaoPertoCheckService).Assembly.CodeBase).LocalPath);
            var dominio = AppDomain.CreateDomain("MitaLia", null, new AppDomainSetup { ApplicationBase = pasta });
            try
            {
                return trabalho((Impressora)dominio.CreateInstanceAndUnwrap(typeof(Impressora).Assembly.FullName, typeof(Impressora).FullName));
            }
            finally
            {
                AppDomain.Unload(dominio);
            }
        }

        public class Impressora : MarshalByRefObject
        {
            public string ImprimeCheques(Mensagem mensagem, string cultura)
            {
                var anterior = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo(cultura);
                try
                {
                    return new ImpressaoPertoCheckService().ImprimeCheques(mensagem);
                }
                finally
                {
                    ImpressaoPertoCheckService.EndComm(); // what MitaLia's exit does to the port after a failure
                    CultureInfo.CurrentCulture = anterior;
                }
            }
        }

        private string[] impresso()
        {
            return File.Exists(saida) ? File.ReadAllLines(saida) : new string[0];
        }

        /// <summary>
        /// The job as the program runs it: PertoCheckConector opens the "Boletos" pipe with an ACL for
        /// the current Windows user and starts MitaLia.exe. Mono has no Windows identities
        /// (WindowsIdentity.User is not implemented) nor pipe ACLs, so under Mono the job stops
        /// there, before the pipe exists and before MitaLia is started: nothing reaches the printer.
        /// </summary>
        [Fact]
        public void Imprime_sob_Mono_para_na_seguranca_do_pipe_sem_chegar_a_impressora()
        {
            Assert.NotNull(Type.GetType("Mono.Runtime"));

            var erro = Assert.Throws<NotImplementedException>(() => new PertoCheckConector().Imprime(lote("COM1", cheque("José da Silva", 10m))));

            Assert.Contains("WindowsIdentity", erro.StackTrace);
            Assert.Contains("criaSegurancaDoPipe", erro.StackTrace);
            Assert.Empty(impresso());
        }

        [Theory]
        [InlineData("pt-BR")]
        [InlineData("en-US")]
        public void MitaLia_imprime_cada_cheque_do_lote_com_o_valor_em_centavos_e_o_banco(string cultura)
        {
            var mensagem = new Mensagem { Operacao = Operacoes.ImpressaoNaPertoCheck, LotePertoCheck = lote("COM1", cheque("José da Silva", 1234.5m), cheque("Cooperativa Agrícola", 98765432.1m)) };

            Assert.Equal("Sucesso", naMitaLia(impressora => impressora.ImprimeCheques(mensagem, cultura)));

            Assert.Equal(new[]
            {
                "IniComm COM1:9600,N,8,1",
                "!050324", "#Londrina", "%José da Silva", "$0000000123450001",
                "!050324", "#Londrina", "%Cooperativa Agrícola", "$0009876543210001",
                "EndComm"
            }, impresso());
        }

        [Fact]
        public void MitaLia_nao_imprime_quando_a_impressora_nao_inicializa()
        {
            var mensagem = new Mensagem { Operacao = Operacoes.ImpressaoNaPertoCheck, LotePertoCheck = lote(null, cheque("José da Silva", 10m)) };

            var erro = Assert.Throws<Exception>(() => naMitaLia(impressora => impressora.ImprimeCheques(mensagem, "pt-BR")));

            Assert.Equal("Falha na inicialização da impressora!", erro.Message);
            Assert.Empty(impresso());
        }

        [Fact]
        public void MitaLia_para_o_lote_no_comando_que_a_impressora_recusa_com_a_resposta_dela()
        {
            var mensagem = new Mensagem { Operacao = Operacoes.ImpressaoNaPertoCheck, LotePertoCheck = lote("COM1", cheque("José da Silva", 10m), cheque("", 20m), cheque("Maria", 30m)) };

            var erro = Assert.Throws<Exception>(() => naMitaLia(impressora => impressora.ImprimeCheques(mensagem, "pt-BR")));

            Assert.Equal("%900", erro.Message);

            Assert.Equal(new[] { "IniComm COM1:9600,N,8,1", "!050324", "#Londrina", "%José da Silva", "$0000000001000001", "!050324", "#Londrina", "EndComm" }, impresso());
        }
    }
}
