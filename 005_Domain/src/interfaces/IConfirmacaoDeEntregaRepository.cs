/*
 * Finds the delivery confirmation of an invoice, keyed by the invoice's id.
 */
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface IConfirmacaoDeEntregaRepository
    {
        ConfirmacaoDeEntregaBO ConsultaConfirmacaoDaNota(int idNota);
    }
}
