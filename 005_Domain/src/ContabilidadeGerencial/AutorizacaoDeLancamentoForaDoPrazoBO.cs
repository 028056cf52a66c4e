using System;

namespace Domain.ContabilidadeGerencial
{
    /// <summary>
    /// Lets a user post accounting entries dated from DataInicial to DataFinal after the
    /// accounting deadline has closed.
    /// </summary>
    public class AutorizacaoDeLancamentoForaDoPrazoBO : BasicBO
    {
        public int IdUsuario { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
    }
}
