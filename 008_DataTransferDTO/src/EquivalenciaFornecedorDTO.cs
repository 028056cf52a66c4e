namespace DataTransfer.DTO
{
    /// <summary>
    /// A supplier's code (Valor) of a class and the id of our register it stands for.
    /// </summary>
    public class EquivalenciaFornecedorDTO
    {
        public int Id { get; set; }
        public int IdFornecedor { get; set; }
        public string Classe { get; set; }
        public string Valor { get; set; }
        public int IdEquivalente { get; set; }
    }
}
