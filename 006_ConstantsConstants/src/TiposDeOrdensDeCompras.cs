/*
 * Fixed set of purchase order types as display text; Tipos lists all three in declaration order.
 */
using System.Collections.Generic;

namespace Constants.Constants
{
    /// <summary>
    /// The kinds of purchase orders (OrdemDeCompra.TipoDeOrdem).
    /// </summary>
    public class TiposDeOrdensDeCompras
    {
        public const string Compra = "Compra";
        public const string ServicosAgricolas = "Serviços agrícolas";
        public const string ServicosRecorrentes = "Serviços recorrentes";

        public static List<string> Tipos
        {
            get
            {
                // A new list is built on every read, so a caller that adds to or removes from it
                // changes only its own copy.
                return new List<string>() { Compra, ServicosAgricolas, ServicosRecorrentes };
            }
        }
    }
}
