/*
 * Maps view_ultimaVersaoDeRequisicaoDeCompra rows for read-only LINQ to SQL queries, pairing each
 * IdRequisicao with a NumeroDaVersao.
 */
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_ultimaVersaoDeRequisicaoDeCompra")]
    public class UltimaVersaoDeRequisicaoDeCompraDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdRequisicao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int NumeroDaVersao { get; set; }
    }
}
