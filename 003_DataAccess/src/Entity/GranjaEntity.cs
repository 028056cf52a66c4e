/*
 * Maps two LINQ to SQL tables: farms with a name, and user-and-farm pairs that grant access. Both
 * use auto-properties, so neither raises change notifications.
 */
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A farm.
    /// </summary>
    [Table(Name = "Granja")]
    public class GranjaEntity : BasicEntity
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get; set; }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get; set; }

        [Column]
        public string Nome { get; set; }
    }

    /// <summary>
    /// That a user may access a farm.
    /// </summary>
    [Table(Name = "PermissaoDeAcessoAGranja")]
    public class PermissaoDeAcessoAGranjaEntity : BasicEntity
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get; set; }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get; set; }

        /// <summary>
        /// Each row links one user key to one farm key; nothing in this class prevents the same
        /// pair being stored twice.
        /// </summary>
        [Column]
        public int IdUsuario { get; set; }

        [Column]
        public int IdGranja { get; set; }
    }
}
