/*
 * Describes one stock movement for integration. The reference date travels as a yyyyMMdd string,
 * and related records are nested as small types holding an id plus one label: item, group, storage
 * location, unit, account, cost centre, asset, culture, farm and plot. Quantities and values are
 * decimals, while horimeter and area are nullable. The write-only DateTime property is the class's
 * only member that derives one field from another.
 */
using System;
using System.Runtime.Serialization;

namespace DataTransfer.DTO
{
    public class MovimentoDeEstoqueIntegracaoDTO
    {
        /// <summary>
        /// Assigning a DateTime writes it into DataReferencia with the time dropped. For example,
        /// day 7 of month 3 of year 5 becomes "00050307". The property has no getter, and
        /// IgnoreDataMember keeps it out of data-contract serialization.
        /// </summary>
        [IgnoreDataMember]
        public DateTime DataReferenciaAsDateTime { set => DataReferencia = value.ToString("yyyyMMdd"); }
        /// <summary>
        /// Eight-digit year-month-day string, set either directly or through
        /// DataReferenciaAsDateTime. Whichever assignment runs last wins.
        /// </summary>
        public string DataReferencia { get; set; }
        public int IdMovimento { get; set; }
        public string Natureza { get; set; }
        public ItemDeEstoqueDTO Item { get; set; }
        public GrupoDeEstoqueDTO Grupo { get; set; }
        public LocalDeArmazenagemDTO LocalDeArmazenagem { get; set; }
        public UnidadeDeMedidaDTO Unidade { get; set; }
        public ContaContabilDTO Conta { get; set; }
        public CentroDeCustoDTO CentroDeCusto { get; set; }
        public ItemDeImobilizadoDTO Imobilizado { get; set; }
        public CulturaDTO Cultura { get; set; }
        public FazendaDTO Fazenda { get; set; }
        public TalhaoDTO Talhao { get; set; }
        public string Lote { get; set; }
        public string Documento { get; set; }
        public string Requisitante { get; set; }
        public string Historico { get; set; }
        public decimal? Horimetro { get; set; }
        public decimal Quantidade { get; set; }
        public decimal ValorUnitario { get; set; }
        /// <summary>
        /// Stored on its own rather than computed from Quantidade and ValorUnitario, so nothing
        /// here keeps the three consistent.
        /// </summary>
        public decimal ValorTotal { get; set; }
        public decimal? Area { get; set; }
        public string Usuario { get; set; }



        /// <summary>
        /// Each nested reference type carries only an Id and the one label field the exchange
        /// needs. Their names repeat types nested in other DTOs of this namespace, but the property
        /// names differ.
        /// </summary>
        public class ItemDeEstoqueDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class GrupoDeEstoqueDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class LocalDeArmazenagemDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class UnidadeDeMedidaDTO
        {
            public int Id { get; set; }
            public string Abreviatura { get; set; }
        }

        public class ContaContabilDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        /// <summary>
        /// An asset is labelled by a fleet code and a description rather than by a single name.
        /// </summary>
        public class ItemDeImobilizadoDTO
        {
            public int Id { get; set; }
            public string CodigoDeFrota { get; set; }
            public string Descricao { get; set; }
        }

        public class CentroDeCustoDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class CulturaDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class FazendaDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        /// <summary>
        /// A plot is identified by its code rather than by a name.
        /// </summary>
        public class TalhaoDTO
        {
            public int Id { get; set; }
            public string Codigo { get; set; }
        }
    }
}
