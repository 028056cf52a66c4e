using DataTransfer.DTO;

namespace Domain.Administracao
{
    /// <summary>
    /// A user profile; the permissions per feature (PermissaoPorFuncionalidadeBO) are given to
    /// profiles.
    /// </summary>
    public class PerfilBO : BasicBO
    {
        public string Nome { get; set; }

        /// <summary>
        /// Takes the name from the screen; a profile needs one.
        /// </summary>
        public void Atualiza(PerfilDTO perfilDTO)
        {
            if (string.IsNullOrWhiteSpace(perfilDTO.Nome))
                throw new System.Exception("Nome do perfil não informado!");
            Nome = perfilDTO.Nome.Trim();
            TimeStamp = perfilDTO.TimeStamp ?? TimeStamp;
        }
    }
}
