using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// FIFO (PEPS) stock movement report: per item, the movements of the period with the running
    /// balance and, for each exit, the entry (supply) it was taken from.
    /// </summary>
    public class RelatorioDeMovimentacaoDeEstoquePepsDTO
    {
        public List<ItemDeEstoque> ItensDeEstoque { get; set; }

        public class ItemDeEstoque
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public string NomeDoGrupo { get; set; }
            public string AbreviaturaDaUnidade { get; set; }
            public List<Movimento> Movimentos { get; set; }
        }

        public class Movimento
        {
            public int Id { get; set; }
            public int IdItemDeEstoque { get; set; }
            public DateTime? DataReferencia { get; set; }
            public string Natureza { get; set; }
            public string Origem { get; set; }
            public string NumeroDocumento { get; set; }
            public string Historico { get; set; }
            public decimal QuantidadeDaMovimentacao { get; set; }
            public decimal ValorTotalDaMovimentacao { get; set; }
            public decimal QuantidadeSaldo { get; set; }
            public decimal ValorSaldo { get; set; }

            /// <summary>
            /// The entry an exit was taken from ("dd/MM/yy - document"), or "SEM SUPRIMENTO".
            /// </summary>
            public string DescricaoDoSuprimento { get; set; }

            public Movimento Clona()
            {
                return (Movimento)MemberwiseClone();
            }
        }
    }
}
