using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Every company with whether the user may access it (IdPermissao is the permission's Id when
    /// the access is granted).
    /// </summary>
    public class PermissoesDeAcessoAEmpresasDTO
    {
        public int IdUsuario { get; set; }
        public List<Empresa> Empresas { get; set; }

        public class Empresa
        {
            public int? IdPermissao { get; set; }
            public bool IsAcessoPermitido { get; set; }
            public int IdEmpresa { get; set; }
            public string Nome { get; set; }
        }
    }
}
