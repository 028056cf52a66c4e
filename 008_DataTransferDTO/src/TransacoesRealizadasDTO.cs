using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The audit trail of one or more records: who did what on which screen, newest first.
    /// </summary>
    public class TransacoesRealizadasDTO
    {
        public List<Transacao> Transacoes { get; set; }

        public class Transacao
        {
            public int Id { get; set; }
            public DateTime DataEHora { get; set; }
            public string NomeDoUsuario { get; set; }
            public string Tela { get; set; }
            public string Acao { get; set; }
            public int IdOrigem { get; set; }
            public string Parametros { get; set; }
            public string NomeDoComputadorCliente { get; set; }
            public string EnderecoIpDoComputadorCliente { get; set; }
        }
    }
}
