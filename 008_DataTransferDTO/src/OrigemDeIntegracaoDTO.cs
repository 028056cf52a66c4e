/*
 * Names an integration source by its numeric id and display name.
 */
namespace DataTransfer.DTO
{
    public class OrigemDeIntegracaoDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
    }
}
