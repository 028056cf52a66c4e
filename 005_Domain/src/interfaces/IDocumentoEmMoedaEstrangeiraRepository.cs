using System.Collections.Generic;
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IDocumentoEmMoedaEstrangeiraRepository
    {
        /// <summary>
        /// The document's foreign-currency record, or null when it has none.
        /// </summary>
        DocumentoEmMoedaEstrangeiraBO Consulta(string tipoDeDocumento, int idDocumento);

        void Salva(DocumentoEmMoedaEstrangeiraBO documento);

        void Salva(IEnumerable<DocumentoEmMoedaEstrangeiraBO> documentos);

        /// <summary>
        /// Queues the deletion of the document's foreign-currency record, if it has one.
        /// </summary>
        void Exclui(string tipoDeDocumento, int idDocumento);
    }
}
