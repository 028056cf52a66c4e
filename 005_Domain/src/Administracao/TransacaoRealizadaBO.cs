using System;

namespace Domain.Administracao
{
    /// <summary>
    /// An entry of the audit trail: what a user did (Acao) on a screen (Tela) to an object, and when.
    /// </summary>
    public class TransacaoRealizadaBO : BasicBO
    {
        public DateTime DataEHora { get; set; }
        public int? IdUsuario { get; set; }
        public string Tela { get; set; }
        public string Acao { get; set; }
        public int IdOrigem { get; set; }
    }
}
