using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The permission tree: each profile with the interface elements (features) it is allowed.
    /// </summary>
    public class PermissoesPorPerfilDTO
    {
        public List<Perfil> Perfis { get; set; }

        public class Perfil
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public List<Elemento> Elementos { get; set; }
        }

        public class Elemento
        {
            public int IdElementoDeInterface { get; set; }
            public string Descricao { get; set; }
            public bool IsPermitido { get; set; }
        }
    }
}
