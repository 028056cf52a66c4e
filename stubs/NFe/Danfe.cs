// The DANFE and the correction letter of the NF-e component stand-in: plain PDF renderings (text
// lines, one font) of the document's XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using NFeDataSetX;

namespace NFeX
{
    /// <summary>
    /// Turns the NF-e or event XML into a list of text lines and hands them to Pdf.Gera. Each value
    /// is read through a namespace-qualified path that yields an empty string when any step of the
    /// path is missing. Pdf.Gera writes one uncompressed content stream per 60 lines, with the page
    /// tree, the font and the byte offsets the xref table needs.
    /// </summary>
    static class Danfe
    {
        static readonly XNamespace ns = spdNFeDataSetX.Ns;

        static string v(XElement e, string caminho)
        {
            foreach (var nome in caminho.Split('/'))
                e = e?.Element(ns + nome);
            return (string)e ?? "";
        }

        public static byte[] Gera(string xml, string fraseHomologacao, string fraseContingencia, bool previa)
        {
            var raiz = XElement.Parse("<r>" + xml + "</r>");
            var inf = raiz.Descendants(ns + "infNFe").FirstOrDefault() ?? throw new InvalidOperationException("XML sem NF-e.");
            var prot = raiz.Descendants(ns + "infProt").FirstOrDefault();
            var linhas = new List<string>
            {
                "DANFE - Documento Auxiliar da Nota Fiscal Eletronica" + (previa ? " (previa)" : ""),
                $"{(v(inf, "ide/tpNF") == "0" ? "0 - Entrada" : "1 - Saida")}   No {v(inf, "ide/nNF")}   Serie {v(inf, "ide/serie")}",
                "Chave de acesso: " + ((string)inf.Attribute("Id") ?? "").Replace("NFe", ""),
                prot != null ? $"Protocolo de autorizacao de uso: {v(prot, "nProt")} {v(prot, "dhRecbto")}" : "Sem protocolo de autorizacao de uso",
                "Natureza da operacao: " + v(inf, "ide/natOp"),
                "Emissao: " + v(inf, "ide/dhEmi") + "   Saida: " + v(inf, "ide/dhSaiEnt") + v(inf, "ide/dhsaient"),
                "",
                $"Emitente: {v(inf, "emit/xNome")}  CNPJ/CPF {v(inf, "emit/CNPJ")}{v(inf, "emit/CPF")}  IE {v(inf, "emit/IE")}",
                $"  {v(inf, "emit/xLgr")}, {v(inf, "emit/nro")} - {v(inf, "emit/xBairro")} - {v(inf, "emit/xMun")}/{v(inf, "emit/UF")}",
                $"Destinatario: {v(inf, "dest/xNome")}  CNPJ/CPF {v(inf, "dest/CNPJ")}{v(inf, "dest/CPF")}  IE {v(inf, "dest/IE")}",
                $"  {v(inf, "dest/xLgr")}, {v(inf, "dest/nro")} - {v(inf, "dest/xBairro")} - {v(inf, "dest/xMun")}/{v(inf, "dest/UF")}",
                "",
                "Item  Codigo  Descricao  NCM  CFOP  Un  Quantidade  Valor unitario  Valor total",
            };
            foreach (var det in inf.Elements(ns + "det"))
                linhas.Add($"{(string)det.Attribute("nItem")}  {v(det, "prod/cProd")}  {v(det, "prod/xProd")}  {v(det, "prod/NCM")}  {v(det, "prod/CFOP")}  {v(det, "prod/uCom")}  {v(det, "prod/qCom")}  {v(det, "prod/vUnCom")}  {v(det, "prod/vProd")}");
            linhas.Add("");
            linhas.Add($"Base ICMS {v(inf, "total/ICMSTot/vBC")}  ICMS {v(inf, "total/ICMSTot/vICMS")}  Produtos {v(inf, "total/ICMSTot/vProd")}  Frete {v(inf, "total/ICMSTot/vFrete")}  Desconto {v(inf, "total/ICMSTot/vDesc")}  IPI {v(inf, "total/ICMSTot/vIPI")}");
            linhas.Add("Valor total da nota: " + v(inf, "total/ICMSTot/vNF"));
            foreach (var dup in inf.Element(ns + "cobr")?.Elements(ns + "dup") ?? Enumerable.Empty<XElement>())
                linhas.Add($"Duplicata {v(dup, "nDup")}  vencimento {v(dup, "dVenc")}  valor {v(dup, "vDup")}");
            linhas.Add("Transportador: " + v(inf, "transp/transporta/xNome") + v(inf, "transp/xNome") + "  Modalidade do frete: " + v(inf, "transp/modFrete"));
            linhas.Add("Informacoes complementares: " + v(inf, "infAdic/infCpl"));
            if (v(inf, "ide/tpAmb") == "2") linhas.Add(fraseHomologacao ?? "SEM VALOR FISCAL");
            if (v(inf, "ide/tpEmis") != "1") linhas.Add(fraseContingencia ?? "");
            return Pdf.Gera(linhas);
        }

