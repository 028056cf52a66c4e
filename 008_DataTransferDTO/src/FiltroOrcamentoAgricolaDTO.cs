namespace DataTransfer.DTO
{
    /// <summary>
    /// Filter of the agricultural budget and of its variable-cost sheet: one budget version and,
    /// for the sheet, one accounting account (zero for the budget: every account).
    /// </summary>
    public class FiltroOrcamentoAgricolaDTO
    {
        public int IdVersao { get; set; }
        public int IdContaContabil { get; set; }
    }
}
