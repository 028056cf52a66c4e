/*
 * Maps each row of a view onto this class for LINQ to SQL reads only; without a primary-key column
 * the DataContext will not insert, update or delete it. Counts and weights come as Entrada and
 * Saida pairs of nullable columns, and sums over them must treat null as absent rather than as
 * zero.
 */
using System;
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    /// <summary>
    /// Read-only view of the herd movements, each on its entry or exit side (view_movimentoDeAnimal).
    /// </summary>
    [Table(Name = "view_movimentoDeAnimal")]
    public class MovimentoDeAnimalDBView
    {
        /// <summary>
        /// IdMovimentoDeRebanho is not a key here, and UpdateCheck.Never on every column keeps all
        /// of them out of concurrency checks.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdMovimentoDeRebanho { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime Data { get; set; }

        /// <summary>
        /// IdEmpresa, IdLocal, IdLote and IdTipoDeMovimento are non-nullable, so a NULL in any of
        /// them in the view makes reading that row fail.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdEmpresa { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdLocal { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NomeDoLocal { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdLote { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NumeroDoLote { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdTipoDeMovimento { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Natureza { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NumeroDaGTA { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdEmpresaGTA { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NomeDaEmpresaGTA { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// IdTransferencia and IdPesagemVacinacao are nullable, so a movement linked to neither
        /// reads both as null.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdTransferencia { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdPesagemVacinacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? NumeroDeAnimaisEntrada { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? NumeroDeAnimaisSaida { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? PesoEntrada { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? GanhoDePeso { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? PesoSaida { get; set; }
    }
}
