using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.dto;

namespace DataAccess.Context
{
    /// <summary>
    /// The open sessions, by id and by database and user. They are kept in memory, saved to
    /// Sessoes.xml beside the executable when the service stops and read back when it starts.
    /// </summary>
    public static class SessionController
    {
        public const string NomeDoArquivo = "Sessoes.xml";

        private static readonly object trava = new object();
        private static readonly Dictionary<string, Session> sessoes = new Dictionary<string, Session>();

        private static string arquivo
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, NomeDoArquivo);
            }
        }

        /// <summary>
        /// Throws when the id names no open session.
        /// </summary>
        public static void ValidateSession(string sessionId)
        {
            if (GetSession(sessionId) == null)
                throw new Exception("Sessão inválida!");
        }

        public static Session GetSession(string sessionId)
        {
            if (sessionId == null)
                return null;
            lock (trava)
            {
                Session session;
                return sessoes.TryGetValue(sessionId, out session) ? session : null;
            }
        }

        /// <summary>
        /// The session of the user on the database, or null when the user has none.
        /// </summary>
        public static Session GetSession(string databaseName, int idUsuario)
        {
            lock (trava)
            {
                return sessoes.Values.FirstOrDefault(s => string.Equals(s.NomeDoBancoDeDados, databaseName, StringComparison.OrdinalIgnoreCase)
                                                          && s.Usuario != null && s.Usuario.Id == idUsuario);
            }
        }

        /// <summary>
        /// Opens a new session for the user on the database, held by one login.
        /// </summary>
        public static Session CreateSession(string databaseName, UsuarioBO usuario, CredenciaisDeUsuario credenciais)
        {
            var session = new Session
            {
                SessionId = Guid.NewGuid().ToString("N"),
                NomeDoBancoDeDados = databaseName,
                Usuario = new UsuarioDTO { Id = usuario.Id, Nome = usuario.Nome, IdPerfil = usuario.IdPerfil },
                NumeroDeLogins = 1,
                NomeDoComputadorCliente = credenciais?.NomeDoComputadorCliente,
                EnderecoIpDoComputadorCliente = credenciais?.EnderecoIpDoComputadorCliente,
                DataEHoraDeInicio = DateTime.Now
            };
            lock (trava)
            {
                sessoes[session.SessionId] = session;
            }
            return session;
        }

        public static void RemoveSession(Session session)
        {
            if (session == null)
                return;
            lock (trava)
            {
                sessoes.Remove(session.SessionId);
            }
        }

        /// <summary>
        /// Writes the open sessions to the sessions file, replacing it.
        /// </summary>
        public static void SaveSessions()
        {
            lock (trava)
            {
                var serializador = new DataContractSerializer(typeof(List<Session>));
                string temporario = arquivo + ".tmp";
                using (var saida = File.Create(temporario))
                {
                    serializador.WriteObject(saida, sessoes.Values.ToList());
                }
                if (File.Exists(arquivo))
                    File.Delete(arquivo);
                File.Move(temporario, arquivo);
            }
        }

        /// <summary>
        /// Reopens the sessions of the sessions file, if there is one.
        /// </summary>
        public static void ReadSessions()
        {
            lock (trava)
            {
                if (!File.Exists(arquivo))
                    return;
                var serializador = new DataContractSerializer(typeof(List<Session>));
                using (var entrada = File.OpenRead(arquivo))
                {
                    foreach (Session session in (List<Session>)serializador.ReadObject(entrada))
                    {
                        if (session.SessionId != null)
                            sessoes[session.SessionId] = session;
                    }
                }
            }
        }
    }
}
