/*
 * Tests the digital certificate service on a database seeded with companies, per-user company
 * permissions, certificates and certificate–company links. Each test creates a session for user 1
 * straight through SessionController, with no login. naSessao wraps every service call in a unit
 * of work bound to that session and a transaction that is committed only when the call returns, so
 * a call that throws skips CommitTransaction. The fixture reuses BancoDeMoedasFixture.Insere for
 * all its inserts, and reads each generated Id from the entity objects after they are submitted.
 */
using System;
using System.IO;
using System.Linq;
using BusinessObjects.service;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Administracao;
using Xunit;

namespace Tests.BusinessObjects
{
    /// <summary>
    /// Recreates TESTE_CERTIFICADOS once per run: the administrator may access company A (head
    /// office), its branch and company C; company B is outside his access. Certificate 1 (CNPJ of
    /// A) is linked to A and B, certificate 2 only to B, certificate 3 (deleted) to A, certificate
    /// 4 only to A.
    /// </summary>
    public class BancoDeCertificadosFixture
    {
        public const string Banco = "TESTE_CERTIFICADOS";
        public readonly int EmpresaA, FilialA, EmpresaB, EmpresaC;
        public readonly int Certificado1, Certificado2, Certificado3, Certificado4;

        public BancoDeCertificadosFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();

            var empresas = new[]
            {
                new EmpresaEntity { Nome = "AGRO A", CnpjCpf = "11.222.333/0001-81", Ativa = true },
                new EmpresaEntity { Nome = "AGRO A FILIAL", CnpjCpf = "11.222.333/0002-62", Ativa = true },
                new EmpresaEntity { Nome = "AGRO B", CnpjCpf = "99.888.777/0001-00", Ativa = true },
                new EmpresaEntity { Nome = "AGRO C", CnpjCpf = "55.666.777/0001-10", Ativa = true }
            };
            BancoDeMoedasFixture.Insere(Banco, empresas);
            // The ids are read after Insere has submitted the rows, because the keys are generated
            // by the database on insert.
            EmpresaA = empresas[0].Id; FilialA = empresas[1].Id; EmpresaB = empresas[2].Id; EmpresaC = empresas[3].Id;
            // User 1 gets company A, its branch and company C. Company B is left out, so links to
            // B stay hidden from this user and cannot be changed by them.
            BancoDeMoedasFixture.Insere(Banco,
                new PermissaoDeAcessoAEmpresaEntity { IdUsuario = 1, IdEmpresa = EmpresaA },
                new PermissaoDeAcessoAEmpresaEntity { IdUsuario = 1, IdEmpresa = FilialA },
                new PermissaoDeAcessoAEmpresaEntity { IdUsuario = 1, IdEmpresa = EmpresaC });

