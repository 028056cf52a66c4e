using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Every business unit with whether the user may access it (IdPermissao is the permission's
    /// Id when the access is granted).
    /// </summary>
    public class PermissoesDeAcessoAUnidadesDeNegociosDTO
    {
        public int IdUsuario { get; set; }
        public List<Unidade> Unidades { get; set; }

        public class Unidade
        {
            public int? IdPermissao { get; set; }
            public bool IsAcessoPermitido { get; set; }
            public int IdUnidadeDeNegocio { get; set; }
            public string Nome { get; set; }
        }
    }
}
