namespace DataTransfer.DTO
{
    /// <summary>
    /// A field operation (sowing, spraying, harvest...) as the client lists and edits it; Id 0
    /// means a new operation.
    /// </summary>
    public class OperacaoAgricolaDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public int IdUnidadeDeMedida { get; set; }
        public bool Ativa { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