        public static byte[] GeraCartaDeCorrecao(string xml)
        {
            var raiz = XElement.Parse(xml);
            var inf = raiz.DescendantsAndSelf(ns + "infEvento").FirstOrDefault() ?? throw new InvalidOperationException("XML sem evento.");
            var ret = raiz.Descendants(ns + "retEvento").FirstOrDefault()?.Element(ns + "infEvento");
            var linhas = new List<string>
            {
                "CARTA DE CORRECAO ELETRONICA",
                "Chave de acesso da NF-e: " + v(inf, "chNFe"),
                "CNPJ do emitente: " + v(inf, "CNPJ"),
                "Sequencia do evento: " + v(inf, "nSeqEvento") + "   Data e hora: " + v(inf, "dhEvento"),
                ret != null ? $"Protocolo: {v(ret, "nProt")}  {v(ret, "cStat")} - {v(ret, "xMotivo")}" : "Sem protocolo",
                "",
                "Correcao:",
            };
            linhas.AddRange(quebra(v(inf, "detEvento/xCorrecao"), 90));
            linhas.Add("");
            linhas.Add("Condicoes de uso:");
            linhas.AddRange(quebra(v(inf, "detEvento/xCondUso"), 90));
            return Pdf.Gera(linhas);
        }

        static IEnumerable<string> quebra(string texto, int largura)
        {
            for (var i = 0; i < texto.Length; i += largura)
                yield return texto.Substring(i, Math.Min(largura, texto.Length - i));
        }
    }

    /// <summary>A PDF of text lines (Helvetica 9, A4, 60 lines a page), text in WinAnsi.</summary>
    public static class Pdf
    {
        public static byte[] Gera(IList<string> linhas)
        {
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            var paginas = new List<string>();
            for (var i = 0; i < Math.Max(1, linhas.Count); i += 60)
            {
                var sb = new StringBuilder("BT /F1 9 Tf 11 TL 36 806 Td\n");
                foreach (var linha in linhas.Skip(i).Take(60))
                    sb.Append('(').Append(linha.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
                paginas.Add(sb.Append("ET").ToString());
            }
            var objetos = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var kids = new List<string>();
            foreach (var conteudo in paginas)
            {
                objetos.Add($"<< /Length {latin1.GetByteCount(conteudo)} >>\nstream\n{conteudo}\nendstream");
                objetos.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objetos.Count} 0 R >>");
                kids.Add($"{objetos.Count} 0 R");
            }
            objetos[1] = $"<< /Type /Pages /Kids [{string.Join(" ", kids)}] /Count {kids.Count} >>";
            var saida = new MemoryStream();
            void escreve(string s) { var b = latin1.GetBytes(s); saida.Write(b, 0, b.Length); }
            escreve("%PDF-1.4\n");
            var posicoes = new List<long>();
            for (var i = 0; i < objetos.Count; i++)
            {
                posicoes.Add(saida.Position);
                escreve($"{i + 1} 0 obj\n{objetos[i]}\nendobj\n");
            }
            var xref = saida.Position;
            escreve($"xref\n0 {objetos.Count + 1}\n0000000000 65535 f \n");
            foreach (var p in posicoes) escreve(p.ToString("0000000000") + " 00000 n \n");
            escreve($"trailer\n<< /Size {objetos.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return saida.ToArray();
        }
    }
}
