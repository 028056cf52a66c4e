/*
 * Stores supplier equivalences (EquivalenciaFornecedorBO). They are read by supplier id and class
 * string, and can be narrowed further by value. They are saved one at a time through
 * SalvaEquivalencia.
 */
using System.Collections.Generic;
using System.Linq;
using Domain.Estoques;

namespace Domain.interfaces
{
    public interface IEquivalenciaFornecedorRepository
    {
        /// <summary>
        /// Being an IQueryable, it lets callers add filters before the query runs.
        /// </summary>
        IQueryable<EquivalenciaFornecedorBO> QueryEquivalencias { get; }

        List<EquivalenciaFornecedorBO> ListaEquivalencias(int idFornecedor, string classe);

        EquivalenciaFornecedorBO ConsultaEquivalencia(int idFornecedor, string classe, string valor);

        /// <summary>
        /// The supplier's equivalences of the class, keyed by the supplier's value.
        /// </summary>
        Dictionary<string, EquivalenciaFornecedorBO> ListaEquivalenciasAsDictionary(int idFornecedor, string classe);

        void SalvaEquivalencia(EquivalenciaFornecedorBO equivalencia);
    }
}
