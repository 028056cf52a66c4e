using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A manual stock adjustment: an entry or withdrawal of an item at a location, as the client
    /// sends it (MovimentoDeEstoqueBO.Atualiza turns it into a movement).
    /// </summary>
    public class AjusteDeEstoqueDTO
    {
        public byte[] TimeStamp { get; set; }
        public string Codigo { get; set; }
        public ItemDTO Item { get; set; }
        public LocalDTO Local { get; set; }
        public LoteDTO Lote { get; set; }

        /// <summary>
        /// "ENTRADA" or "SAIDA".
        /// </summary>
        public string Natureza { get; set; }
        public string NumeroDoDocumento { get; set; }
        public DateTime DataReferencia { get; set; }
        public decimal Quantidade { get; set; }
        public decimal CustoMedio { get; set; }
        public decimal Valor { get; set; }
        public string Historico { get; set; }
        /// <summary>
        /// The entry that values the adjustment (debit and credit accounts).
        /// </summary>
        public LancamentoContabilDTO LancamentoContabil { get; set; }

        public class ItemDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public int IdUnidade { get; set; }
        }

        public class LocalDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class LoteDTO
        {
            public int Id { get; set; }
            public string Numero { get; set; }
        }
    }
}
