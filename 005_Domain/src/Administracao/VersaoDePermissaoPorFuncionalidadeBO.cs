using System;

namespace Domain.Administracao
{
    /// <summary>
    /// One save of the permission tree: who saved it and when. The permissions it gives carry its Id.
    /// </summary>
    public class VersaoDePermissaoPorFuncionalidadeBO : BasicBO
    {
        public DateTime DataEHora { get; set; }
        public int IdUsuario { get; set; }
    }
}
