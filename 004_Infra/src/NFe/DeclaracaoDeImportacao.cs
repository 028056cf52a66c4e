using System.Collections.Generic;

namespace Infra.NFe.Conector
{
    /// <summary>An import declaration (DI) of the file DeclaracaoDeImportacao.txt, with its additions and import tax.</summary>
    public class DeclaracaoDeImportacao
    {
        public string nDI { get; set; }
        public string dDI { get; set; }
        public string xLocDesemb { get; set; }
        public string UFDesemb { get; set; }
        public string dDesemb { get; set; }
        public string tpViaTransp { get; set; }
        public string vAFRMM { get; set; }
        public string tpIntermedio { get; set; }
        public string CNPJ { get; set; }
        public string UFTerceiro { get; set; }
        public string cExportador { get; set; }
        public List<Adicao> Adicoes { get; } = new List<Adicao>();
        public ImpostoDeImportacao Imposto { get; } = new ImpostoDeImportacao();

        public class Adicao
        {
            public string nAdicao { get; set; }
            public string nSeqAdic { get; set; }
            public string cFabricante { get; set; }
            public string vDescDI { get; set; }
            public string nDraw { get; set; }
        }

        public class ImpostoDeImportacao
        {
            public string vBC { get; set; }
            public string vDespAdu { get; set; }
            public string vII { get; set; }
            public string vIOF { get; set; }
        }
    }

    /// <summary>
    /// Reads the lines "name=value" of DeclaracaoDeImportacao.txt, as the other NF-e files are
    /// written: "nDI" opens a declaration (one per item, in item order), "nAdicao" opens an addition
    /// of it; the other names fill the declaration, its current addition (nSeqAdic, cFabricante,
    /// vDescDI, nDraw) or its import tax (vBC, vDespAdu, vII, vIOF). Blank lines are skipped.
    /// </summary>
    public class DeclaracaoDeImportacaoDeserializer
    {
        public List<DeclaracaoDeImportacao> DesserializaDeclaracoes(string[] linhas)
        {
            var declaracoes = new List<DeclaracaoDeImportacao>();
            DeclaracaoDeImportacao di = null;
            DeclaracaoDeImportacao.Adicao adicao = null;
            foreach (var linha in linhas)
            {
                if (string.IsNullOrWhiteSpace(linha)) continue;
                var partes = linha.Split(new[] { '=' }, 2);
                var nome = partes[0].Trim();
                var valor = partes[1].Trim();
                if (nome == "nDI")
                {
                    declaracoes.Add(di = new DeclaracaoDeImportacao { nDI = valor });
                    adicao = null;
                    continue;
                }
                if (di == null) throw new System.Exception("Declaração de importação sem nDI antes de " + nome + "!");
                switch (nome)
                {
                    case "nAdicao": di.Adicoes.Add(adicao = new DeclaracaoDeImportacao.Adicao { nAdicao = valor }); break;
                    case "nSeqAdic": adicao.nSeqAdic = valor; break;
                    case "cFabricante": adicao.cFabricante = valor; break;
                    case "vDescDI": adicao.vDescDI = valor; break;
                    case "nDraw": adicao.nDraw = valor; break;
                    case "vBC": di.Imposto.vBC = valor; break;
                    case "vDespAdu": di.Imposto.vDespAdu = valor; break;
                    case "vII": di.Imposto.vII = valor; break;
                    case "vIOF": di.Imposto.vIOF = valor; break;
                    default:
                        var propriedade = typeof(DeclaracaoDeImportacao).GetProperty(nome) ?? throw new System.Exception("Campo da declaração de importação desconhecido: " + nome + "!");
                        propriedade.SetValue(di, valor);
                        break;
                }
            }
            return declaracoes;
        }
    }
}

namespace Infra.NFe.Services
{
    public class IcmsService
    {
        /// <summary>
        /// The added-value margin (pMVAST) that takes the ICMS base to the ICMS-ST base, in percent:
        /// (base ST / base - 1) x 100, rounded to 2 places; 0 without a base.
        /// </summary>
        public decimal CalculaPercentualDeMargemDeValorAgregado(decimal valorBcIcms, decimal valorBcIcmsSt)
        {
            if (valorBcIcms == 0) return 0;
            return System.Math.Round((valorBcIcmsSt / valorBcIcms - 1) * 100, 2);
        }
    }
}
