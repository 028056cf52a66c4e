using System.Collections.Generic;
using DataTransfer.DTO.ContabilidadeGerencial;
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface IFaturaRepository
    {
        FaturaBO ConsultaFatura(int idFatura);

        List<FaturaBO> ListaFaturasDeNotaFiscalDeSaida(int idNota);

        List<RetencaoEmRecebimentoDeTituloDTO> ListaRetencoesDeContaAReceber(int idContaAReceber);
    }
}
