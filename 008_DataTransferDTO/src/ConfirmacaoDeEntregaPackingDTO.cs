/*
 * Plain properties of one pallet's delivery confirmation within a production order, with no logic.
 */
using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Delivery confirmation of a production pallet.
    /// </summary>
    public class ConfirmacaoDeEntregaPackingDTO
    {
        public int Id { get; set; }
        /// <summary>
        /// Row version held as a byte array.
        /// </summary>
        public Byte[] TimeStamp { get; set; }
        public int IdOrdemDeProducao { get; set; }
        public int IdPalletDaProducao { get; set; }
        public DateTime DataEHora { get; set; }
        public string NomeDoRecebedor { get; set; }
        public bool IsProblema { get; set; }
        public string Observacoes { get; set; }
    }
}
