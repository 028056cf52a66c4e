using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A feature of the client's interface (its Id is the one the client checks).
    /// </summary>
    [Table(Name = "ElementoDeInterface")]
    public class ElementoDeInterfaceEntity : BasicEntity
    {
        [Column(IsPrimaryKey = true)]
        public override int Id { get; set; }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get; set; }

        [Column]
        public string Descricao { get; set; }

        [Column]
        public int? IdElementoPai { get; set; }
    }

    /// <summary>
    /// The permissions as a version of the tree saved them, kept so the save can be reverted.
    /// </summary>
    [Table(Name = "PermissaoPorFuncionalidadeDeVersao")]
    public class PermissaoPorFuncionalidadeDeVersaoEntity : BasicEntity
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get; set; }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get; set; }

        [Column]
        public int IdVersao { get; set; }

        [Column]
        public int IdPerfil { get; set; }

        [Column]
        public int IdElementoDeInterface { get; set; }
    }
}
