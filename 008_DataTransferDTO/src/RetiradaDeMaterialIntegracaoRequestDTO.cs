/*
 * Requests a material withdrawal from one storage location for one cost centre, with a document
 * number and items giving stock item, optional lot and quantity.
 */
using Infra.TypeExtension;
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class RetiradaDeMaterialIntegracaoRequestDTO
    {
        public string Data { get; set; }
        /// <summary>
        /// Parsed from Data on every read, and a null ToDateTime result becomes DateTime.MinValue.
        /// </summary>
        public DateTime DataConvertida { get { return Data.ToDateTime() ?? DateTime.MinValue; } }
        public int IdLocalDeArmazenagem { get; set; }
        public int IdCentroDeCusto { get; set; }
        public string NumeroDoDocumento { get; set; }
        public List<Item> Itens { get; set; }

        public class Item
        {
            public int IdItemDeEstoque { get; set; }
            public int? IdLote { get; set; }
            public decimal Quantidade { get; set; }
            /// <summary>
            /// This dynamic slot is excluded from data-contract serialization, so it holds only
            /// values set in process.
            /// </summary>
            [System.Runtime.Serialization.IgnoreDataMember]
            public dynamic ItemDaFichaDeEstoque { get; set; }
        }
    }
}
