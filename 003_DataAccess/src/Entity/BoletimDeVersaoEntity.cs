/*
 * Two LINQ to SQL row mappings with plain auto-properties: a published version bulletin, and a
 * record that ties a user to a bulletin by Id along with the moment it was viewed. Neither class
 * calls NotifyPropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A version bulletin.
    /// </summary>
    [Table(Name = "BoletimDeVersao")]
    public class BoletimDeVersaoEntity : BasicEntity
    {
        /// <summary>
        /// IsDbGenerated means the database assigns Id on insert, and LINQ to SQL reads the value
        /// back after submit.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get; set; }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get; set; }

        [Column]
        public string Versao { get; set; }

        [Column]
        public DateTime DataDePublicacao { get; set; }

        [Column]
        public string Titulo { get; set; }

        [Column]
        public string Texto { get; set; }
    }

    /// <summary>
    /// That a user has seen a version bulletin, and when.
    /// </summary>
    [Table(Name = "VisualizacaoDeBoletimDeVersao")]
    public class VisualizacaoDeBoletimDeVersaoEntity : BasicEntity
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get; set; }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get; set; }

        /// <summary>
        /// These are plain integer Ids with no mapped association, so matching a view to its
        /// bulletin and user is left to queries.
        /// </summary>
        [Column]
        public int IdBoletimDeVersao { get; set; }

        [Column]
        public int IdUsuario { get; set; }

        [Column]
        public DateTime DataEHora { get; set; }
    }
}
