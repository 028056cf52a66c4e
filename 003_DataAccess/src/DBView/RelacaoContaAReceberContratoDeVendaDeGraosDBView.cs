/*
 * Maps view_relacaoContaAReceberContratoDeVendaDeGraos rows for read-only LINQ to SQL queries,
 * linking an IdContaAReceber to an IdContrato and its NumeroDoContrato.
 */
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_relacaoContaAReceberContratoDeVendaDeGraos")]
    public class RelacaoContaAReceberContratoDeVendaDeGraosDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdContaAReceber { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdContrato { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NumeroDoContrato { get; set; }
    }
}
