using System.Collections.Generic;
using System.Linq;

namespace DataTransfer.DTO
{
    /// <summary>
    /// How a value is split among ledger accounts (with cost centre, business unit, rural
    /// property and client or supplier) in a company's accounting.
    /// </summary>
    public class ClassificacaoContabilDTO
    {
        public int IdEmpresa { get; set; }
        public List<Item> Itens { get; set; }

        public class Item
        {
            public decimal Valor { get; set; }
            public int IdContaContabil { get; set; }
            public int? IdCentroDeCustos { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
            public int? IdImovelRural { get; set; }
            public int? IdClienteFornecedor { get; set; }

            public Item Clona()
            {
                return (Item)MemberwiseClone();
            }
        }

        /// <summary>
        /// A deep copy: the items are new objects, so changing the copy leaves this one as is.
        /// </summary>
        public ClassificacaoContabilDTO Clona()
        {
            return new ClassificacaoContabilDTO
            {
                IdEmpresa = IdEmpresa,
                Itens = Itens?.Select(i => i.Clona()).ToList()
            };
        }
    }
}
