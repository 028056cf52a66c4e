/*
 * Holds a fleet service order as a tree: the order, its items, and each item's time entries, all
 * plain properties. Both lists start empty, not null, so a reader can enumerate them without a
 * null check.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO.IntegracaoFrotas
{
    /// <summary>
    /// A fleet service order with its items, each with its task, its proximity and its time
    /// entries.
    /// </summary>
    public class OrdemDeServicoDTO
    {
        public int Id { get; set; }
        public int IdEmpresa { get; set; }
        public string Numero { get; set; }
        public DateTime DataDeAbertura { get; set; }
        /// <summary>
        /// Nullable, so an order may have no closing date.
        /// </summary>
        public DateTime? DataDeEncerramento { get; set; }
        public string Descricao { get; set; }
        public string Situacao { get; set; }
        public List<Item> Itens { get; set; } = new List<Item>();

        public class Item
        {
            public int Id { get; set; }
            public string Tarefa { get; set; }
            public string Proximidade { get; set; }
            public List<ApontamentoDeTempo> ApontamentosDeTempo { get; set; } = new List<ApontamentoDeTempo>();
        }

        public class ApontamentoDeTempo
        {
            public int Id { get; set; }
            public DateTime DataEHoraInicio { get; set; }
            /// <summary>
            /// Nullable, so a time entry may have a start and no end; no duration can be taken from
            /// it until both are set.
            /// </summary>
            public DateTime? DataEHoraTermino { get; set; }
        }
    }
}
