using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using DataAccess.Context;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.dto;
using Constants.Constants;

namespace VeldeVik.services
{
    /// <summary>
    /// Logins and logouts (SOAP). A login checks the user's name and password against the
    /// database the credentials name; a refused login is recorded in the audit log with its
    /// reason and answered with the same "Acesso negado!" whatever the reason. Errors are thrown
    /// as faults carrying their message (Mono's dispatcher hands the client its generic "internal
    /// error" text instead, unless the host includes exception details).
    /// </summary>
    public class AutenticacaoService : IAutenticacaoService
    {
        public string ConsultaVersaoDoServico()
        {
            return typeof(AutenticacaoService).Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// Without forcarNovaSessao, the session the user already has on the database is reused
        /// and held by one login more; with it, that session is dropped and a new one opened.
        /// </summary>
        public Session Autentica(CredenciaisDeUsuario credenciais, bool forcarNovaSessao)
        {
            try
            {
                WorkingUnit.InitWithoutSession(credenciais?.NomeDoBancoDeDados);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var usuario = consultaUsuarioAutorizado(repositorio, credenciais);

                usuario.Repositorio = repositorio;

                var session = SessionController.GetSession(credenciais.NomeDoBancoDeDados, usuario.Id);

                if (session != null && forcarNovaSessao)
                {
                    SessionController.RemoveSession(session);
                    session = null;
                }

                if (session == null)
                {
                    session = SessionController.CreateSession(credenciais.NomeDoBancoDeDados, usuario, credenciais);
                }
                else
                {
                    session.NumeroDeLogins++;
                }

                WorkingUnit.CommitTransaction();

                return session;
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The same login as Autentica without forcing a new session; the client application
        /// keeps only the id.
        /// </summary>
        public string AutenticaAplicacaoCliente(CredenciaisDeUsuario credenciais)
        {
            return Autentica(credenciais, false).SessionId;
        }

        /// <summary>
        /// Stores the user's column preferences, then drops one login from the session and
        /// removes it when no logins remain.
        /// </summary>
        public void EncerraSessao(string sessionId, List<PreferenciaDeUsuarioDTO> preferenciasDoUsuario)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var session = SessionController.GetSession(sessionId);

                if (preferenciasDoUsuario != null && preferenciasDoUsuario.Any())
                {
                    var repositorio = new Repositorio();
                    int idUsuario = session.Usuario.Id;
                    var salvas = new List<PreferenciaDeColunaBO>();

                    foreach (var grupo in preferenciasDoUsuario.GroupBy(p => p.NomeDaView))
                    {
                        var daView = repositorio.PreferenciasDeColunas.Lista(idUsuario, grupo.Key);

                        // A column sent more than once keeps the last value sent.
                        foreach (var dto in grupo.GroupBy(p => p.NomeDaColuna).Select(coluna => coluna.Last()))
                        {
                            var preferencia = daView.FirstOrDefault(p => p.NomeDaColuna == dto.NomeDaColuna);
                            if (preferencia == null)
                            {
                                preferencia = new PreferenciaDeColunaBO
                                {
                                    IdUsuario = idUsuario,
                                    NomeDaView = dto.NomeDaView,
                                    NomeDaColuna = dto.NomeDaColuna
                                };
                            }
                            preferencia.IsVisivel = dto.IsVisivel;
                            repositorio.PreferenciasDeColunas.SalvaPreferencia(preferencia);
                            salvas.Add(preferencia);
                        }
                    }

                    repositorio.SubmitChanges();

                    new TransacaoRealizadaService().Salva(sessionId, Tela.PreferenciasDeUsuario, "ALTERAÇÃO", salvas.Select(p => p.Id));
                }

                WorkingUnit.CommitTransaction();

                encerra(session);
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Drops the login of the client application as EncerraSessao does, with no preferences.
        /// </summary>
        public void EncerraSessaoDeAplicacaoCliente(string sessionId)
        {
            SessionController.ValidateSession(sessionId);

            encerra(SessionController.GetSession(sessionId));
        }

        private static void encerra(Session session)
        {
            if (session == null)
                return;

            session.NumeroDeLogins--;

            if (session.NumeroDeLogins <= 0)
            {
                SessionController.RemoveSession(session);
            }
        }

        /// <summary>
        /// The active user the credentials name. A wrong name or password, or an inactive user,
        /// is recorded as a refused login (committed, so the rollback of the catch keeps it) and
        /// throws "Acesso negado!".
        /// </summary>
        private static UsuarioBO consultaUsuarioAutorizado(Repositorio repositorio, CredenciaisDeUsuario credenciais)
        {
            var usuario = repositorio.Usuarios.ConsultaUsuario(credenciais.NomeDoUsuario, credenciais.SenhaDoUsuario);

            string motivo = null;

            if (usuario == null || usuario.Id == 0)
            {
                motivo = "Acesso negado. Nome e/ou senha incorretos!";
            }
            else if (!usuario.Ativo)
            {
                motivo = "Acesso negado. Usuário inativo!";
            }

            if (motivo != null)
            {
                new TransacaoRealizadaService().Salva(credenciais, Tela.Login, "LOGIN", motivo);

                WorkingUnit.CommitTransaction();

                throw new Exception("Acesso negado!");
            }

            return usuario;
        }
    }
}
