namespace Domain.Compras
{
    /// <summary>
    /// The month an item of a purchase refers to (e.g. the month of a service or rent).
    /// </summary>
    public class MesDeReferenciaBO
    {
        public int Mes { get; set; }
        public int Ano { get; set; }
    }
}
