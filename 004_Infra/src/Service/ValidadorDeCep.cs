/*
 * Checks a CEP in two passes. After trimming, only digits, '-' and '.' may appear. Then the digits
 * alone must number eight and not be all zeros.
 */
using Infra.TypeExtension;

namespace Infra.Service
{
    public static class ValidadorDeCep
    {
        /// <summary>
        /// CEP com 8 dígitos, com ou sem a formatação "00000-000" / "00.000-000", e diferente de
        /// "00000000".
        /// </summary>
        public static bool Valida(string cep)
        {
            if ( string.IsNullOrWhiteSpace( cep ) )
            {
                return false;
            }

            foreach ( var c in cep.Trim() )
            {
                // "01310 100" fails here on the space, while "0131-0100" passes and yields 8
                // digits.
                if ( !char.IsDigit( c ) && c != '-' && c != '.' )
                {
                    return false;
                }
            }

            var digitos = cep.RemoveNonNumericChars();
            return digitos.Length == 8 && digitos != "00000000";
        }
    }
}
