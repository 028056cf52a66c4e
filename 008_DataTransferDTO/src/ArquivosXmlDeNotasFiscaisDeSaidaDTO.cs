using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The authorized NF-e XML files of a set of outgoing invoices.
    /// </summary>
    public class ArquivosXmlDeNotasFiscaisDeSaidaDTO
    {
        public List<Nota> Notas { get; set; }

        public class Nota
        {
            public int IdNota { get; set; }
            public string ChaveDeAcesso { get; set; }
            public string ArquivoXml { get; set; }
        }
    }
}
