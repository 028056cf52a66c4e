using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A pallet produced in a packing production order, with the boxes scanned onto it when the
    /// client sends or reads them in detail. PesoDaFichaTecnica is the net weight of one box of the
    /// pallet's technical sheet.
    /// </summary>
    public class PalletDaProducaoPackingDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public int IdPackingHouse { get; set; }
        public int IdOrdemDeProducao { get; set; }
        public int NumeroDoPallet { get; set; }
        public int IdFichaTecnica { get; set; }
        public string DescricaoDaFichaTecnica { get; set; }
        public decimal PesoDaFichaTecnica { get; set; }
        public int Caixas { get; set; }
        public decimal Volume { get; set; }
        public int? IdUltimoEvento { get; set; }
        public DateTime? DataDaConfirmacao { get; set; }
        public NotaFiscalDeRemessaDTO NotaFiscalDeRemessa { get; set; }
        public List<CaixaDTO> CaixasDetalhadas { get; set; } = new List<CaixaDTO>();

        public class CaixaDTO
        {
            public int Id { get; set; }
            public int IdEmbaladeira { get; set; }
            public DateTime DataEHoraDaBipagem { get; set; }
        }

        public class NotaFiscalDeRemessaDTO
        {
            public int Id { get; set; }
        }
    }
}
