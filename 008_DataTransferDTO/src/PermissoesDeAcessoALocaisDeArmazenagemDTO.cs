using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Every storage location with whether the user may use it (IdPermissao is the permission's
    /// Id when the access is granted).
    /// </summary>
    public class PermissoesDeAcessoALocaisDeArmazenagemDTO
    {
        public int IdUsuario { get; set; }
        public List<LocalDeArmazenagem> LocaisDeArmazenagem { get; set; }

        public class LocalDeArmazenagem
        {
            public int? IdPermissao { get; set; }
            public bool IsAcessoPermitido { get; set; }
            public int IdLocalDeArmazenagem { get; set; }
            public string Nome { get; set; }
        }
    }
}
