/*
 * Holds a crop phase row with its IdCultura, Sequencia position and Nome, each setter storing a
 * new value and calling Atualizou with the field's ModuloCampoBusiness constant only when it
 * differs from the current one.
 */
using System;

namespace Domain.PlanejamentoAgricola
{
    public class FaseDeCulturaBO : BasicBO
    {
        private Int32 _IdCultura;
        public Int32 IdCultura
        {
            get { return this._IdCultura; }
            set
            {
                if (this._IdCultura != value)
                {
                    this._IdCultura = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.IdCultura);
                }
            }
        }

        private Int32 _Sequencia;
        public Int32 Sequencia
        {
            get { return this._Sequencia; }
            set
            {
                if (this._Sequencia != value)
                {
                    this._Sequencia = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.Sequencia);
                }
            }
        }

        private String _Nome;
        public String Nome
        {
            get { return this._Nome; }
            set
            {
                // Ordinal comparison is case-sensitive, so changing only letter case counts as a
                // change. Null against null counts as equal, but null against an empty string does
                // not.
                if (!String.Equals(this._Nome, value, StringComparison.Ordinal))
                {
                    this._Nome = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.Nome);
                }
            }
        }
    }
}
