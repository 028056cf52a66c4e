namespace Domain.Packing
{
    /// <summary>
    /// A packer of a packing house. A packer with no employee id is outsourced, and outsourced
    /// packers have no production targets.
    /// </summary>
    public class EmbaladeiraBO : BasicBO
    {
        public string Nome { get; set; }
        public int IdPackingHouse { get; set; }
        public int? IdFuncionario { get; set; }
    }
}
