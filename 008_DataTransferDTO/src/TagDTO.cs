using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A tag, the values it may take and the screens it appears on.
    /// </summary>
    public class TagDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public string Nome { get; set; }
        public List<ValorDeTag> Valores { get; set; }
        public List<Associacao> Associacoes { get; set; }

        public class ValorDeTag
        {
            public int Id { get; set; }
            public int IdTag { get; set; }
            public string Valor { get; set; }
        }

        /// <summary>
        /// The tag on one screen, with its label there and whether filling it is required.
        /// </summary>
        public class Associacao
        {
            public int Id { get; set; }
            public int IdTag { get; set; }
            public string Tela { get; set; }
            public string Rotulo { get; set; }
            public bool Obrigatorio { get; set; }
        }
    }
}
