using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Infra.Service;

namespace Infra.TypeExtension
{
    /// <summary>
    /// Conversões e recortes de texto usados em todo o sistema (ids e datas que chegam como texto,
    /// CNPJ/CPF, CEP, campos de tamanho limitado).
    /// </summary>
    public static class StringExtension
    {
        static readonly CultureInfo culturaBrasileira = new CultureInfo("pt-BR");

        /// <summary>
        /// Texto vazio ou nulo dá 0; texto que não é um número inteiro lança FormatException.
        /// </summary>
        public static int ToInt(this string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return 0;

            return int.Parse(valor.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Texto vazio ou nulo dá 0, como ToInt (um NSU ainda não lido, por exemplo).
        /// </summary>
        public static long ToLong(this string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return 0;

            return long.Parse(valor.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Texto vazio ou nulo dá null; os demais seguem ToInt.
        /// </summary>
        public static int? ToNulableInt(this string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return null;

            return valor.ToInt();
        }

        /// <summary>
        /// "true"/"false" (qualquer caixa), "1", "S" e "SIM" dão true; vazio ou nulo dá false.
        /// </summary>
        public static bool ToBool(this string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return false;

            var texto = valor.Trim().ToUpperInvariant();
            if (texto == "1" || texto == "S" || texto == "SIM")
                return true;
            if (texto == "0" || texto == "N" || texto == "NAO" || texto == "NÃO")
                return false;

            return bool.Parse(texto);
        }

        /// <summary>
        /// Data no formato brasileiro (dd/MM/yyyy, com ou sem hora) ou ISO (yyyy-MM-dd...). Texto
        /// vazio, nulo ou que não é uma data dá null.
        /// </summary>
        public static DateTime? ToDateTime(this string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return null;

            DateTime data;
            if (DateTime.TryParse(valor.Trim(), culturaBrasileira, DateTimeStyles.None, out data))
                return data;

            return null;
        }

        /// <summary>
        /// Data exatamente no formato informado (ex.: "yyyyMMdd"); fora dele dá null.
        /// </summary>
        public static DateTime? ToDateTime(this string valor, string formato)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return null;

            DateTime data;
            if (DateTime.TryParseExact(valor.Trim(), formato, CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
                return data;

            return null;
        }

        /// <summary>
        /// Número com o separador decimal informado (ex.: "1234.56" com "."). Vazio ou nulo dá 0.
        /// </summary>
        public static decimal ToDecimal(this string valor, string separadorDecimal)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return 0M;

            var formato = new NumberFormatInfo
            {
                NumberDecimalSeparator = separadorDecimal,
                NumberGroupSeparator = separadorDecimal == "." ? "," : "."
            };
            return decimal.Parse(valor.Trim(), NumberStyles.Number, formato);
        }

        /// <summary>
        /// Os primeiros caracteres; o texto inteiro quando é mais curto.
        /// </summary>
        public static string Left(this string valor, int tamanho)
        {
            if (valor == null || valor.Length <= tamanho)
                return valor;

            return valor.Substring(0, Math.Max(tamanho, 0));
        }

        /// <summary>
        /// Os últimos caracteres; o texto inteiro quando é mais curto.
        /// </summary>
        public static string Right(this string valor, int tamanho)
        {
            if (valor == null || valor.Length <= tamanho)
                return valor;

            return valor.Substring(valor.Length - Math.Max(tamanho, 0));
        }

        /// <summary>
        /// Corta o texto no tamanho máximo do campo.
        /// </summary>
        public static string Truncate(this string valor, int tamanhoMaximo)
        {
            return valor.Left(tamanhoMaximo);
        }

        /// <summary>
        /// Tira os últimos caracteres; tirar mais do que o texto tem dá "".
        /// </summary>
        public static string RemoveRight(this string valor, int quantidade)
        {
            if (valor == null)
                return null;
            if (quantidade >= valor.Length)
                return string.Empty;

            return valor.Substring(0, valor.Length - quantidade);
        }

        public static string RemoveNonNumericChars(this string valor)
        {
            if (valor == null)
                return null;

            return new string(valor.Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Só dígitos, e ao menos um.
        /// </summary>
        public static bool IsNumeric(this string valor)
        {
            return !string.IsNullOrEmpty(valor) && valor.All(char.IsDigit);
        }

        public static string DesformataCnpjCpf(this string cnpjCpf)
        {
            if (cnpjCpf == null)
                return null;

            return new FormatadorDeCnpjCpf().RemoveFormatacao(cnpjCpf);
        }

        /// <summary>
        /// Aplica a máscara: cada '#' recebe o próximo caractere do texto e os demais caracteres da
        /// máscara entram como estão. Ex.: "12345678" com "#####-###" dá "12345-678". A máscara
        /// para quando o texto acaba.
        /// </summary>
        public static string Formatted(this string valor, string mascara)
        {
            if (valor == null)
                return null;

            var builder = new StringBuilder(mascara.Length);
            var posicao = 0;
            foreach (var c in mascara)
            {
                if (posicao >= valor.Length)
                    break;

                builder.Append(c == '#' ? valor[posicao++] : c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Passa o texto pela codificação informada: o que ela não representa é substituído.
        /// </summary>
        public static string ChangeEncodingTo(this string valor, Encoding codificacao)
        {
            if (valor == null)
                return null;

            return codificacao.GetString(codificacao.GetBytes(valor));
        }

        /// <summary>
        /// O texto em UTF-8, num stream posicionado no início.
        /// </summary>
        public static MemoryStream ToMemoryStream(this string valor)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(valor ?? string.Empty));
        }
    }
}
