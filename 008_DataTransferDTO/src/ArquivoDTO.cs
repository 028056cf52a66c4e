using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A stored document: its name and extension, the folder it is in, the record it is linked to
    /// (Origem and IdOrigem, e.g. "Nota Fiscal de Fornecedor" and the note's Id) and its content.
    /// </summary>
    public class ArquivoDTO
    {
        public int Id { get; set; }
        public int? IdPasta { get; set; }
        public string Nome { get; set; }
        public string Extensao { get; set; }
        public string Origem { get; set; }
        public int? IdOrigem { get; set; }
        public DateTime DataEHora { get; set; }
        public string NomeDoUsuario { get; set; }
        public byte[] Conteudo { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
