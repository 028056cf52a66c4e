using Domain.Compras;

namespace Domain.interfaces
{
    public interface IConhecimentoDeTransporteRepository
    {
        /// <summary>
        /// The bill of lading, or null.
        /// </summary>
        ConhecimentoDeTransporteBO ConsultaConhecimento(int idConhecimento);

        void SalvaConhecimento(ConhecimentoDeTransporteBO conhecimento);
    }

    public interface IEntregaDeCompraRepository
    {
        void Salva(EntregaDeCompraBO entrega);

        void ExcluiEntregasDoConhecimentoDeTransporte(int idConhecimento);

        /// <summary>
        /// What the supplier invoices and the bills of lading delivered of the order item.
        /// </summary>
        decimal ConsultaQuantidadeEntregue(int idItemDeOrdemDeCompra);
    }
}
