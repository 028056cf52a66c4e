using System;
using DataTransfer.DTO;

namespace Domain.Administracao
{
    /// <summary>
    /// An outgoing e-mail account (SMTP server, port, credentials, reply address), used to send
    /// the purchase e-mails.
    /// </summary>
    public class ContaDeEmailBO : BasicBO
    {
        public string Descricao { get; set; }
        public string ServidorSMTP { get; set; }
        public int Porta { get; set; }
        public string Dominio { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public bool IsSslHabilitado { get; set; }
        public string Token { get; set; }
        public string EmailParaResposta { get; set; }

        /// <summary>
        /// Takes the account from the screen; the description, server and a port are required.
        /// </summary>
        public void Atualiza(ContaDeEmailDTO contaDTO)
        {
            if (string.IsNullOrWhiteSpace(contaDTO.Descricao))
                throw new Exception("Descrição da conta não informada!");
            if (string.IsNullOrWhiteSpace(contaDTO.ServidorSMTP))
                throw new Exception("Servidor SMTP não informado!");
            if (contaDTO.Porta <= 0)
                throw new Exception("Porta do servidor SMTP inválida!");
            Descricao = contaDTO.Descricao;
            ServidorSMTP = contaDTO.ServidorSMTP;
            Porta = contaDTO.Porta;
            Dominio = contaDTO.Dominio;
            Usuario = contaDTO.Usuario;
            Senha = contaDTO.Senha;
            IsSslHabilitado = contaDTO.IsSslHabilitado;
            Token = contaDTO.Token;
            EmailParaResposta = contaDTO.EmailParaResposta;
            TimeStamp = contaDTO.TimeStamp ?? TimeStamp;
        }
    }
}
