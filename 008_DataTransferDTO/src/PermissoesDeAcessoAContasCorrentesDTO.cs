using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Every bank account of the companies with whether the user may move it (IdPermissao is the
    /// permission's Id when the access is granted).
    /// </summary>
    public class PermissoesDeAcessoAContasCorrentesDTO
    {
        public int IdUsuario { get; set; }
        public List<ContaCorrente> ContasCorrentes { get; set; }

        public class ContaCorrente
        {
            public int? IdPermissao { get; set; }
            public bool IsAcessoPermitido { get; set; }
            public int IdContaCorrente { get; set; }
            public string Descricao { get; set; }
        }
    }
}
