using System;
using Constants.Constants;

namespace Domain.Administracao
{
    /// <summary>
    /// An obligation of the agenda (AGENDA DE OBRIGAÇÕES): due on DataDeVencimento, assigned to a
    /// user, who is notified from DiasDeAntecedencia days before it falls due while it is open.
    /// </summary>
    public class ObrigacaoAgendadaBO : BasicBO
    {
        public string Descricao { get; set; }
        public DateTime DataDeVencimento { get; set; }
        public string Situacao { get; set; }
        public int IdUsuarioResponsavel { get; set; }
        public int DiasDeAntecedencia { get; set; }

        /// <summary>
        /// The notice of the day for the responsible user, or null when the obligation is not open
        /// ("Em aberto" or "Em andamento") or its notice period has not begun. An overdue open
        /// obligation is notified as such; the notice expires at the end of the day.
        /// </summary>
        public NotificacaoDeObrigacaoBO Notifica(DateTime hoje)
        {
            if (Situacao != SituacaoDeObrigacao.EmAberto && Situacao != SituacaoDeObrigacao.EmAndamento)
                return null;
            if (DataDeVencimento.Date.AddDays(-DiasDeAntecedencia) > hoje.Date)
                return null;

            bool vencida = DataDeVencimento.Date < hoje.Date;
            return new NotificacaoDeObrigacaoBO
            {
                IdAgendaDeObrigacao = Id,
                IdUsuario = IdUsuarioResponsavel,
                DataEHora = DateTime.Now,
                Titulo = vencida ? "Obrigação vencida" : "Obrigação a vencer",
                Mensagem = $"{Descricao} {(vencida ? "venceu" : "vence")} em {DataDeVencimento:dd/MM/yyyy} ({Situacao}).",
                DataDeExpiracao = hoje.Date.AddDays(1)
            };
        }
    }

    /// <summary>
    /// A notice given of an obligation (HISTÓRICO DE NOTIFICAÇÃO DE OBRIGAÇÃO), shown to the user
    /// among the system notices until DataDeExpiracao.
    /// </summary>
    public class NotificacaoDeObrigacaoBO : BasicBO
    {
        public int IdAgendaDeObrigacao { get; set; }
        public int IdUsuario { get; set; }
        public DateTime DataEHora { get; set; }
        public string Titulo { get; set; }
        public string Mensagem { get; set; }
        public DateTime DataDeExpiracao { get; set; }
    }
}
