using System;
using DataTransfer.DTO;

namespace Domain.Administracao
{
    /// <summary>
    /// A stored document: in a folder and/or linked to a record (Origem, IdOrigem), with the
    /// user and time of its last save.
    /// </summary>
    public class ArquivoBO : BasicBO
    {
        public int? IdPasta { get; set; }
        public string Nome { get; set; }
        public string Extensao { get; set; }
        public string Origem { get; set; }
        public int? IdOrigem { get; set; }
        public DateTime DataEHora { get; set; }
        public int? IdUsuario { get; set; }
        public byte[] Conteudo { get; set; }

        /// <summary>
        /// Takes the document from the client (Id 0 for a new one); the name is required, the
        /// extension is read from it when not given. The session's user and the time are recorded.
        /// </summary>
        public void Atualiza(ArquivoDTO arquivoDTO)
        {
            if (string.IsNullOrWhiteSpace(arquivoDTO.Nome))
                throw new Exception("Nome do arquivo não informado!");
            Id = arquivoDTO.Id;
            TimeStamp = arquivoDTO.TimeStamp;
            IdPasta = arquivoDTO.IdPasta;
            Nome = arquivoDTO.Nome;
            Extensao = string.IsNullOrEmpty(arquivoDTO.Extensao) ? System.IO.Path.GetExtension(arquivoDTO.Nome).ToLowerInvariant() : arquivoDTO.Extensao;
            Origem = arquivoDTO.Origem;
            IdOrigem = arquivoDTO.IdOrigem;
            Conteudo = arquivoDTO.Conteudo;
            DataEHora = DateTime.Now;
            IdUsuario = repositorio?.Usuarios.ConsultaUsuarioDaSessao()?.Id;
        }
    }
}
