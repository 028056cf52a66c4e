/*
 * Reads view_categoriasDeClienteFornecedor through LINQ to SQL, pairing each IdClienteFornecedor
 * with one Categorias string; read-only, as no column is a primary key.
 */
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_categoriasDeClienteFornecedor")]
    public class CategoriasDeClienteFornecedorDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdClienteFornecedor { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Categorias { get; set; }
    }
}
