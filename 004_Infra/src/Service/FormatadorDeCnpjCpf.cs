/*
 * Chooses a mask by input length, applies it with the Formatted string extension, and strips every
 * non-digit character to undo formatting. Only raw length is checked, so input must already be
 * digits only for a mask to be chosen.
 */
using System;
using System.Text.RegularExpressions;
using Infra.TypeExtension;

namespace Infra.Service
{
    public class FormatadorDeCnpjCpf
    {
        public string Formata(string cnpjCpf)
        {
            if ( cnpjCpf == null )
            {
                return string.Empty;
            }

            if ( cnpjCpf.Length == 14 )
            {
                return formataCnpj(cnpjCpf);
            }

            if ( cnpjCpf.Length == 11 )
            {
                return formataCpf(cnpjCpf);
            }

            // Any other length, including empty, comes back unchanged.
            return cnpjCpf;
        }

        public string RemoveFormatacao(string cnpjCpf)
        {
            // Matches every character that is not a digit, so "12.345-6" becomes "123456".
            Regex exp = new Regex( @"[^\d]" );
            return exp.Replace( cnpjCpf, "" );
        }

        private string formataCnpj(string cnpj)
        {
                return cnpj.Formatted("##.###.###/####-##");
        }

        private string formataCpf(string cpf)
        {
                return cpf.Formatted("###.###.###-##");
            
        }
    }
}
