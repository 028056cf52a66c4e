using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A folder of the document manager with the users allowed (or denied) in it.
    /// </summary>
    public class PastaDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public string Nome { get; set; }
        public List<Permissao> Permissoes { get; set; }

        public class Permissao
        {
            public int IdUsuario { get; set; }
            public string NomeDoUsuario { get; set; }
            public bool Autorizado { get; set; }
        }
    }
}
