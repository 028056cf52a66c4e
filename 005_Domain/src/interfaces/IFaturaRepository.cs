using System.Collections.Generic;
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface IFaturaRepository
    {
        FaturaBO ConsultaFatura(int idFatura);

        List<FaturaBO> ListaFaturasDeNotaFiscalDeSaida(int idNota);
    }
}
