/*
 * Tests of the working unit and sessions. They write through the repository in sessions bound to
 * separate databases and check commit, rollback, optimistic concurrency, refusal of unknown
 * sessions, the saved sessions file and one-time schema seeding. The class fixture deletes and
 * recreates the whole BancosDeTeste folder before these tests. Each block opens a unit with Init
 * or InitWithoutSession and closes it with FinalizeWork in a finally, so a failed assertion
 * doesn't leave a unit open for the next block.
 */
using System;
using System.Data.Linq;
using System.IO;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.PlanejamentoAgricola;
using Xunit;

namespace Tests.Framework
{
    public class UnidadeDeTrabalhoTests : IClassFixture<BancoDeTesteFixture>
    {
        /// <summary>
        /// Opens a session on the named database for an administrator built in memory with Id 1.
        /// </summary>
        private static Domain.dto.Session abreSessao(string banco)
        {
            var administrador = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            return SessionController.CreateSession(banco, administrador, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" });
        }

        /// <summary>
        /// Saves a variety with Ciclo 120 and color #00FF00, then records an audit entry for it.
        /// The audit comes last because it needs the Id set by SubmitChanges. It runs in whatever
        /// unit and transaction the caller opened.
        /// </summary>
        private static VariedadeBO salvaVariedade(string sessionId, string nome)
        {
            var repositorio = new Repositorio();
            var variedade = new VariedadeBO { Repositorio = repositorio };
            variedade.Atualiza(new VariedadeDTO { Nome = nome, IdCultura = 3, Ativo = true, Ciclo = 120, Cor = "#00FF00" });
            repositorio.Variedades.SalvaVariedade(variedade);
            repositorio.SubmitChanges();
            new TransacaoRealizadaService().Salva(sessionId, "VARIEDADES", "INCLUSÃO", variedade.Id);
            return variedade;
        }

        [Fact]
        public void GravacaoConfirmadaELidaEmNovaUnidade()
        {
            var session = abreSessao("TESTE_GRAVACAO");
            VariedadeBO variedade;
            try
            {
                WorkingUnit.Init(session.SessionId);
                WorkingUnit.StartTransaction();
                variedade = salvaVariedade(session.SessionId, "SOJA PRECOCE");
                WorkingUnit.CommitTransaction();
                // The unit is connected to the database named by the session.
                Assert.Equal("TESTE_GRAVACAO", WorkingUnit.GetDb().Connection.Database);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
            Assert.True(variedade.Id > 0);
            // Identificador follows the generated Id.
            Assert.Equal(variedade.Id, variedade.Identificador.Id);

            try
            {
                // A second unit reads the committed row back.
                WorkingUnit.Init(session.SessionId);
                var lida = new Repositorio().Variedades.ConsultaVariedade(variedade.Id);
                Assert.Equal("SOJA PRECOCE", lida.Nome);
                Assert.Equal(120, lida.Ciclo);
                Assert.Equal("#00FF00", lida.Cor);
                // The row carries a timestamp, which the concurrency test relies on.
                Assert.NotNull(lida.TimeStamp);
                var auditoria = WorkingUnit.GetDb().GetTable<TransacaoRealizadaEntity>().Single(t => t.IdOrigem == variedade.Id);
                Assert.Equal("VARIEDADES", auditoria.Tela);
                // The audit row is attributed to the session's user.
                Assert.Equal(1, auditoria.IdUsuario);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void GravacaoDesfeitaNaoDeixaNada()
        {
            var session = abreSessao("TESTE_ROLLBACK");
            try
            {
                WorkingUnit.Init(session.SessionId);
                WorkingUnit.StartTransaction();
                // The save and the audit insert assign an Id inside the transaction.
                Assert.True(salvaVariedade(session.SessionId, "MILHO SAFRINHA").Id > 0);
                WorkingUnit.RollbackTransaction();
                // A second rollback, and one more after FinalizeWork below, do not throw.
                WorkingUnit.RollbackTransaction();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
            WorkingUnit.RollbackTransaction();

            try
            {
                WorkingUnit.Init(session.SessionId);
                // Neither the variety nor its audit row survives the rollback.
                Assert.False(WorkingUnit.GetDb().GetTable<VariedadeEntity>().Any());
                Assert.False(WorkingUnit.GetDb().GetTable<TransacaoRealizadaEntity>().Any());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void AlteracaoRecusadaQuandoORegistroMudouNoIntervalo()
        {
            var session = abreSessao("TESTE_CONCORRENCIA");
            VariedadeBO lidaAntes;
            try
            {
                WorkingUnit.Init(session.SessionId);
                WorkingUnit.StartTransaction();
                var id = salvaVariedade(session.SessionId, "TRIGO").Id;
                WorkingUnit.CommitTransaction();
                // Read after the commit, so this copy holds the first timestamp.
                lidaAntes = new Repositorio().Variedades.ConsultaVariedade(id);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }

            try
            {
                WorkingUnit.Init(session.SessionId);
                var repositorio = new Repositorio();
                var outra = repositorio.Variedades.ConsultaVariedade(lidaAntes.Id);
                // Another unit changes Ciclo to 90, which gives the row a new timestamp.
                outra.Ciclo = 90;
                repositorio.Variedades.SalvaVariedade(outra);
                repositorio.SubmitChanges();
                Assert.False(outra.TimeStamp.SequenceEqual(lidaAntes.TimeStamp));
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }

            try
            {
                WorkingUnit.Init(session.SessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // Saving the older copy conflicts with the newer timestamp, so SubmitChanges
                // throws.
                lidaAntes.Cor = "#FF0000";
                repositorio.Variedades.SalvaVariedade(lidaAntes);
                Assert.Throws<ChangeConflictException>(() => repositorio.SubmitChanges());
                WorkingUnit.RollbackTransaction();
                // After the rollback the row still has the other unit's Ciclo of 90 and the
                // original color.
                var gravada = repositorio.Variedades.ConsultaVariedade(lidaAntes.Id);
                Assert.Equal(90, gravada.Ciclo);
                Assert.Equal("#00FF00", gravada.Cor);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void SessaoDesconhecidaERecusada()
        {
            // A fresh random id matches no session.
            Assert.ThrowsAny<Exception>(() => SessionController.ValidateSession(Guid.NewGuid().ToString("N")));
            Assert.ThrowsAny<Exception>(() => WorkingUnit.Init("inexistente"));
            // A failed Init leaves no data context behind.
            Assert.Null(WorkingUnit.GetDb());
        }

        [Fact]
        public void SessoesGravadasELidasDeVolta()
        {
            var session = abreSessao("TESTE_GRAVACAO");
            // Writes the open sessions to the file named by NomeDoArquivo, then drops this one
            // from memory.
            SessionController.SaveSessions();
            SessionController.RemoveSession(session);
            Assert.Null(SessionController.GetSession(session.SessionId));

            // Reading the file brings the session back, found both by id and by database and user.
            SessionController.ReadSessions();
            SessionController.ValidateSession(session.SessionId);
            var lida = SessionController.GetSession("TESTE_GRAVACAO", 1);
            Assert.NotNull(lida);
            Assert.Equal("ADMINISTRADOR", SessionController.GetSession(session.SessionId).Usuario.Nome);
            Assert.Equal("TESTE", SessionController.GetSession(session.SessionId).NomeDoComputadorCliente);
            // Deletes the file so no session carries over to later runs.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SessionController.NomeDoArquivo));
        }

        [Fact]
        public void EsquemaAplicadoUmaVezComOAdministrador()
        {
            // Runs again after the fixture already did; the count below shows the administrator
            // was not inserted twice.
            AppDataContext.CheckSchemas();
            try
            {
                WorkingUnit.InitWithoutSession("TESTE_ESQUEMA");
                // The {0} and {1} placeholders are passed as query parameters, not spliced into
                // the text.
                var administradores = WorkingUnit.GetDb().ExecuteQuery<int>(
                    "SELECT COUNT(*) FROM Usuario WHERE Nome = {0} AND Senha = {1} AND Ativo = 1", "ADMINISTRADOR", "ADMIN").Single();
                Assert.Equal(1, administradores);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
    }
}
