using System.Collections.Generic;
using DataTransfer.DTO.ContabilidadeGerencial;
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface IFaturaRepository
    {
        FaturaBO ConsultaFatura(int idFatura);

        /// <summary>
        /// Writes the fatura's instalments as AtualizaDuplicatas left them (at the next SubmitChanges).
        /// </summary>
        void SalvaFatura(FaturaBO fatura);

        List<FaturaBO> ListaFaturasDeNotaFiscalDeSaida(int idNota);

        List<RetencaoEmRecebimentoDeTituloDTO> ListaRetencoesDeContaAReceber(int idContaAReceber);
    }
}
