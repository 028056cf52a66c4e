namespace DataTransfer.DTO
{
    /// <summary>
    /// A stock adjustment waiting for approval (the data of the approval).
    /// </summary>
    public class SolicitacaoDeAjusteDeEstoqueDTO
    {
        public AjusteDeEstoqueDTO Ajuste { get; set; }
    }
}
