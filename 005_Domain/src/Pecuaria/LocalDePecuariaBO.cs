namespace Domain.Pecuaria
{
    /// <summary>
    /// Livestock location; it holds the lots of animals (LoteDeAnimaisBO.IdLocal).
    /// </summary>
    public class LocalDePecuariaBO : BasicBO
    {
        private string nome;

        public string Nome
        {
            get { return nome; }
            set
            {
                if (string.Equals(nome, value)) return;
                nome = value;
                OnPropertyChanged(nameof(Nome));
            }
        }
    }
}
