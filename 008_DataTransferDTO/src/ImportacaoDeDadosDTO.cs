using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// An imported file; Tipo names the engine that reads it. Listed without its content.
    /// </summary>
    public class ImportacaoDeDadosDTO
    {
        public int Id { get; set; }
        public string Tipo { get; set; }
        public int Ano { get; set; }
        public int Mes { get; set; }
        public string NomeDoArquivo { get; set; }
        public byte[] Conteudo { get; set; }
        public DateTime DataEHora { get; set; }
        public string NomeDoUsuario { get; set; }
    }

    public class ImportacoesDeDadosDTO
    {
        public List<ImportacaoDeDadosDTO> Importacoes { get; set; }
    }

    /// <summary>
    /// The imports by type, year and month.
    /// </summary>
    public class ArvoreDeImportacoesDeDadosDTO
    {
        public List<NodeTipo> Tipos { get; set; }

        public class NodeTipo
        {
            public string Tipo { get; set; }
            public List<NodeAno> Anos { get; set; }
        }

        public class NodeAno
        {
            public int Ano { get; set; }
            public List<int> Meses { get; set; }
        }
    }
}
