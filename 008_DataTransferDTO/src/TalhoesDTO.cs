using System.ComponentModel;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The plots of a farm in an agricultural year, as the plot list shows them.
    /// </summary>
    public class TalhoesDTO
    {
        public BindingList<TalhaoDTO> Talhoes { get; set; }

        public class TalhaoDTO
        {
            public int IdTalhao { get; set; }
            public string Codigo { get; set; }
            public string Nome { get; set; }
            public decimal AreaUtil { get; set; }
            public int? TeorDeArgila { get; set; }
        }
    }
}
