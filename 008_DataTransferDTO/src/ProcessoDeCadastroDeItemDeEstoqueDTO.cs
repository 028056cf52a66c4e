using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A stock-item registration process: the data it started from and the events recorded
    /// against it, each with the user who recorded it.
    /// </summary>
    public class ProcessoDeCadastroDeItemDeEstoqueDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public string Origem { get; set; }
        public int? IdOrigem { get; set; }
        public string Operacao { get; set; }
        public string Situacao { get; set; }
        public string DadosOriginais { get; set; }
        public List<EventoDTO> Eventos { get; set; }

        public class UsuarioDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class EventoDTO
        {
            public int Id { get; set; }
            public Byte[] TimeStamp { get; set; }
            public int IdProcesso { get; set; }
            public int IdUsuario { get; set; }
            public UsuarioDTO Usuario { get; set; }
            public DateTime DataEHora { get; set; }
            public string Dados { get; set; }
            public string Comentarios { get; set; }
        }
    }
}
