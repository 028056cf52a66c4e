/*
 * Carries one service contract as a three-level tree, contract to items to instalments, with the
 * company and client names next to their ids so a screen can show them without another lookup.
 */
using System;
using System.ComponentModel;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A service contract with its items and each item's instalments. ValorTotal of an item is
    /// the sum of its instalments and ValorMensal their average (zero without instalments).
    /// </summary>
    public class ContratoDeServicosDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public string Numero { get; set; }
        public int IdEmpresa { get; set; }
        public string NomeDaEmpresa { get; set; }
        public int IdCliente { get; set; }
        public string NomeDoCliente { get; set; }
        public DateTime DataInicio { get; set; }
        /// <summary>
        /// A null DataTermino leaves the contract with no end date.
        /// </summary>
        public DateTime? DataTermino { get; set; }
        public string Observacoes { get; set; }
        /// <summary>
        /// BindingList, unlike List, raises ListChanged when entries are added or removed, so a
        /// bound grid shows the edits.
        /// </summary>
        public BindingList<ItemDTO> Itens { get; set; }

        public class ItemDTO
        {
            public int Id { get; set; }
            public int IdContrato { get; set; }
            public string Descricao { get; set; }
            public string FormaDeRemuneracao { get; set; }
            public bool Ativo { get; set; }
            public decimal ValorTotal { get; set; }
            /// <summary>
            /// With instalments of 100, 100 and 130, ValorTotal is 330 and ValorMensal 110.
            /// </summary>
            public decimal ValorMensal { get; set; }
            public BindingList<ParcelaDTO> Parcelas { get; set; }
        }

        public class ParcelaDTO
        {
            public int Id { get; set; }
            public int IdItem { get; set; }
            public int Numero { get; set; }
            public DateTime DataDeVencimento { get; set; }
            public decimal Valor { get; set; }
        }
    }
}
