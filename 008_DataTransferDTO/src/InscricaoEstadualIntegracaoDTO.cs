/*
 * Carries a state registration's id, its owning company id, number and description.
 */
namespace DataTransfer.DTO
{
    public class InscricaoEstadualIntegracaoDTO
    {
        public int IdInscricaoEstadual { get; set; }
        public int IdEmpresa { get; set; }
        public string Numero { get; set; }
        public string Descricao { get; set; }
    }
}
