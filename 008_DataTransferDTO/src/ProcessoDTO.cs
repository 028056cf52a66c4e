/*
 * Holds a process for transfer as plain properties: where it came from (Origem with IdOrigem), its
 * operation and situation as text, its creation and its last update each as an event id, a time
 * and a user, and its events. UsuarioDTO and EventoDTO are nested here, so they are distinct types
 * from like-named classes nested in other DTOs.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A process with who created it and who last changed it, and its events.
    /// </summary>
    public class ProcessoDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public string Origem { get; set; }
        public int IdOrigem { get; set; }
        public string Operacao { get; set; }
        public string Situacao { get; set; }
        public int IdEventoCriacao { get; set; }
        public DateTime DataEHoraCriacao { get; set; }
        public int IdUsuarioCriacao { get; set; }
        /// <summary>
        /// Both IdUsuarioCriacao and this object name the creating user, and nothing here keeps the
        /// two in step, so a builder sets both.
        /// </summary>
        public UsuarioDTO UsuarioCriacao { get; set; }
        public int IdEventoAtualizacao { get; set; }
        public DateTime DataEHoraAtualizacao { get; set; }
        public int IdUsuarioAtualizacao { get; set; }
        public UsuarioDTO UsuarioAtualizacao { get; set; }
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
