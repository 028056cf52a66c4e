using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Estoques;

namespace Domain.interfaces
{
    /// <summary>
    /// Stock movements. A movement is made by a document, named by Origem and IdOrigem (e.g.
    /// "Nota Fiscal de Saída" and the note's id).
    /// </summary>
    public interface IMovimentoDeEstoqueRepository
    {
        IQueryable<MovimentoDeEstoqueBO> QueryMovimentos { get; }

        /// <summary>
        /// The first movement made by the document, or null.
        /// </summary>
        MovimentoDeEstoqueBO Consulta(string origem, int idOrigem);

        List<MovimentoDeEstoqueBO> ListaMovimentos(string origem, int idOrigem);

        /// <summary>
        /// Reference date of the earliest movement of the item at any of the locations, or null
        /// when there is none.
        /// </summary>
        DateTime? ConsultaMenorDataDeReferencia(List<int> idsLocais, int idItem);

        void SalvaMovimento(MovimentoDeEstoqueBO movimento);

        void SalvaMovimentos(IEnumerable<MovimentoDeEstoqueBO> movimentos);

        void ExcluiMovimento(int idMovimento);

        void ExcluiMovimentos(string origem, int idOrigem);

        void ExcluiMovimentos(string origem, IEnumerable<int> idsOrigens);
    }
}
