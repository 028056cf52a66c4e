/*
 * Passes listing, lookup, saving and deletion of document types to TipoDeDocumentoDAO, creating a
 * new DAO on each call.
 */
using System.Collections.Generic;
using Domain.entity;
using DataAccess.DAO;

namespace BusinessObjects.manager
{
    public class TipoDeDocumentoManager
    {
        public List<TipoDeDocumento> Lista() => new TipoDeDocumentoDAO().Lista();

        /// <summary>
        /// Returns null when the DAO finds no record.
        /// </summary>
        public TipoDeDocumento Consulta(int id)
        {
            var tipo = new TipoDeDocumentoDAO().Consulta(id);
            if (tipo == null)
                return null;

            return tipo;
        }

        public void Salva(TipoDeDocumento tipo)
            => new TipoDeDocumentoDAO().Salva(tipo);

        public void Exclui(int id)
            => new TipoDeDocumentoDAO().Exclui(id);
    }
}
