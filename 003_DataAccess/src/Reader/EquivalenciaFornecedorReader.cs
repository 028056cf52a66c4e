/*
 * Looks up a supplier's equivalences of one class for a set of codes, in a single filtered query
 * sorted by code.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class EquivalenciaFornecedorReader : BasicReader
    {
        /// <summary>
        /// The supplier's equivalences of the class for the codes given; codes without one are
        /// left out.
        /// </summary>
        public List<EquivalenciaFornecedorDTO> ListaEquivalencias(int idFornecedor, string classe, IEnumerable<string> valores)
        {
            // The sequence is read once into a list, which the query sends as a set test. An empty
            // list returns no rows, and a repeated code does not repeat a result.
            List<string> lista = valores.ToList();
            // Sorting is by the supplier code and not by the equivalent id.
            return Db.GetTable<EquivalenciaFornecedorEntity>()
                     .Where(e => e.IdFornecedor == idFornecedor && e.Classe == classe && lista.Contains(e.Valor))
                     .OrderBy(e => e.Valor)
                     .Select(e => new EquivalenciaFornecedorDTO
                     {
                         Id = e.Id,
                         IdFornecedor = e.IdFornecedor,
                         Classe = e.Classe,
                         Valor = e.Valor,
                         IdEquivalente = e.IdEquivalente
                     })
                     .ToList();
        }
    }
}
