using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Every cost centre with whether the user may access it (IdPermissao is the permission's Id
    /// when the access is granted).
    /// </summary>
    public class PermissoesDeAcessoACentrosDeCustosDTO
    {
        public int IdUsuario { get; set; }
        public List<CentroDeCustos> CentrosDeCustos { get; set; }

        public class CentroDeCustos
        {
            public int? IdPermissao { get; set; }
            public bool IsAcessoPermitido { get; set; }
            public int IdCentroDeCustos { get; set; }
            public string Nome { get; set; }
        }
    }
}
