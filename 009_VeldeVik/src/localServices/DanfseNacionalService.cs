/*
 * Renders an NFSe XML to PDF bytes in memory with ACBrLib, configured from the issuing company's
 * municipality. Before loading, line breaks inside xDescServ and xInfComp elements are rewritten
 * as CR LF numeric entities.
 */
using ACBrLib.NFSe;
using Domain.Servicos;
using System.IO;
using System.Text.RegularExpressions;

namespace VeldeVik.localServices
{
  public class DanfseNacionalService
  {
    // As quebras de linha dos campos xDescServ e xInfComp são convertidas em entidades numéricas.
    private static readonly Regex tagsComQuebraDeLinha = new Regex(@"(<(?:\w+:)?(?:xDescServ|xInfComp)>)([\s\S]*?)(</(?:\w+:)?(?:xDescServ|xInfComp)>)", RegexOptions.Compiled);
    /// <summary>
    /// Counts a CR entity followed by an LF entity, a raw CRLF, a lone CR or LF, or a lone CR
    /// entity as one break, so "a\r\nb" and "a&amp;#13;&amp;#10;b" both give
    /// "a&amp;#13;&amp;#10;b".
    /// </summary>
    private static readonly Regex quebraDeLinha = new Regex(@"(?:&#(?:13|x[dD]);)?(?:&#(?:10|x[aA]);|\r\n|\r|\n)|&#(?:13|x[dD]);", RegexOptions.Compiled);

    public byte[] GeraDanfse(NotaFiscalDeServicosBO nota, string arquivoXml)
    {
      ACBrNFSe acbrNFSe = new ACBrNFSe(@"[Memory]", "");

      acbrNFSe.Config.CodigoMunicipio = (ACBrLib.Core.NFSe.CodigoMunicipio)System.Enum.Parse(typeof(ACBrLib.Core.NFSe.CodigoMunicipio), nota.Empresa.EnderecoDaSede.Municipio.CodigoIBGE);
      acbrNFSe.Config.LayoutNFSe = ACBrLib.Core.NFSe.LayoutNFSe.lnNenhum;
      acbrNFSe.Config.DANFSe.LogoNFSe = Path.Combine(System.AppContext.BaseDirectory, @"LogoNFSeNacional.png");
      acbrNFSe.Config.DANFSe.Prefeitura = nota.Empresa.EnderecoDaSede.Municipio.DescricaoNFSe;
      acbrNFSe.Config.DANFSe.MostraStatus = false;
      acbrNFSe.Config.DANFSe.MostraPreview = false;
      acbrNFSe.Config.DANFSe.MostraSetup = false;

      // Empties the loaded list so the PDF holds only this XML.
      acbrNFSe.LimparLista();
      acbrNFSe.CarregarXML(preservaQuebrasDeLinha(arquivoXml));

      using (MemoryStream memory = new MemoryStream())
      {
        acbrNFSe.ImprimirPDF(memory);
        byte[] danfse = memory.ToArray();

        // Runs only after the bytes are copied out of the stream.
        acbrNFSe.Finalizar();

        return danfse;
      }

    }

    private string preservaQuebrasDeLinha(string arquivoXml)
    {
      // Blank text, or text not starting with '<', is returned untouched.
      if (string.IsNullOrWhiteSpace(arquivoXml) || !arquivoXml.TrimStart().StartsWith("<"))
      {
        return arquivoXml;
      }

      return tagsComQuebraDeLinha.Replace(arquivoXml, evaluator);
    }

    private string evaluator(Match m)
    {
      // Trimming drops edge breaks, so "\nA\nB\n" becomes "A&#13;&#10;B".
      string conteudoDaTag = m.Groups[2].Value.Trim();
      return m.Groups[1].Value + quebraDeLinha.Replace(conteudoDaTag, "&#13;&#10;") + m.Groups[3].Value;
    }
  }
}
