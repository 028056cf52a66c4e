namespace DataTransfer.DTO
{
    /// <summary>
    /// The stock report by storage place; RelatorioDeEstoquePorLocalReader holds one and reads no member of it.
    /// </summary>
    public class RelatorioDeEstoquePorLocalDTO
    {
    }
}
