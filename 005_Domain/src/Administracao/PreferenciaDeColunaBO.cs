/*
 * Holds one user's visibility choice for one column of one view as a change-notifying entity: each
 * setter returns early when the new value equals the current one, and otherwise stores it and
 * calls OnPropertyChanged with the property's name.
 */
using System;

namespace Domain.Administracao
{
    /// <summary>
    /// Whether a user sees a column of a view (IsVisivel). The client hands the preferences over
    /// at logout; the view's reader reads them back for the session's user.
    /// </summary>
    public class PreferenciaDeColunaBO : BasicBO
    {
        private int idUsuario;

        public int IdUsuario
        {
            get
            {
                return idUsuario;
            }
            set
            {
                // Assigning the same user id skips OnPropertyChanged entirely.
                if (idUsuario == value)
                    return;
                idUsuario = value;
                OnPropertyChanged(nameof(IdUsuario));
            }
        }

        private string nomeDaView;

        public string NomeDaView
        {
            get
            {
                return nomeDaView;
            }
            set
            {
                // Ordinal comparison: "Valor" and "valor" count as different, so a change of case
                // notifies, while two nulls count as equal and do not.
                if (String.Equals(nomeDaView, value, StringComparison.Ordinal))
                    return;
                nomeDaView = value;
                OnPropertyChanged(nameof(NomeDaView));
            }
        }

        private string nomeDaColuna;

        public string NomeDaColuna
        {
            get
            {
                return nomeDaColuna;
            }
            set
            {
                if (String.Equals(nomeDaColuna, value, StringComparison.Ordinal))
                    return;
                nomeDaColuna = value;
                OnPropertyChanged(nameof(NomeDaColuna));
            }
        }

        private bool isVisivel;

        public bool IsVisivel
        {
            get
            {
                return isVisivel;
            }
            set
            {
                // Setting the current visibility again raises nothing.
                if (isVisivel == value)
                    return;
                isVisivel = value;
                OnPropertyChanged(nameof(IsVisivel));
            }
        }
    }
}
