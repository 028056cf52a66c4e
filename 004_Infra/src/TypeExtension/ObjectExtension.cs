/*
 * Converts loosely typed values, such as DBNull database cells, to int, with 0 for missing values;
 * text is delegated to the string ToInt.
 */
using System;
using System.Globalization;

namespace Infra.TypeExtension
{
    public static class ObjectExtension
    {
        /// <summary>
        /// Nulo dá 0; texto segue StringExtension.ToInt; números são convertidos (arredondando).
        /// </summary>
        public static int ToInt(this object valor)
        {
            if (valor == null || valor is DBNull)
                return 0;

            var texto = valor as string;
            if (texto != null)
                return texto.ToInt();

            return Convert.ToInt32(valor, CultureInfo.InvariantCulture);
        }

        public static int ToInt(this decimal? valor)
        {
            // Rounds half to even, so 2.5m gives 2 and 3.5m gives 4; out-of-range values throw
            // OverflowException.
            return valor.HasValue ? Convert.ToInt32(valor.Value) : 0;
        }
    }
}
