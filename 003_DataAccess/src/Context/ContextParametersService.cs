using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace DataAccess.Context
{
    /// <summary>
    /// Reads the parameters file SelleZa.xml that sits beside the executable. Each parameter is an
    /// element with a "value" attribute (the form the vault wizard checks); the databases are the
    /// DatabaseName elements, in the order they appear:
    /// <code>
    /// &lt;SelleZa&gt;
    ///   &lt;DatabaseName value="EMPRESA1"/&gt;
    ///   &lt;CaminhoArquivosNFe value="D:\NFe"/&gt;
    ///   &lt;CofreCertificadosTransporte value="thumbprint"/&gt;
    ///   &lt;CofreCertificadosKek value="thumbprint"/&gt;
    ///   &lt;HospedagemDoServidor value="LOCAL"/&gt;
    /// &lt;/SelleZa&gt;
    /// </code>
    /// </summary>
    public class ContextParametersService
    {
        public const string NomeDoArquivo = "SelleZa.xml";

        public ContextParameters Read()
        {
            string arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, NomeDoArquivo);
            if (!File.Exists(arquivo))
                throw new FileNotFoundException("Arquivo de parâmetros não encontrado: " + arquivo, arquivo);

            var doc = new XmlDocument();
            doc.Load(arquivo);

            List<string> valores(string elemento)
            {
                return doc.GetElementsByTagName(elemento).OfType<XmlElement>()
                          .Select(e => e.GetAttribute("value"))
                          .Where(v => !string.IsNullOrWhiteSpace(v))
                          .Select(v => v.Trim())
                          .ToList();
            }
            string valor(string elemento)
            {
                return valores(elemento).FirstOrDefault();
            }

            return new ContextParameters
            {
                DatabaseNames = valores("DatabaseName"),
                CaminhoArquivosNFe = valor("CaminhoArquivosNFe"),
                ThumbprintTransporteCertificados = valor("CofreCertificadosTransporte"),
                ThumbprintKekCertificados = valor("CofreCertificadosKek"),
                HospedagemDoServidor = valor("HospedagemDoServidor")
            };
        }
    }
}
