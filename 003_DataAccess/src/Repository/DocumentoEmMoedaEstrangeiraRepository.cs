/*
 * Stores the foreign-currency figures attached to a document, which is identified by a document
 * type and the document's id. Each row holds the foreign amount, the exchange rate, the local
 * amount and whether the exchange is closed. Salva inserts or updates one row per business object
 * and Exclui removes them, both only queued for the context's next SubmitChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Financeiro;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class DocumentoEmMoedaEstrangeiraRepository : RepositoryBase, IDocumentoEmMoedaEstrangeiraRepository
    {
        /// <summary>
        /// Returns the first row for the type and document, or null when there is none.
        /// </summary>
        public DocumentoEmMoedaEstrangeiraBO Consulta(string tipoDeDocumento, int idDocumento)
        {
            return Db.GetTable<DocumentoEmMoedaEstrangeiraEntity>()
                     .Where(d => d.TipoDeDocumento == tipoDeDocumento && d.IdDocumento == idDocumento)
                     .Select(d => new DocumentoEmMoedaEstrangeiraBO
                     {
                         Id = d.Id, TipoDeDocumento = d.TipoDeDocumento, IdDocumento = d.IdDocumento, IdMoeda = d.IdMoeda, ValorEmMoedaEstrangeira = d.ValorEmMoedaEstrangeira,
                         TaxaDeCambio = d.TaxaDeCambio, ValorEmMoedaCorrente = d.ValorEmMoedaCorrente, CambioFechado = d.CambioFechado, TimeStamp = d.TimeStamp
                     })
                     .FirstOrDefault();
        }

        public void Salva(DocumentoEmMoedaEstrangeiraBO documento)
        {
            var tabela = Db.GetTable<DocumentoEmMoedaEstrangeiraEntity>();
            DocumentoEmMoedaEstrangeiraEntity entity;
            if (documento.Id == 0)
            {
                entity = new DocumentoEmMoedaEstrangeiraEntity();
                // Queued before its fields are set; they are filled below and written together at
                // submit.
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<DocumentoEmMoedaEstrangeiraEntity>().Where(d => d.Id == documento.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception("Documento em moeda estrangeira não encontrado!");
                // Only an existing row passes its TimeStamp through Copia; a new row skips this
                // step.
                Copia(documento.TimeStamp, entity.TimeStamp);
            }
            entity.TipoDeDocumento = documento.TipoDeDocumento;
            entity.IdDocumento = documento.IdDocumento;
            entity.IdMoeda = documento.IdMoeda;
            entity.ValorEmMoedaEstrangeira = documento.ValorEmMoedaEstrangeira;
            entity.TaxaDeCambio = documento.TaxaDeCambio;
            entity.ValorEmMoedaCorrente = documento.ValorEmMoedaCorrente;
            entity.CambioFechado = documento.CambioFechado;
            entity.PropertyChanged += documento.EntityChanged;
        }

        /// <summary>
        /// Saved one by one in order; a missing Id throws and stops the loop, with the earlier ones
        /// already queued.
        /// </summary>
        public void Salva(IEnumerable<DocumentoEmMoedaEstrangeiraBO> documentos)
        {
            foreach (var documento in documentos)
                Salva(documento);
        }

        /// <summary>
        /// Every row of the type and document is queued for deletion; none found queues nothing and
        /// raises no error.
        /// </summary>
        public void Exclui(string tipoDeDocumento, int idDocumento)
        {
            var tabela = Db.GetTable<DocumentoEmMoedaEstrangeiraEntity>();
            tabela.DeleteAllOnSubmit(tabela.Where(d => d.TipoDeDocumento == tipoDeDocumento && d.IdDocumento == idDocumento).ToList());
        }
    }
}
