/*
 * Repository contract with one operation: saving a VersaoDeRequisicaoDeCompraBO.
 */
using Domain.Compras;

namespace Domain.interfaces
{
    public interface IVersaoDeRequisicaoDeCompraRepository
    {
        void SalvaVersao(VersaoDeRequisicaoDeCompraBO versao);
    }
}
