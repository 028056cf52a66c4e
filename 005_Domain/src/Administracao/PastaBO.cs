using System.Collections.Generic;

namespace Domain.Administracao
{
    /// <summary>
    /// A folder of the document manager and the users allowed (or denied) in it.
    /// </summary>
    public class PastaBO : BasicBO
    {
        public string Nome { get; set; }
        public List<PermissaoBO> Permissoes { get; } = new List<PermissaoBO>();

        public void AdicionaPermissao(PermissaoBO permissao)
        {
            permissao.IdPasta = Id;
            Permissoes.Add(permissao);
        }

        public class PermissaoBO : BasicBO
        {
            public int IdPasta { get; set; }
            public int IdUsuario { get; set; }
            public bool Autorizado { get; set; }
        }
    }
}
