namespace DataTransfer.DTO
{
    /// <summary>
    /// Batelada de ração de um plano de produção (PlanoDeProducaoDeRacoesDTO.Bateladas). Nenhum
    /// código lê os campos de uma batelada por este DTO, por isso ele não tem membros.
    /// </summary>
    public class BateladaDeRacaoDTO
    {
    }
}
