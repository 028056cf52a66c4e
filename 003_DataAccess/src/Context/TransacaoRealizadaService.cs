using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.dto;

namespace DataAccess.Context
{
    /// <summary>
    /// Writes the audit log: one TransacaoRealizada row per record touched, naming the screen
    /// (tabela), the action and the user. The rows are submitted on the current unit of work, so
    /// they belong to the same transaction as the change they record and are undone with it.
    /// </summary>
    public class TransacaoRealizadaService
    {
        private const int TamanhoDosParametros = 250;

        public void Salva(string sessionId, string tabela, string acao)
        {
            Salva(sessionId, tabela, acao, 0);
        }

        public void Salva(string sessionId, string tabela, string acao, int idObjeto, string parametros = null)
        {
            Salva(sessionId, tabela, acao, new[] { idObjeto }, parametros);
        }

        public void Salva(string sessionId, string tabela, string acao, IEnumerable<int> ids, string parametros = null)
        {
            Session session = SessionController.GetSession(sessionId);
            if (session == null)
                throw new Exception("Sessão inválida!");
            grava(tabela, acao, ids, parametros, session.Usuario?.Id, session.Usuario?.Nome,
                  session.NomeDoComputadorCliente, session.EnderecoIpDoComputadorCliente);
        }

        /// <summary>
        /// Without a session (scheduled jobs): the change is attributed to the user of the unit
        /// of work, if any.
        /// </summary>
        public void Salva(string tabela, string acao, IEnumerable<int> ids)
        {
            int idUsuario = WorkingUnit.GetDb()?.IdUsuario ?? 0;
            grava(tabela, acao, ids, null, idUsuario == 0 ? (int?)null : idUsuario, null, Environment.MachineName, null);
        }

        /// <summary>
        /// A login attempt, recorded with the credentials it was made with (no user id).
        /// </summary>
        public void Salva(CredenciaisDeUsuario credenciais, string tabela, string acao, string parametros)
        {
            grava(tabela, acao, new[] { 0 }, parametros, null, credenciais?.NomeDoUsuario,
                  credenciais?.NomeDoComputadorCliente, credenciais?.EnderecoIpDoComputadorCliente);
        }

        private void grava(string tabela, string acao, IEnumerable<int> ids, string parametros, int? idUsuario, string nomeDoUsuario,
                           string nomeDoComputador, string enderecoIp)
        {
            AppDataContext db = WorkingUnit.GetDb();
            if (db == null)
                throw new InvalidOperationException("Unidade de trabalho não iniciada.");
            if (parametros != null && parametros.Length > TamanhoDosParametros)
                parametros = parametros.Substring(0, TamanhoDosParametros);
            DateTime agora = DateTime.Now;
            var tabelaDeTransacoes = db.GetTable<TransacaoRealizadaEntity>();
            foreach (int id in ids.Distinct())
            {
                tabelaDeTransacoes.InsertOnSubmit(new TransacaoRealizadaEntity
                {
                    DataEHora = agora,
                    IdUsuario = idUsuario,
                    NomeDoUsuario = nomeDoUsuario,
                    Tela = tabela,
                    Acao = acao,
                    IdOrigem = id,
                    Parametros = parametros,
                    NomeDoComputadorCliente = nomeDoComputador,
                    EnderecoIpDoComputadorCliente = enderecoIp
                });
            }
            db.SubmitChanges();
        }
    }
}
