using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// The document type and description of a shared file (one row per file).
    /// </summary>
    [Table(Name = "PropriedadesDeDocumentoCompartilhado")]
    public class PropriedadesDeDocumentoCompartilhadoEntity : BasicEntity
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get; set; }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get; set; }

        [Column]
        public int IdArquivo { get; set; }

        [Column]
        public int? IdTipoDeDocumento { get; set; }

        [Column]
        public string Descricao { get; set; }
    }
}
