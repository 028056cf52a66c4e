namespace DataTransfer.DTO
{
    /// <summary>
    /// A period of dates, both bounds included.
    /// </summary>
    public class PeriodoDTO : BasicPeriodoDTO
    {
    }
}
