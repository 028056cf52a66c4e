using System.Collections.Generic;

namespace Infra.TypeExtension
{
    public static class EnumerableExtension
    {
        /// <summary>
        /// Os itens separados pelo separador informado; lista nula dá "".
        /// </summary>
        public static string ToSeparatedString<T>(this IEnumerable<T> itens, string separador)
        {
            if (itens == null)
                return string.Empty;

            return string.Join(separador, itens);
        }
    }
}
