using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Vendas
{
    /// <summary>
    /// The client's confirmation that an outgoing invoice was delivered: when, with which of the
    /// client's documents, and per invoice item the quantity received and its apportionment to
    /// grain sale contracts.
    /// </summary>
    public class ConfirmacaoDeEntregaBO : BasicBO
    {
        public int IdNota { get; set; }
        public DateTime DataDaEntrega { get; set; }
        public string NumeroNFEntrada { get; set; }
        public string NumeroRomaneioEntrada { get; set; }
        public string NumeroTicketEntrada { get; set; }
        public string Observacoes { get; set; }

        public List<Item> Itens { get; } = new List<Item>();

        /// <summary>
        /// A confirmed invoice item; Quantidade is null while the client has not confirmed it.
        /// </summary>
        public class Item : BasicBO
        {
            public int IdConfirmacao { get; set; }
            public int IdItemDeNota { get; set; }
            public decimal? Quantidade { get; set; }

            /// <summary>
            /// The value the client confirmed for the item; null when only the quantity was
            /// confirmed (the value then follows the invoice item's unit value).
            /// </summary>
            public decimal? ValorTotal { get; set; }

            public List<ApropriacaoPorContrato> ApropriacoesAContratos { get; } = new List<ApropriacaoPorContrato>();

            /// <summary>
            /// The apportionment to that contract, or null when the item has none (or no contract
            /// is given).
            /// </summary>
            public ApropriacaoPorContrato ApropriacaoDoContrato(int? idContrato)
            {
                return ApropriacoesAContratos.FirstOrDefault(a => a.IdContrato == idContrato);
            }
        }

        /// <summary>
        /// The part of a confirmed item that counts toward a grain sale contract.
        /// </summary>
        public class ApropriacaoPorContrato : BasicBO
        {
            public int IdItemDeConfirmacaoDeEntrega { get; set; }
            public int IdContrato { get; set; }
            public decimal Quantidade { get; set; }
        }
    }
}
