/*
 * Holds a list of item ids and one decimal rate, with change notification woven into its setters.
 */
using PropertyChanged;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    [AddINotifyPropertyChangedInterface]
    public class AlteracaoDeTaxaDeValorResidualDTO
    {
        public List<int> IdsItens { get; set; }
        public decimal Taxa { get; set; }
    }
}
