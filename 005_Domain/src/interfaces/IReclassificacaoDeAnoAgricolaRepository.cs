/*
 * Contract for moving documents to another harvest year: it traces stock movements to their
 * origins and back, finds postings by origin, reports document ids that do not exist, and rewrites
 * the year of documents and of postings.
 */
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IReclassificacaoDeAnoAgricolaRepository
    {
        List<(int Id, string Origem, int IdOrigem)> ListaOrigensDosMovimentosDeEstoque(IEnumerable<int> idsMovimentos);

        List<(int Id, int IdOrigem)> ListaMovimentosDeEstoque(string origem, IEnumerable<int> idsOrigens);

        List<(int Id, int IdOrigem)> ListaLancamentos(IEnumerable<string> origens, IEnumerable<int> idsOrigens);

        List<int> ListaDocumentosInexistentes(string documento, IEnumerable<int> idsDocumentos);

        void AlteraAnoAgricola(string documento, IEnumerable<int> idsDocumentos, int idAnoAgricola);

        void AlteraAnoAgricolaDosLancamentos(IEnumerable<int> idsLancamentos, int idAnoAgricola);
    }
}
