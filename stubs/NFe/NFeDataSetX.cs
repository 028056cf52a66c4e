// Stand-in for TecnoSpeed's spdNFeDataSetX (NF-e data set of the NFe component), which NFeService
// fills field by field. Only the members NFeService calls. Each field is "tag_CODE=value", CODE
// being the field's code in the NF-e layout (its letters name the group). The fields set build the
// NF-e XML: the group letters place the tag, the parts opened with IncluirParte nest it, and
// Salvar works out the access key (Id and cDV) from the identification fields, as the component does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace NFeDataSetX
{
    /// <summary>
    /// Builds one note at a time as an infNFe element. SetCampo splits each field into tag, code
    /// letters and value, then writes it into the innermost open part, the current item's group or
    /// the note's group, creating missing groups along the way. Open parts must be saved innermost
    /// first before SalvarItem or Salvar, which throw otherwise. Salvar fills cDV and Id, orders
    /// the top-level groups, and appends the note to the batch that LoteNFe returns.
    /// </summary>
    public class spdNFeDataSetX
    {
        public static readonly XNamespace Ns = "http://www.portalfiscal.inf.br/nfe";

        // Group letters -> path of the group under infNFe (or under det, for the item groups).
        static readonly Dictionary<string, string> gruposDaNota = new Dictionary<string, string>
        {
            ["B"] = "ide", ["BA"] = "ide/NFref", ["C"] = "emit", ["D"] = "avulsa", ["E"] = "dest", ["F"] = "retirada",
            ["G"] = "entrega", ["GA"] = "autXML", ["W"] = "total/ICMSTot", ["X"] = "transp", ["Y"] = "cobr/fat",
            ["YA"] = "pag/detPag", ["Z"] = "infAdic", ["ZA"] = "exporta", ["ZB"] = "compra", ["ZD"] = "infRespTec",
            ["ZF"] = "agropecuario",
        };
        static readonly Dictionary<string, string> gruposDoItem = new Dictionary<string, string>
        {
            ["I"] = "prod", ["LA"] = "prod/comb", ["M"] = "imposto", ["N"] = "imposto/ICMS", ["NA"] = "imposto/ICMSUFDest",
            ["O"] = "imposto/IPI", ["P"] = "imposto/II", ["Q"] = "imposto/PIS", ["R"] = "imposto/PISST",
            ["S"] = "imposto/COFINS", ["T"] = "imposto/COFINSST", ["UB"] = "imposto/IBSCBS", ["UA"] = "impostoDevol",
            ["V"] = "", ["VC"] = "DFeReferenciado",
        };
        // Parts (IncluirParte) -> element opened where the part's first field would go.
        static readonly Dictionary<string, string> partes = new Dictionary<string, string>
        {
            ["NREF"] = "NFref", ["autXML"] = "autXML", ["VC"] = "DFeReferenciado", ["LA18"] = "origComb", ["DI"] = "DI",
            ["ADI"] = "adi", ["UA"] = "impostoDevol", ["VOL"] = "vol", ["YA"] = "detPag", ["DetExport"] = "detExport",
            ["ExportInd"] = "exportInd", ["ZF"] = "defensivo",
        };

        XElement nota;
        XElement item;
        readonly Stack<XElement> partesAbertas = new Stack<XElement>();
        readonly List<XElement> notas = new List<XElement>();

        public string DicionarioXML { get; set; }

        public void Incluir()
        {
            nota = new XElement(Ns + "infNFe");
            item = null;
            partesAbertas.Clear();
        }

        public void Salvar()
        {
            if (nota == null) throw new InvalidOperationException("Nenhuma nota incluída.");
            if (partesAbertas.Count > 0) throw new InvalidOperationException("Parte não salva: " + partesAbertas.Peek().Name.LocalName);
            var chave = ChaveDeAcesso.Calcula(nota);
            nota.Element(Ns + "ide").Element(Ns + "cDV").Value = chave.Substring(43);
            nota.SetAttributeValue("Id", "NFe" + chave);
            // The layout order: identification, parties, items, then the rest in the order they were set.
            var ordem = new[] { "ide", "emit", "avulsa", "dest", "retirada", "entrega", "autXML", "det", "total", "transp", "cobr", "pag", "infIntermed", "infAdic", "exporta", "compra", "infRespTec", "agropecuario" };
            var filhos = nota.Elements().OrderBy(e => Array.IndexOf(ordem, e.Name.LocalName) is var i && i < 0 ? 99 : i).ToList();
            nota.ReplaceNodes(filhos);
            notas.Add(new XElement(Ns + "NFe", nota));
            nota = null;
        }

        public void IncluirItem()
        {
            item = new XElement(Ns + "det", new XAttribute("nItem", nota.Elements(Ns + "det").Count() + 1));
        }

        public void SalvarItem()
        {
            if (partesAbertas.Count > 0) throw new InvalidOperationException("Parte não salva: " + partesAbertas.Peek().Name.LocalName);
            nota.Add(item);
            item = null;
        }

        public void IncluirCobranca()
        {
            partesAbertas.Push(new XElement(Ns + "dup"));
        }

        public void SalvarCobranca()
        {
            var dup = partesAbertas.Pop();
            grupo(nota, "cobr").Add(dup);
        }

        public void IncluirParte(string parte)
        {
            partesAbertas.Push(new XElement(Ns + (partes.TryGetValue(parte, out var nome) ? nome : parte), new XAttribute("parte", parte)));
        }

        public void SalvarParte(string parte)
        {
            if (partesAbertas.Count == 0 || (string)partesAbertas.Peek().Attribute("parte") != parte)
                throw new InvalidOperationException("Parte não incluída: " + parte);
            var elemento = partesAbertas.Pop();
            elemento.Attribute("parte").Remove();
            if (partesAbertas.Count > 0)
                partesAbertas.Peek().Add(elemento);
            else
                paiDaParte(parte).Add(elemento);
        }

        XElement paiDaParte(string parte)
        {
            switch (parte)
            {
                case "NREF": return grupo(nota, "ide");
                case "autXML": return nota;
                case "VOL": return grupo(nota, "transp");
                case "YA": return grupo(nota, "pag");
                case "ZF": return grupo(nota, "agropecuario");
                case "DI": case "DetExport": return grupo(item, "prod");
                case "LA18": return grupo(item, "prod/comb");
                default: return item ?? nota;
            }
        }

        public void SetCampo(string campo)
        {
            var igual = campo.IndexOf('=');
            var sublinhado = campo.LastIndexOf('_', igual < 0 ? campo.Length - 1 : igual);
            if (igual < 0 || sublinhado <= 0) throw new ArgumentException("Campo inválido: " + campo);
            var tag = campo.Substring(0, sublinhado);
            var codigo = campo.Substring(sublinhado + 1, igual - sublinhado - 1);
            var valor = campo.Substring(igual + 1);
            var letras = new string(codigo.TakeWhile(char.IsLetter).ToArray());

            if (letras == "A") { if (valor != "") nota.SetAttributeValue(tag, valor); return; }
            if (letras == "H") { item.SetAttributeValue(tag, valor); return; }

            XElement destino;
            if (partesAbertas.Count > 0)
                destino = partesAbertas.Peek();
            else if (item != null && gruposDoItem.TryGetValue(letras, out var caminhoNoItem))
                destino = grupo(item, caminhoNoItem);
            else if (gruposDaNota.TryGetValue(letras, out var caminho))
                destino = grupo(nota, caminho);
            else
                throw new ArgumentException("Campo fora do leiaute: " + campo);
            var existente = destino.Element(Ns + tag);
            if (existente != null) existente.Value = valor; else destino.Add(new XElement(Ns + tag, valor));
        }

        static XElement grupo(XElement raiz, string caminho)
        {
            var atual = raiz;
            foreach (var nome in caminho.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var filho = atual.Element(Ns + nome);
                if (filho == null) atual.Add(filho = new XElement(Ns + nome));
                atual = filho;
            }
            return atual;
        }

        /// <summary>The notes saved since the data set was created (one NFe element each).</summary>
        public string LoteNFe => string.Concat(notas.Select(n => n.ToString(SaveOptions.DisableFormatting)));
    }

    /// <summary>The 44-digit access key: cUF, AAMM, CNPJ/CPF, mod, serie, nNF, tpEmis, cNF and the mod-11 digit.</summary>
    public static class ChaveDeAcesso
    {
        public static string Calcula(XElement infNFe)
        {
            var ns = spdNFeDataSetX.Ns;
            var ide = infNFe.Element(ns + "ide") ?? throw new InvalidOperationException("Identificação da nota não informada.");
            var emit = infNFe.Element(ns + "emit") ?? throw new InvalidOperationException("Emitente não informado.");
            string campo(XElement g, string nome) => (string)g.Element(ns + nome) ?? throw new InvalidOperationException("Campo " + nome + " não informado.");
            var dhEmi = DateTimeOffset.Parse(campo(ide, "dhEmi"));
            var documento = (string)emit.Element(ns + "CNPJ") ?? campo(emit, "CPF");
            var semDigito = campo(ide, "cUF").PadLeft(2, '0') + dhEmi.ToString("yyMM") + documento.PadLeft(14, '0') +
                            campo(ide, "mod").PadLeft(2, '0') + campo(ide, "serie").PadLeft(3, '0') + campo(ide, "nNF").PadLeft(9, '0') +
                            campo(ide, "tpEmis") + campo(ide, "cNF").PadLeft(8, '0');
            if (semDigito.Length != 43 || !semDigito.All(char.IsDigit))
                throw new InvalidOperationException("Campos da chave de acesso inválidos: " + semDigito);
            return semDigito + Digito(semDigito);
        }

        public static int Digito(string semDigito)
        {
            int soma = 0, peso = 2;
            for (var i = semDigito.Length - 1; i >= 0; i--)
            {
                soma += (semDigito[i] - '0') * peso;
                peso = peso == 9 ? 2 : peso + 1;
            }
            var resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }
    }
}
