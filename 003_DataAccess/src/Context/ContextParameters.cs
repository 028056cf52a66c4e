using System.Collections.Generic;

namespace DataAccess.Context
{
    /// <summary>
    /// The installation's parameters, read from SelleZa.xml: the databases served (one per
    /// company) and the settings of the NF-e files and of the certificate vault.
    /// </summary>
    public class ContextParameters
    {
        public List<string> DatabaseNames { get; set; }

        public string CaminhoArquivosNFe { get; set; }

        public string ThumbprintTransporteCertificados { get; set; }

        public string ThumbprintKekCertificados { get; set; }

        public string HospedagemDoServidor { get; set; }
    }
}
