/*
 * Sales repositories of the unit of work: tax situations and classes, IBS/CBS data, operation
 * natures, state registrations, sales orders and delivery confirmations.
 */
namespace Domain.interfaces
{
    public partial interface IRepositorio
    {
        ISituacaoTributariaRepository SituacoesTributarias { get; }

        IClasseTributariaRepository ClassesTributarias { get; }

        IIbsCbsRepository IbsCbs { get; }

        INaturezaDeOperacaoRepository NaturezasDeOperacoes { get; }

        IInscricaoEstadualRepository InscricoesEstaduais { get; }

        IPedidoDeVendaRepository PedidosDeVenda { get; }

        IConfirmacaoDeEntregaRepository ConfirmacoesDeEntrega { get; }
    }
}
