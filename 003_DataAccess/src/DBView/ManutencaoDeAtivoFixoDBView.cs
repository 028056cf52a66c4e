/*
 * Maps each row of a view onto this class for LINQ to SQL reads only: no column is a primary key,
 * so the DataContext cannot insert, update or delete it. Nullable types mark the columns that may
 * come back empty, and the non-nullable ones must never be NULL in the view.
 */
using System;
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    /// <summary>
    /// Read-only mapping of viewManutencaoDeAtivoFixo: the maintenances of the fixed assets with the
    /// names of their item, category, year, business unit, farm, unit of measure and supplier.
    /// </summary>
    [Table(Name = "viewManutencaoDeAtivoFixo")]
    public class ManutencaoDeAtivoFixoDBView
    {
        /// <summary>
        /// Id is a plain column here, not a key, and UpdateCheck.Never on every column keeps all of
        /// them out of concurrency checks.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int Id { get; set; }

        /// <summary>
        /// IdItemDeImobilizado is a nullable int, so a maintenance with no fixed-asset item reads
        /// as null rather than failing.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdItemDeImobilizado { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime? Data { get; set; }

        /// <summary>
        /// Unlike the other foreign ids here, IdAnoAgricola is a non-nullable int, so a NULL in
        /// that view column makes reading the row fail.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdAnoAgricola { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdFazenda { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdUnidadeDeMedida { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdFornecedor { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Descricao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string CodigoDeFrota { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Categoria { get; set; }

        /// <summary>
        /// LeituraHorimetro is nullable, so an absent reading comes back as null rather than zero,
        /// and sums over it must handle null.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? LeituraHorimetro { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string AnoFormatado { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string UnidadeDeNegocio { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Fazenda { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string TipoDeManutencao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Especificacoes { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string AbreviaturaDaUnidadeDeMedida { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? ValorLiquido { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Especialidade { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Documento { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NumeroOS { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NumeroDoDocumento { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NomeDoFornecedor { get; set; }

        /// <summary>
        /// IdItemDeEstoque is nullable like the other optional ids, so a row with no stock item
        /// reads as null.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdItemDeEstoque { get; set; }
    }
}
