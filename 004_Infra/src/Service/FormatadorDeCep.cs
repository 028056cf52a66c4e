using Infra.TypeExtension;

namespace Infra.Service
{
    public static class FormatadorDeCep
    {
        /// <summary>
        /// "00000-000" a partir de um CEP de 8 dígitos, formatado ou não. Outro texto volta como veio.
        /// </summary>
        public static string Formata(string cep)
        {
            if ( cep == null )
            {
                return string.Empty;
            }

            var digitos = cep.RemoveNonNumericChars();
            if ( digitos.Length == 8 )
            {
                return digitos.Formatted( "#####-###" );
            }

            return cep;
        }
    }
}
