/*
 * Maps view_processo rows for LINQ to SQL queries: an Origem and IdOrigem, an Operacao and
 * Situacao, and creation and update details, each with an event id, date and time, user id and
 * user name. No column is a primary key and each skips update checks, so the type is read-only.
 */
using System.Data.Linq.Mapping;
using System;

namespace DataAccess.DBView
{
    [Table(Name = "view_processo")]
    public class ProcessoDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int Id { get; set; }

        /// <summary>
        /// Mapped as plain binary data; it is not marked IsVersion, so LINQ to SQL does not use it
        /// as a row version.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public byte[] TimeStamp { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Origem { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdOrigem { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Operacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Situacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string DadosCriacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdEventoCriacao { get; set; }

        /// <summary>
        /// Both creation and update dates are non-nullable, so the view must fill
        /// DataEHoraAtualizacao even for a row that was never updated.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime DataEHoraCriacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdUsuarioCriacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NomeUsuarioCriacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdEventoAtualizacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime DataEHoraAtualizacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdUsuarioAtualizacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NomeUsuarioAtualizacao { get; set; }
    }
}
