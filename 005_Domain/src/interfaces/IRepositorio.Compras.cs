/*
 * Purchase repositories of the unit of work, from requisitions and their versions, quotation maps
 * and orders to incoming notes, their electronic events and summaries, NSU control,
 * foreign-currency documents and folders.
 */
namespace Domain.interfaces
{
    /// <summary>
    /// Repositories of purchases.
    /// </summary>
    public partial interface IRepositorio
    {
        IEventoDFeRepository EventosDFe { get; }

        IControleNsuRepository ControlesNsu { get; }

        INotaFiscalDeCompraRepository NotasFiscaisDeCompra { get; }

        IOrdemDeCompraRepository OrdensDeCompras { get; }

        IRequisicaoDeCompraRepository RequisicoesDeCompras { get; }

        IVersaoDeRequisicaoDeCompraRepository VersoesDeRequisicoesDeCompras { get; }

        IResumoNFeRepository ResumosNFes { get; }

        ITransacaoRealizadaRepository TransacoesRealizadas { get; }

        IMapaDeCotacoesRepository MapasDeCotacoes { get; }

        IIntegracaoDeNotaFiscalDeFornecedorRepository IntegracoesDeNotasFiscaisDeFornecedores { get; }

        IDocumentoEmMoedaEstrangeiraRepository DocumentosEmMoedaEstrangeira { get; }

        /// <summary>
        /// Folders; saving or deleting one only queues the change, and a folder holding files
        /// cannot be deleted.
        /// </summary>
        IPastaRepository Pastas { get; }
    }
}
