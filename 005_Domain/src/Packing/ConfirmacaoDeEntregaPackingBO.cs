using System;
using DataTransfer.DTO;

namespace Domain.Packing
{
    /// <summary>
    /// Confirmation that a production pallet was delivered: when, to whom, and whether there was
    /// a problem.
    /// </summary>
    public class ConfirmacaoDeEntregaPackingBO : BasicBO
    {
        public int IdOrdemDeProducao { get; set; }
        public int IdPalletDaProducao { get; set; }
        public DateTime DataEHora { get; set; }
        public string NomeDoRecebedor { get; set; }
        public bool IsProblema { get; set; }
        public string Observacoes { get; set; }

        /// <summary>
        /// Copies the client's values, the TimeStamp included, so the update is checked against
        /// the version the client read. The Id stays as it is: a new confirmation gets its number
        /// when it is saved.
        /// </summary>
        public void Atualiza(ConfirmacaoDeEntregaPackingDTO confirmacaoDTO)
        {
            IdOrdemDeProducao = confirmacaoDTO.IdOrdemDeProducao;
            IdPalletDaProducao = confirmacaoDTO.IdPalletDaProducao;
            DataEHora = confirmacaoDTO.DataEHora;
            NomeDoRecebedor = confirmacaoDTO.NomeDoRecebedor;
            IsProblema = confirmacaoDTO.IsProblema;
            Observacoes = confirmacaoDTO.Observacoes;
            TimeStamp = confirmacaoDTO.TimeStamp;
        }
    }
}
