/*
 * Carries an investment centre's integer id and name for integration exchanges.
 */
namespace DataTransfer.DTO
{
    public class CentroDeInvestimentoIntegracaoDTO
    {
        public int IdCentroDeInvestimento { get; set; }
        public string Nome { get; set; }
    }
}
