using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Every operation nature with whether the user may use it (IdPermissao is the permission's
    /// Id when the use is granted).
    /// </summary>
    public class PermissoesDeAcessoANaturezasDeOperacoesDTO
    {
        public int IdUsuario { get; set; }
        public List<Natureza> Naturezas { get; set; }

        public class Natureza
        {
            public int? IdPermissao { get; set; }
            public bool IsAcessoPermitido { get; set; }
            public int IdNatureza { get; set; }
            public string Nome { get; set; }
        }
    }
}
