using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The permission tree by feature: each interface element with the profiles allowed on it.
    /// </summary>
    public class PermissoesPorFuncionalidadeDTO
    {
        public List<Funcionalidade> Funcionalidades { get; set; }

        public class Funcionalidade
        {
            public int IdElementoDeInterface { get; set; }
            public string Descricao { get; set; }
            public int? IdElementoPai { get; set; }
            public List<Perfil> Perfis { get; set; }
        }

        public class Perfil
        {
            public int IdPerfil { get; set; }
            public string Nome { get; set; }
            public bool IsPermitido { get; set; }
        }
    }
}