            // Every certificate has A's CNPJ as holder and is valid from a year ago to a year from
            // now; only the holder name and the deletion date vary.
            Func<string, DateTime?, CertificadoDigitalEntity> certificado = (titular, exclusao) => new CertificadoDigitalEntity
            {
                CnpjCpfTitular = "11222333000181", NomeDoTitular = titular, Emissor = "AC TESTE", NumeroDeSerie = "01", Thumbprint = "AB" + titular.Length,
                ValidoDe = DateTime.Today.AddYears(-1), ValidoAte = DateTime.Today.AddYears(1), PfxCifrado = new byte[] { 1 }, SenhaCifrada = new byte[] { 2 },
                ChaveCifrada = new byte[] { 3 }, ThumbprintKek = "KEK", VersaoDoTermoDeCiencia = "1.0", DataDeInclusao = DateTime.Today, IdUsuarioInclusao = 1,
                DataDeExclusao = exclusao
            };
            // The array order sets Certificado1 to Certificado4; the third is created already
            // deleted, with today's date.
            var certificados = new[] { certificado("AGRO A", null), certificado("AGRO B", null), certificado("AGRO A ANTIGO", DateTime.Today), certificado("AGRO A NOVO", null) };
            BancoDeMoedasFixture.Insere(Banco, certificados);
            Certificado1 = certificados[0].Id; Certificado2 = certificados[1].Id; Certificado3 = certificados[2].Id; Certificado4 = certificados[3].Id;
            BancoDeMoedasFixture.Insere(Banco,
                new CertificadoDigitalEmpresaEntity { IdCertificadoDigital = Certificado1, IdEmpresa = EmpresaA },
                new CertificadoDigitalEmpresaEntity { IdCertificadoDigital = Certificado1, IdEmpresa = EmpresaB },
                new CertificadoDigitalEmpresaEntity { IdCertificadoDigital = Certificado2, IdEmpresa = EmpresaB },
                new CertificadoDigitalEmpresaEntity { IdCertificadoDigital = Certificado3, IdEmpresa = EmpresaA },
                new CertificadoDigitalEmpresaEntity { IdCertificadoDigital = Certificado4, IdEmpresa = EmpresaA });
        }
    }

    [CollectionDefinition("Certificados", DisableParallelization = true)]
    public class CertificadosCollection : ICollectionFixture<BancoDeCertificadosFixture>
    {
    }

    /// <summary>
    /// The certificate service as the administration API calls it (a unit of work on the
    /// session, a transaction around the changes), on the certificates stored in the database.
    /// </summary>
    [Collection("Certificados")]
    public class CertificadosDigitaisTests
    {
        private readonly BancoDeCertificadosFixture f;

        public CertificadosDigitaisTests(BancoDeCertificadosFixture fixture)
        {
            f = fixture;
        }

        private static string sessao(int idPerfil)
        {
            // Only the profile id varies between tests: profile 1 may query certificates, and
            // profile 2 is refused in the last test.
            var usuario = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = idPerfil };
            return SessionController.CreateSession(BancoDeCertificadosFixture.Banco, usuario, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" }).SessionId;
        }

        private static T naSessao<T>(string sessionId, Func<CertificadosDigitaisService, T> trabalho)
        {
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                // A new service instance is created for each call, bound to the same session id.
                var resultado = trabalho(new CertificadosDigitaisService(sessionId, "AA", "BB", "SELLEZA"));
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void ListaSoOsCertificadosDeEmpresasPermitidasEVinculosSaoAlteradosPreservandoOsOcultos()
        {
            var sessionId = sessao(1);
            var lista = naSessao(sessionId, s => s.Lista());

            // Certificate 2 is linked only outside the user's access; 3 is deleted.
            Assert.Equal(new[] { f.Certificado1, f.Certificado4 }, lista.Certificados.Select(c => c.Id));
            var primeiro = lista.Certificados[0];
            Assert.Equal(new[] { "AGRO A", "AGRO B" }, primeiro.Empresas.Select(e => e.Nome));
            // The company outside the user's access is still listed under the certificate, but it
            // is flagged as not permitted.
            Assert.Equal(new[] { true, false }, primeiro.Empresas.Select(e => e.IsPermitida));
            // The companies offered for linking are exactly the three the user may access, in name
            // order.
            Assert.Equal(new[] { "AGRO A", "AGRO A FILIAL", "AGRO C" }, lista.Empresas.Select(e => e.Nome));

            // The branch shares the head office's CNPJ root; company C does not.
            var erro = Assert.ThrowsAny<Exception>(() => naSessao(sessionId, s => { s.SalvaVinculos(new VinculosDeCertificadoDigitalDTO { IdCertificado = f.Certificado1, IdsEmpresas = new[] { f.EmpresaC }.ToList() }); return 0; }));
            Assert.Contains("não pode ser vinculado a AGRO C", erro.Message);
            // Certificate 2 is linked only to B, which is outside the user's access, so any change
            // to its links is refused.
            Assert.ThrowsAny<Exception>(() => naSessao(sessionId, s => { s.SalvaVinculos(new VinculosDeCertificadoDigitalDTO { IdCertificado = f.Certificado2, IdsEmpresas = new[] { f.EmpresaA }.ToList() }); return 0; }));

            // The request lists only the visible links the user wants kept: the branch is added, A
            // is dropped, and the hidden link to B is left as it is.
            naSessao(sessionId, s => { s.SalvaVinculos(new VinculosDeCertificadoDigitalDTO { IdCertificado = f.Certificado1, IdsEmpresas = new[] { f.FilialA }.ToList() }); return 0; });

            // A is replaced by its branch; the link to B, outside the user's access, is kept.
            var alterado = naSessao(sessionId, s => s.Lista()).Certificados.Single(c => c.Id == f.Certificado1);
            Assert.Equal(new[] { "AGRO A FILIAL", "AGRO B" }, alterado.Empresas.Select(e => e.Nome));

            // A single log entry is expected, so the two refused attempts above wrote none.
            var log = Assert.Single(naSessao(sessionId, s => s.ListaLog(f.Certificado1)));
            Assert.Equal("ALTERACAO_VINCULOS", log.Operacao);
            // The description names the added companies first and then the removed ones.
            Assert.Equal("Incluídas: AGRO A FILIAL. Removidas: AGRO A", log.Descricao);
            Assert.Equal("ADMINISTRADOR", log.NomeDoUsuario);
        }

        [Fact]
        public void ExclusaoApagaOConteudoSoComAcessoATodasAsEmpresasVinculadas()
        {
            var sessionId = sessao(1);

            // Certificate 1 is linked to B, which the user cannot access, so it cannot be deleted.
            var erro = Assert.ThrowsAny<Exception>(() => naSessao(sessionId, s => { s.Exclui(f.Certificado1); return 0; }));
            Assert.Contains("empresas às quais você não tem acesso", erro.Message);

            // Certificate 4 is linked only to A, which the user may access, so the deletion goes
            // ahead.
            naSessao(sessionId, s => { s.Exclui(f.Certificado4); return 0; });

            var excluido = BancoDeMoedasFixture.Le(BancoDeCertificadosFixture.Banco, db => db.GetTable<CertificadoDigitalEntity>().ToList().Single(c => c.Id == f.Certificado4));
            Assert.NotNull(excluido.DataDeExclusao);
            // The row is kept with a deletion date, but its encrypted certificate and key are
            // cleared and its links are removed.
            Assert.Null(excluido.PfxCifrado);
            Assert.Null(excluido.ChaveCifrada);
            Assert.Equal(0, BancoDeMoedasFixture.Le(BancoDeCertificadosFixture.Banco, db => db.GetTable<CertificadoDigitalEmpresaEntity>().Count(v => v.IdCertificadoDigital == f.Certificado4)));
            Assert.DoesNotContain(naSessao(sessionId, s => s.Lista()).Certificados, c => c.Id == f.Certificado4);
            // Once a certificate is deleted, asking for its log also throws.
            Assert.ThrowsAny<Exception>(() => naSessao(sessionId, s => s.ListaLog(f.Certificado4)));
        }

        [Fact]
        public void PerfilSemPermissaoNaoConsultaCertificados()
        {
            // The profile check runs before any certificate is read; the exact message is
            // asserted.
            var erro = Assert.ThrowsAny<Exception>(() => naSessao(sessao(2), s => s.Lista()));
            Assert.Equal("Você não tem permissão para consultar certificados digitais.", erro.Message);
        }
    }
}
