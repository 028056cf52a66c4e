/*
 * Carries a culture's integer id and name for integration exchanges.
 */
namespace DataTransfer.DTO
{
    public class CulturaIntegracaoDTO
    {
        public int IdCultura { get; set; }
        public string Nome { get; set; }
    }
}
