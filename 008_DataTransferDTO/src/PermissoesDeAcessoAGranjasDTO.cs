using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Every farm with whether the user may access it (IdPermissao is the permission's Id when
    /// the access is granted).
    /// </summary>
    public class PermissoesDeAcessoAGranjasDTO
    {
        public int IdUsuario { get; set; }
        public List<Granja> Granjas { get; set; }

        public class Granja
        {
            public int? IdPermissao { get; set; }
            public bool IsAcessoPermitido { get; set; }
            public int IdGranja { get; set; }
            public string Nome { get; set; }
        }
    }
}
