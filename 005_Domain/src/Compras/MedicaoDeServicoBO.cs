using System;
using System.Linq;
using Constants.VO;
using DataTransfer.DTO;

namespace Domain.Compras
{
    /// <summary>
    /// A service measurement of a purchase order. One above the contracted quantity waits for an
    /// approval; Aprovacao keeps that approval's situation (SituacaoDeAprovacaoVO).
    /// </summary>
    public class MedicaoDeServicoBO : BasicBO
    {
        public int? IdOrdemDeCompra { get; set; }
        public DateTime? Data { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }
        public int? Aprovacao { get; set; }

        public bool IsPendente => Aprovacao == SituacaoDeAprovacaoVO.Pendente;

        /// <summary>
        /// Copies the screen's measurement. When the order's measurements, this one included, go
        /// beyond the quantity the order contracted, the measurement waits for an approval;
        /// within it, it needs none.
        /// </summary>
        public void Atualiza(MedicaoDeServicoDTO medicaoDTO)
        {
            var ordem = repositorio.OrdensDeCompras.Consulta(medicaoDTO.IdOrdemDeCompra);
            if (ordem == null)
                throw new Exception("Ordem de compra não encontrada!");
            IdOrdemDeCompra = medicaoDTO.IdOrdemDeCompra;
            Data = medicaoDTO.Data;
            Quantidade = medicaoDTO.Quantidade;
            Valor = medicaoDTO.Valor;
            TimeStamp = medicaoDTO.TimeStamp;
            decimal medido = repositorio.MedicoesDeServicos.ListaMedicoesDaOrdem(ordem.Id).Where(m => m.Id != Id).Sum(m => m.Quantidade) + Quantidade;
            Aprovacao = medido > ordem.Itens.Sum(i => i.Quantidade) ? SituacaoDeAprovacaoVO.Pendente : (int?)null;
        }
    }
}
