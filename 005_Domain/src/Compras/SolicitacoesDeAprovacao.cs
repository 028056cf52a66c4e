/*
 * Builds one ParametrosDeEmail per distinct user. All of them share the SMTP settings of the
 * account named by the system parameter, and each is addressed to that user's e-mail with the
 * user's name placed before the body. A missing account, an empty list, an unknown user or a user
 * without e-mail throws and aborts the whole batch, so the caller never gets a partial list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.interfaces;
using Infra.Email;

namespace Domain.Compras
{
    /// <summary>
    /// The e-mails that ask users to pre-approve or approve a purchase document, one per user,
    /// sent through the account of system parameter ID_CONTA_EMAIL_ORDENS_DE_COMPRA.
    /// </summary>
    internal static class SolicitacoesDeAprovacao
    {
        public static List<ParametrosDeEmail> Gera(IRepositorio repositorio, IEnumerable<int> idsUsuarios, string assunto, string corpo)
        {
            // The account is looked up before any user, so a missing configuration fails even when
            // every user id is valid.
            var conta = repositorio.ContasDeEmails.ConsultaConta(repositorio.ParametrosDeSistema.ValorDeParametroAsInt("ID_CONTA_EMAIL_ORDENS_DE_COMPRA"));
            if (conta == null)
                throw new Exception("Conta de e-mail para envio de ordens de compra não configurada!");
            // A null list counts as empty, and duplicates collapse so each user gets one message:
            // ids 5, 7, 5 give two e-mails.
            var ids = (idsUsuarios ?? new List<int>()).Distinct().ToList();
            if (!ids.Any())
                throw new Exception("Nenhum usuário de destino informado!");

            var parametros = new List<ParametrosDeEmail>();
            foreach (var idUsuario in ids)
            {
                var usuario = repositorio.Usuarios.Consulta(idUsuario) ?? throw new Exception($"Usuário {idUsuario} não encontrado!");
                if (string.IsNullOrWhiteSpace(usuario.Email))
                    throw new Exception($"Usuário {usuario.Nome} sem e-mail cadastrado!");
                // The sender is the account's login when it contains "@"; otherwise it is the
                // reply-to address.
                parametros.Add(new ParametrosDeEmail
                {
                    ServidorSMTP = conta.ServidorSMTP,
                    Porta = conta.Porta,
                    Usuario = conta.Usuario,
                    Senha = conta.Senha,
                    IsSslHabilitado = conta.IsSslHabilitado,
                    Remetente = conta.Usuario != null && conta.Usuario.Contains("@") ? conta.Usuario : conta.EmailParaResposta,
                    EmailParaResposta = conta.EmailParaResposta,
                    Destinatarios = new List<string> { usuario.Email },
                    Assunto = assunto,
                    Corpo = $"{usuario.Nome},\r\n\r\n{corpo}"
                });
            }
            return parametros;
        }
    }
}
