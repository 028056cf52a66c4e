using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace Domain.Packing
{
    /// <summary>
    /// A shipment of pallets of one production order.
    /// </summary>
    public class ExpedicaoPackingBO : BasicBO
    {
        public int IdOrdemDeProducao { get; set; }
        public DateTime DataDaExpedicao { get; set; }
        public string Observacoes { get; set; }
        public List<int> IdsPallets { get; set; } = new List<int>();

        /// <summary>
        /// Every pallet must belong to the shipment's order, and a pallet goes only once.
        /// </summary>
        public void Atualiza(ExpedicaoPackingDTO dto)
        {
            var idsPallets = (dto.IdsPallets ?? new List<int>()).Distinct().ToList();
            var palletsDaOrdem = repositorio.PalletDaProducaoPacking.ListaPalletsDaOrdem(dto.IdOrdemDeProducao).Select(p => p.Id).ToList();
            if (idsPallets.Any(id => !palletsDaOrdem.Contains(id)))
                throw new Exception("Pallet não pertence à ordem de produção da expedição!");
            Id = dto.Id;
            TimeStamp = dto.TimeStamp;
            IdOrdemDeProducao = dto.IdOrdemDeProducao;
            DataDaExpedicao = dto.DataDaExpedicao;
            Observacoes = dto.Observacoes;
            IdsPallets = idsPallets;
        }
    }
}
