namespace Domain.interfaces
{
    /// <summary>
    /// The agenda of obligations and its notices.
    /// </summary>
    public partial interface IRepositorio
    {
        INotificacaoDeObrigacaoRepository NotificacoesDeObrigacoes { get; }
    }
}
