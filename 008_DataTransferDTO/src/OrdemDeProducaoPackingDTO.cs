using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A packing production order: where it is packed, the raw material and the fields it comes
    /// from, the client and importer, the (up to three) technical sheets, and the outbound
    /// invoices related to it.
    /// </summary>
    public class OrdemDeProducaoPackingDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public int? IdPackingHouse { get; set; }
        public int? IdLavouraDeOrigem1 { get; set; }
        public int? IdLavouraDeOrigem2 { get; set; }
        public int? IdCliente { get; set; }
        public int? IdProduto { get; set; }
        public int? IdFichaTecnica1 { get; set; }
        public int? IdFichaTecnica2 { get; set; }
        public int? IdFichaTecnica3 { get; set; }
        public int? IdImportador { get; set; }
        public string NomeImportador { get; set; }
        public int IdLocalDeArmazenagemEmbalagens { get; set; }
        public DateTime DataDeLancamento { get; set; }
        public List<NotaFiscalDeSaidaDTO> NotasFiscaisDeSaida { get; set; } = new List<NotaFiscalDeSaidaDTO>();
        /// <summary>
        /// The confirmed pallets whose shipping invoice is being set (SalvaNota).
        /// </summary>
        public List<PalletDaProducaoPackingDTO> PalletsConfirmados { get; set; } = new List<PalletDaProducaoPackingDTO>();

        public class NotaFiscalDeSaidaDTO
        {
            public int IdNotaFiscalDeSaida { get; set; }
        }
    }
}
