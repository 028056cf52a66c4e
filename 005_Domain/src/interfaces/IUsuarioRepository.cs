using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IUsuarioRepository
    {
        /// <summary>
        /// The user the unit of work was opened for (WorkingUnit.Init), or null when it was
        /// opened without a session or the user no longer exists.
        /// </summary>
        UsuarioBO ConsultaUsuarioDaSessao();

        /// <summary>
        /// Returns null when no user has this id.
        /// </summary>
        UsuarioBO Consulta(int idUsuario);

        /// <summary>
        /// The user with this name, or null.
        /// </summary>
        UsuarioBO Consulta(string nome);

        /// <summary>
        /// The user with this name and password, active or not, or null (the login).
        /// </summary>
        UsuarioBO ConsultaUsuario(string nome, string senha);

        /// <summary>
        /// Id 0 inserts; any other Id must exist. The password is written only when it is set.
        /// </summary>
        void SalvaUsuario(UsuarioBO usuario);

        void ExcluiUsuario(int idUsuario);
    }
}
