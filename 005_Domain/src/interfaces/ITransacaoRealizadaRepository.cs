using Domain.Administracao;

namespace Domain.interfaces
{
    public interface ITransacaoRealizadaRepository
    {
        /// <summary>
        /// The newest entry of the screen and action, or null when there is none.
        /// </summary>
        TransacaoRealizadaBO ConsultaUltimaTransacao(string tela, string acao);
    }
}
