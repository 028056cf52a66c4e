using System;

namespace Domain.Administracao
{
    /// <summary>
    /// A user of the system, with the profile that gives its permissions. Sessions are opened for
    /// a user (SessionController.CreateSession).
    /// </summary>
    public class UsuarioBO : BasicBO
    {
        private string nome;

        public string Nome
        {
            get
            {
                return nome;
            }
            set
            {
                if (String.Equals(nome, value, StringComparison.Ordinal))
                    return;
                nome = value;
                OnPropertyChanged(nameof(Nome));
            }
        }

        private string senha;

        public string Senha
        {
            get
            {
                return senha;
            }
            set
            {
                if (String.Equals(senha, value, StringComparison.Ordinal))
                    return;
                senha = value;
                OnPropertyChanged(nameof(Senha));
            }
        }

        private int idPerfil;

        public int IdPerfil
        {
            get
            {
                return idPerfil;
            }
            set
            {
                if (idPerfil == value)
                    return;
                idPerfil = value;
                OnPropertyChanged(nameof(IdPerfil));
            }
        }

        private bool ativo;

        public bool Ativo
        {
            get
            {
                return ativo;
            }
            set
            {
                if (ativo == value)
                    return;
                ativo = value;
                OnPropertyChanged(nameof(Ativo));
            }
        }

        /// <summary>
        /// The highest value the user may approve; 0 when none is set.
        /// </summary>
        public decimal ValorAlcadaCompras { get; set; }

        public string Email { get; set; }

        private PerfilBO perfil;

        /// <summary>
        /// The user's profile, read through the repository on first use and again after IdPerfil
        /// changes; null without a repository or when the profile does not exist.
        /// </summary>
        public PerfilBO Perfil
        {
            get
            {
                if ((perfil == null || perfil.Id != IdPerfil) && repositorio != null)
                    perfil = repositorio.Perfis.ConsultaPerfil(IdPerfil);
                return perfil;
            }
        }
    }
}
