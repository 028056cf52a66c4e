/*
 * Builds one e-mail per fleet service order from the configured account and the order's data, and
 * sends a list of them. GeraNotificacoes makes every check while it builds the list, so one
 * refused order throws before any list comes back. A caller that sends only what it got therefore
 * sends nothing from a batch that has a fault. EnviaNotificacoes then takes that list and sends
 * each notice in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.interfaces;
using Infra.Email;

namespace Domain.Frotas
{
    /// <summary>
    /// The e-mail notices of fleet service orders to their clients (the e-mail of the client's
    /// first address), sent through the account of system parameter
    /// ID_CONTA_EMAIL_ORDENS_DE_SERVICOS_FROTAS.
    /// </summary>
    public class NotificacaoDeOrdemDeServicoFrotasService
    {
        private readonly IRepositorio repositorio;

        public NotificacaoDeOrdemDeServicoFrotasService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// One notice per order; an unknown order or a client without e-mail is refused.
        /// </summary>
        public List<ParametrosDeEmail> GeraNotificacoes(List<int> idsOrdens)
        {
            // The account id comes from the system parameter. If the account lookup returns null,
            // the whole batch stops before any order is read.
            var conta = repositorio.ContasDeEmails.ConsultaConta(repositorio.ParametrosDeSistema.ValorDeParametroAsInt("ID_CONTA_EMAIL_ORDENS_DE_SERVICOS_FROTAS"));
            if (conta == null)
                throw new Exception("Conta de e-mail para envio de ordens de serviço frotas não configurada!");
            var ordens = repositorio.OrdensDeServicosFrotas.ListaOrdensIdentificadas(idsOrdens);
            // Distinct ids are counted, so repeats do not fail by themselves. For ids 5, 5 and 8,
            // the repository must return 2 orders.
            if (ordens.Count != idsOrdens.Distinct().Count())
                throw new Exception("Uma ou mais ordens não foram encontradas!");
            // ToList runs the projection at once, so an order without e-mail throws here and no
            // notice of the batch is returned.
            return ordens.Select(ordem =>
            {
                if (string.IsNullOrWhiteSpace(ordem.EmailDoCliente))
                    throw new Exception($"Cliente da ordem de serviço {ordem.Numero} sem e-mail cadastrado!");
                // The sender is the account user when it contains '@', otherwise the reply-to
                // address; user 'frota' falls back to EmailParaResposta. The body adds the closing
                // date only when it is set, and shows the value with two decimals and group
                // separators.
                return new ParametrosDeEmail
                {
                    ServidorSMTP = conta.ServidorSMTP,
                    Porta = conta.Porta,
                    Usuario = conta.Usuario,
                    Senha = conta.Senha,
                    IsSslHabilitado = conta.IsSslHabilitado,
                    Remetente = conta.Usuario != null && conta.Usuario.Contains("@") ? conta.Usuario : conta.EmailParaResposta,
                    EmailParaResposta = conta.EmailParaResposta,
                    Destinatarios = new List<string> { ordem.EmailDoCliente },
                    Assunto = $"Ordem de serviço {ordem.Numero}",
                    Corpo = $"Ordem de serviço {ordem.Numero}, aberta em {ordem.DataDeAbertura:dd/MM/yyyy}"
                            + (ordem.DataDeEncerramento.HasValue ? $" e encerrada em {ordem.DataDeEncerramento:dd/MM/yyyy}" : "")
                            + $".\r\n\r\n{ordem.Descricao}\r\n\r\nSituação: {ordem.Situacao}\r\nValor: {ordem.Valor:#,##0.00}"
                };
            }).ToList();
        }

        public void EnviaNotificacoes(List<ParametrosDeEmail> notificacoes)
        {
            // Each notice gets a new EmailSender. If Send throws, the loop stops: notices already
            // sent stay sent and the later ones are not sent.
            foreach (var notificacao in notificacoes)
                new EmailSender().Send(notificacao, null);
        }
    }
}
