/*
 * Exercises the certificate administration calls of AdministracaoAPIService on a certificate row
 * written straight to the database, so listing, relinking, the change log and deletion run without
 * any cryptography. Setup first writes permission rows for profile 1 and gives user 1 access to
 * two new companies. The test then checks that relinking replaces the company list and logs one
 * change by the administrator, and that deletion removes the certificate from the list. Finally it
 * shows that the transport key and upload requests are refused by the terms and vault checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using VeldeVik.services;
using Xunit;
using static Tests.AdministracaoAPI.BancoDeAdministracaoFixture;

namespace Tests.AdministracaoAPI
{
    /// <summary>
    /// The digital-certificate jobs of AdministracaoAPIService as the host calls them. This
    /// test configuration names no vault (no transport or KEK certificate), so the transport key and
    /// the upload stop at that check; the upload's RSA OAEP-SHA256 unwrap is not ported to Mono.
    /// </summary>
    [Collection("AdministracaoAPI")]
    public class CertificadosDigitaisAPITests
    {
        private readonly string sessao;
        private readonly AdministracaoAPIService servico = new AdministracaoAPIService();

        public CertificadosDigitaisAPITests(BancoDeAdministracaoFixture banco)
        {
            sessao = banco.Sessao;
        }

        [Fact]
        public void certificados_listados_revinculados_com_log_e_excluidos_e_o_envio_recusado_antes_da_cifra()
        {
            // Each permission row is committed in its own unit by Grava.
            foreach (var elemento in new[] { 1352, 1353, 1354, 1355 })
                Grava(new PermissaoPorFuncionalidadeEntity { IdPerfil = 1, IdElementoDeInterface = elemento });
            int a = Grava(new EmpresaEntity { Nome = "CERT A", CnpjCpf = "11.222.333/0001-81", Ativa = true }).Id;
            int b = Grava(new EmpresaEntity { Nome = "CERT B", CnpjCpf = "11.222.333/0002-62", Ativa = true }).Id;
            Grava(new PermissaoDeAcessoAEmpresaEntity { IdUsuario = 1, IdEmpresa = a });
            Grava(new PermissaoDeAcessoAEmpresaEntity { IdUsuario = 1, IdEmpresa = b });
            // Clears the cached company list for this database so the companies and access rows
            // just written are read again.
            DataAccess.Cache.CacheProvider.RecuperaCache(Banco).Empresas = null;
            int certificado = Grava(new CertificadoDigitalEntity
            {
                CnpjCpfTitular = "11222333000181", NomeDoTitular = "CERT A", Emissor = "AC TESTE", NumeroDeSerie = "01", Thumbprint = "AB01",
                ValidoDe = DateTime.Today.AddYears(-1), ValidoAte = DateTime.Today.AddYears(1), PfxCifrado = new byte[] { 1 }, SenhaCifrada = new byte[] { 2 },
                ChaveCifrada = new byte[] { 3 }, ThumbprintKek = "KEK", VersaoDoTermoDeCiencia = "1.0", DataDeInclusao = DateTime.Today, IdUsuarioInclusao = 1
            }).Id;
            // At first the certificate is linked only to company A.
            Grava(new CertificadoDigitalEmpresaEntity { IdCertificadoDigital = certificado, IdEmpresa = a });

            var lista = Dados<ListaDeCertificadosDigitaisDTO>(servico.ListaCertificadosDigitais(sessao));
            Assert.Equal(new[] { "CERT A" }, lista.Certificados.Single(c => c.Id == certificado).Empresas.Select(e => e.Nome));

            // Saving the links with both companies replaces the set: the next listing shows both
            // names.
            Assert.True(servico.SalvaVinculosDeCertificadoDigital(sessao, Corpo(new VinculosDeCertificadoDigitalDTO { IdCertificado = certificado, IdsEmpresas = new List<int> { a, b } })).IsSucesso);
            Assert.Equal(new[] { "CERT A", "CERT B" }, Dados<ListaDeCertificadosDigitaisDTO>(servico.ListaCertificadosDigitais(sessao)).Certificados.Single(c => c.Id == certificado).Empresas.Select(e => e.Nome));
            // The relink writes exactly one log entry, tagged with the operation name and the
            // acting user.
            var log = Dados<List<LogDeCertificadoDigitalDTO>>(servico.ListaLogDeCertificadoDigital(sessao, certificado.ToString()));
            Assert.Equal(("ALTERACAO_VINCULOS", "ADMINISTRADOR"), (log.Single().Operacao, log.Single().NomeDoUsuario));

            // The body is just the certificate id serialized as JSON.
            Assert.True(servico.ExcluiCertificadoDigital(sessao, Corpo(certificado)).IsSucesso);
            Assert.DoesNotContain(Dados<ListaDeCertificadosDigitaisDTO>(servico.ListaCertificadosDigitais(sessao)).Certificados, c => c.Id == certificado);

            // Before any cryptography: the vault must be configured, and the terms accepted.
            Assert.StartsWith("O cofre de certificados não está configurado neste servidor.", Erro(servico.ConsultaChaveDeTransporteDeCertificados(sessao)));
            // Without AceitouTermoDeCiencia the upload is refused before the vault check. Once the
            // terms are accepted, the vault check refuses it.
            Assert.Equal("É necessário aceitar o termo de ciência para enviar o certificado.",
                         Erro(servico.EnviaCertificadoDigital(sessao, Corpo(new EnvioDeCertificadoDigitalDTO { IdsEmpresas = new List<int> { a } }))));
            Assert.StartsWith("O cofre de certificados não está configurado neste servidor.",
                         Erro(servico.EnviaCertificadoDigital(sessao, Corpo(new EnvioDeCertificadoDigitalDTO { AceitouTermoDeCiencia = true, IdsEmpresas = new List<int> { a } }))));
        }
    }
}
