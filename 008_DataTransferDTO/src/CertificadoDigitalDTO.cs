using System;
using System.Collections.Generic;
using System.Linq;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A certificate stored on the server as the certificate screen lists it (never its content),
    /// with the companies it is linked to.
    /// </summary>
    public class CertificadoDigitalDTO
    {
        public int Id { get; set; }
        public string NomeDoTitular { get; set; }
        public string CnpjCpfTitular { get; set; }
        public string Emissor { get; set; }
        public string NumeroDeSerie { get; set; }
        public string Thumbprint { get; set; }
        public DateTime ValidoDe { get; set; }
        public DateTime ValidoAte { get; set; }
        public bool IsVencido { get; set; }
        public DateTime DataDeInclusao { get; set; }
        public string VersaoDoTermoDeCiencia { get; set; }
        public List<EmpresaDoCertificadoDigitalDTO> Empresas { get; set; }

        /// <summary>
        /// 14 digits as a CNPJ (00.000.000/0000-00), 11 as a CPF (000.000.000-00); any other text
        /// is returned as it is.
        /// </summary>
        public static string FormataCnpjCpf(string cnpjCpf)
        {
            if (cnpjCpf == null)
                return null;
            var digitos = new string(cnpjCpf.Where(char.IsDigit).ToArray());
            if (digitos.Length == 14)
                return string.Format("{0}.{1}.{2}/{3}-{4}", digitos.Substring(0, 2), digitos.Substring(2, 3), digitos.Substring(5, 3), digitos.Substring(8, 4), digitos.Substring(12, 2));
            if (digitos.Length == 11)
                return string.Format("{0}.{1}.{2}-{3}", digitos.Substring(0, 3), digitos.Substring(3, 3), digitos.Substring(6, 3), digitos.Substring(9, 2));
            return cnpjCpf;
        }
    }
}
