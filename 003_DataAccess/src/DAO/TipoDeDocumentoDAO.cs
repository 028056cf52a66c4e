using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using Domain.entity;

namespace DataAccess.DAO
{
    /// <summary>
    /// Document types, read and written at once on the current unit of work.
    /// </summary>
    public class TipoDeDocumentoDAO : GenericDAO<TipoDeDocumento>
    {
        public List<TipoDeDocumento> Lista()
        {
            return WorkingUnit.GetDb().GetTable<TipoDeDocumento>().OrderBy(t => t.Tipo).ToList();
        }

        /// <summary>
        /// Null when no type has that Id.
        /// </summary>
        public TipoDeDocumento Consulta(int id)
        {
            var tipo = Get(id);
            return tipo.Id == 0 ? null : tipo;
        }

        /// <summary>
        /// Inserts a new type (Id 0) or updates one; the generated Id is written back into the
        /// entity. A failure is thrown.
        /// </summary>
        public void Salva(TipoDeDocumento tipo)
        {
            if (string.IsNullOrWhiteSpace(tipo.Tipo))
                throw new Exception("Informe o tipo de documento.");
            if (Save(tipo).HasErrors)
                throw new Exception("Erro ao salvar o tipo de documento.");
        }

        /// <summary>
        /// A type that does not exist, or that documents still use, is not deleted: the database's
        /// message is thrown.
        /// </summary>
        public void Exclui(int id)
        {
            var tipo = Consulta(id);
            if (tipo == null)
                throw new Exception("Tipo de documento não encontrado.");
            string mensagem;
            if (!Delete(tipo, out mensagem))
                throw new Exception("Não foi possível excluir o tipo de documento: " + mensagem);
        }
    }
}
