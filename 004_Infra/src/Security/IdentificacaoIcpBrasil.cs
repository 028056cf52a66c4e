using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Infra.Security
{
    /// <summary>
    /// Who an ICP-Brasil certificate belongs to. The holder's CNPJ (e-CNPJ) or CPF (e-CPF) is in the
    /// subject alternative name, in the otherName fields the ICP-Brasil rules (DOC-ICP-04) define:
    /// 2.16.76.1.3.3 holds the company's CNPJ; 2.16.76.1.3.1 holds the person's data, the CPF in
    /// positions 9 to 19 (after the birth date). Without them, the CN "NAME:DOCUMENT" is read.
    /// </summary>
    public static class IdentificacaoIcpBrasil
    {
        const string OidNomeAlternativo = "2.5.29.17";
        const string OidCnpj = "2.16.76.1.3.3";
        const string OidDadosDaPessoaFisica = "2.16.76.1.3.1";

        /// <summary>
        /// The holder's CNPJ (14 digits) or CPF (11 digits), or null when the certificate names
        /// neither.
        /// </summary>
        public static string ExtraiCnpjCpf(X509Certificate2 certificado)
        {
            var campos = camposOtherName(certificado);
            string valor;
            if (campos.TryGetValue(OidCnpj, out valor))
            {
                var cnpj = digitos(valor);
                if (cnpj.Length == 14 && cnpj.Any(c => c != '0'))
                    return cnpj;
            }
            if (campos.TryGetValue(OidDadosDaPessoaFisica, out valor))
            {
                var dados = digitos(valor);
                if (dados.Length >= 19)
                {
                    var cpf = dados.Substring(8, 11);
                    if (cpf.Any(c => c != '0'))
                        return cpf;
                }
            }

            // ICP-Brasil names the holder "NOME:CNPJ" or "NOME:CPF" in the CN.
            var nome = certificado.GetNameInfo(X509NameType.SimpleName, false) ?? "";
            var separador = nome.LastIndexOf(':');
            if (separador >= 0)
            {
                var documento = nome.Substring(separador + 1).Trim();
                if ((documento.Length == 14 || documento.Length == 11) && documento.All(char.IsDigit))
                    return documento;
            }
            return null;
        }

        /// <summary>
        /// The holder's name: the CN without the ":document" ICP-Brasil appends.
        /// </summary>
        public static string ExtraiNomeDoTitular(X509Certificate2 certificado)
        {
            return semDocumento(certificado.GetNameInfo(X509NameType.SimpleName, false));
        }

        public static string ExtraiNomeDoEmissor(X509Certificate2 certificado)
        {
            return certificado.GetNameInfo(X509NameType.SimpleName, true);
        }

        /// <summary>
        /// A CPF serves only the same CPF. A CNPJ serves the same company: the head office and its
        /// branches share the first 8 digits (the root of the CNPJ), and SEFAZ accepts the
        /// certificate of any of them.
        /// </summary>
        public static bool IsDocumentoCompativel(string documentoDoCertificado, string cnpjCpfDaEmpresa)
        {
            var certificado = digitos(documentoDoCertificado);
            var empresa = digitos(cnpjCpfDaEmpresa);
            if (certificado.Length == 14 && empresa.Length == 14)
                return certificado.Substring(0, 8) == empresa.Substring(0, 8);
            if (certificado.Length == 11 && empresa.Length == 11)
                return certificado == empresa;
            return false;
        }

        static string digitos(string texto)
        {
            return texto == null ? "" : new string(texto.Where(char.IsDigit).ToArray());
        }

        static string semDocumento(string nome)
        {
            if (nome == null)
                return null;
            var separador = nome.LastIndexOf(':');
            if (separador > 0 && nome.Substring(separador + 1).Trim().All(char.IsDigit))
                return nome.Substring(0, separador).Trim();
            return nome.Trim();
        }

        /// <summary>
        /// The otherName fields of the subject alternative name, by OID, their values as text.
        /// </summary>
        static Dictionary<string, string> camposOtherName(X509Certificate2 certificado)
        {
            var campos = new Dictionary<string, string>();
            var extensao = certificado.Extensions.Cast<X509Extension>().FirstOrDefault(e => e.Oid != null && e.Oid.Value == OidNomeAlternativo);
            if (extensao == null)
                return campos;

            try
            {
                // GeneralNames ::= SEQUENCE OF GeneralName; otherName is [0] { type-id OID, [0] value }.
                var nomes = new LeitorDer(extensao.RawData, 0, extensao.RawData.Length).Proximo();
                var leitor = new LeitorDer(nomes.Dados, nomes.Inicio, nomes.Tamanho);
                while (leitor.TemMais)
                {
                    var nome = leitor.Proximo();
                    if (nome.Tag != 0xA0)
                        continue;
                    var conteudo = new LeitorDer(nome.Dados, nome.Inicio, nome.Tamanho);
                    var oid = conteudo.Proximo();
                    if (oid.Tag != 0x06 || !conteudo.TemMais)
                        continue;
                    var explicito = conteudo.Proximo();
                    var valor = new LeitorDer(explicito.Dados, explicito.Inicio, explicito.Tamanho).Proximo();
                    campos[LeitorDer.Oid(oid)] = Encoding.UTF8.GetString(valor.Dados, valor.Inicio, valor.Tamanho);
                }
            }
            catch (IndexOutOfRangeException)
            {
                // A malformed extension names nobody; the CN is read instead.
            }
            return campos;
        }

        /// <summary>
        /// Reads the DER elements (tag, length, contents) of a span one after the other.
        /// </summary>
        class LeitorDer
        {
            public class Elemento
            {
                public int Tag;
                public byte[] Dados;
                public int Inicio;
                public int Tamanho;
            }

            readonly byte[] dados;
            int posicao;
            readonly int fim;

            public LeitorDer(byte[] dados, int inicio, int tamanho)
            {
                this.dados = dados;
                posicao = inicio;
                fim = inicio + tamanho;
            }

            public bool TemMais
            {
                get { return posicao < fim; }
            }

            public Elemento Proximo()
            {
                if (posicao + 2 > fim)
                    throw new IndexOutOfRangeException();
                int tag = dados[posicao++];
                int tamanho = dados[posicao++];
                if ((tamanho & 0x80) != 0)
                {
                    int bytes = tamanho & 0x7F;
                    if (bytes == 0 || bytes > 3)
                        throw new IndexOutOfRangeException();
                    tamanho = 0;
                    for (int i = 0; i < bytes; i++)
                        tamanho = (tamanho << 8) | dados[posicao++];
                }
                if (posicao + tamanho > fim)
                    throw new IndexOutOfRangeException();
                var elemento = new Elemento { Tag = tag, Dados = dados, Inicio = posicao, Tamanho = tamanho };
                posicao += tamanho;
                return elemento;
            }

            /// <summary>The dotted form of an OBJECT IDENTIFIER's contents.</summary>
            public static string Oid(Elemento oid)
            {
                var partes = new List<long>();
                long valor = 0;
                for (int i = oid.Inicio; i < oid.Inicio + oid.Tamanho; i++)
                {
                    valor = (valor << 7) | (long)(oid.Dados[i] & 0x7F);
                    if ((oid.Dados[i] & 0x80) == 0)
                    {
                        partes.Add(valor);
                        valor = 0;
                    }
                }
                if (partes.Count == 0)
                    return "";
                var primeiro = partes[0] < 80 ? partes[0] / 40 : 2;
                var segundo = partes[0] - primeiro * 40;
                return string.Join(".", new[] { primeiro, segundo }.Concat(partes.Skip(1)));
            }
        }
    }
}
