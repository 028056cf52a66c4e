using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace Domain.Packing
{
    /// <summary>
    /// A pallet produced in a production order: how many boxes of which technical sheet, and the
    /// packed volume (kg).
    /// </summary>
    public class PalletDaProducaoPackingBO : BasicBO
    {
        private FichaTecnicaPackingBO fichaTecnica;
        private int idFichaTecnica;

        public int IdOrdemDeProducao { get; set; }
        public int NumeroDoPallet { get; set; }
        public int Caixas { get; set; }
        public decimal Volume { get; set; }
        /// <summary>
        /// The last event of the pallet (its delivery confirmation), when there is one.
        /// </summary>
        public int? IdUltimoEvento { get; set; }
        public DateTime? DataDaConfirmacao { get; set; }
        public int? IdNotaFiscalDeRemessa { get; set; }
        /// <summary>
        /// The boxes scanned onto the pallet, when they were loaded with it.
        /// </summary>
        public List<CaixaBO> CaixasDetalhadas { get; } = new List<CaixaBO>();

        public int IdFichaTecnica
        {
            get { return idFichaTecnica; }
            set
            {
                if (idFichaTecnica == value) return;
                idFichaTecnica = value;
                // The sheet is reloaded for the new id.
                fichaTecnica = null;
                OnPropertyChanged(nameof(IdFichaTecnica));
            }
        }

        /// <summary>
        /// Loaded on first use and kept; a sheet that does not exist throws. The sheet and its
        /// items work through this pallet's repository when they have none of their own.
        /// </summary>
        public FichaTecnicaPackingBO FichaTecnica
        {
            get
            {
                if (fichaTecnica != null) return fichaTecnica;
                fichaTecnica = repositorio.FichasTecnicasPacking.ConsultaFicha(IdFichaTecnica);
                if (fichaTecnica == null) throw new Exception(string.Format("Ficha técnica {0} não encontrada!", IdFichaTecnica));
                fichaTecnica.Repositorio = fichaTecnica.Repositorio ?? repositorio;
                foreach (FichaTecnicaPackingBO.ItemBO item in fichaTecnica.Itens)
                    item.Repositorio = item.Repositorio ?? fichaTecnica.Repositorio;
                return fichaTecnica;
            }
        }

        /// <summary>
        /// Copies the pallet's order, sheet and number and, when the request lists boxes, replaces
        /// the detailed boxes by them. Box count and volume are left to the caller, and the delivery
        /// and invoice columns to their own jobs. The order must exist and the sheet must be one of
        /// its three sheets.
        /// </summary>
        public void Atualiza(PalletDaProducaoPackingDTO dto)
        {
            var ordem = repositorio.OrdemDeProducaoPacking.ConsultaOrdem(dto.IdOrdemDeProducao);
            if (ordem == null)
                throw new Exception(string.Format("Ordem de produção {0} não encontrada!", dto.IdOrdemDeProducao));
            if (dto.IdFichaTecnica != ordem.IdFichaTecnica1 && dto.IdFichaTecnica != ordem.IdFichaTecnica2 && dto.IdFichaTecnica != ordem.IdFichaTecnica3)
                throw new Exception(string.Format("Ficha técnica {0} não pertence à ordem de produção {1}!", dto.IdFichaTecnica, dto.IdOrdemDeProducao));
            Id = dto.Id;
            TimeStamp = dto.TimeStamp;
            IdOrdemDeProducao = dto.IdOrdemDeProducao;
            IdFichaTecnica = dto.IdFichaTecnica;
            NumeroDoPallet = dto.NumeroDoPallet;
            CaixasDetalhadas.Clear();
            CaixasDetalhadas.AddRange((dto.CaixasDetalhadas ?? new List<PalletDaProducaoPackingDTO.CaixaDTO>()).Select(c => new CaixaBO
            {
                Id = c.Id,
                IdPalletDaProducao = Id,
                IdEmbaladeira = c.IdEmbaladeira,
                DataEHoraDaBipagem = c.DataEHoraDaBipagem
            }));
        }

        /// <summary>
        /// A box scanned onto a pallet by a packer.
        /// </summary>
        public class CaixaBO : BasicBO
        {
            public int IdPalletDaProducao { get; set; }
            public int IdEmbaladeira { get; set; }
            public DateTime DataEHoraDaBipagem { get; set; }
        }
    }
}
