/*
 * Delivery-confirmation filter of a period, company, state-registration and client id lists, flags
 * for which lists apply, and an optional contract id; Copia copies one instance's values into
 * another, and Clona builds a fresh instance and fills it through Copia.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class FiltroDeConfirmacoesDeEntregaDTO
    {
        public BasicPeriodoDTO Periodo { get; set; }
        public List<int> IdsEmpresas { get; set; }
        public List<int> IdsInscricoesEstaduais { get; set; }
        public List<int> IdsClientes { get; set; }
        public bool IsFiltrarEmpresas { get; set; }
        public bool IsFiltrarInscricoesEstaduais { get; set; }
        public bool IsFiltrarClientes { get; set; }
        public int? IdContrato { get; set; }

        /// <summary>
        /// The three id lists go into new List&lt;int&gt; objects, so later edits to either
        /// instance's lists don't reach the other; the List constructor throws on a null list, so
        /// origem must have all three set.
        /// </summary>
        public static void Copia(FiltroDeConfirmacoesDeEntregaDTO origem, FiltroDeConfirmacoesDeEntregaDTO destino)
        {
            // A null period stays null; otherwise destino gets the value of Clone() rather than
            // origem's own instance.
            destino.Periodo = origem.Periodo?.Clone();
            destino.IdsEmpresas = new List<int>(origem.IdsEmpresas);
            destino.IdsInscricoesEstaduais = new List<int>(origem.IdsInscricoesEstaduais);
            destino.IdsClientes = new List<int>(origem.IdsClientes);
            destino.IsFiltrarEmpresas = origem.IsFiltrarEmpresas;
            destino.IsFiltrarInscricoesEstaduais = origem.IsFiltrarInscricoesEstaduais;
            destino.IsFiltrarClientes = origem.IsFiltrarClientes;
            destino.IdContrato = origem.IdContrato;
        }

        /// <summary>
        /// Clona carries over the same rules as Copia, including its need for non-null lists.
        /// </summary>
        public FiltroDeConfirmacoesDeEntregaDTO Clona()
        {
            var filtroDeConfirmacoesDeEntregaDTO = new FiltroDeConfirmacoesDeEntregaDTO();
            Copia(this, filtroDeConfirmacoesDeEntregaDTO);
            return filtroDeConfirmacoesDeEntregaDTO;
        }
    }
}
