/*
 * Holds a budget version identified by an IdAnoAgricola and a Safra string. Both setters store a
 * new value and call Atualizou with the field's constant only when it differs, and Safra is
 * compared ordinally, so a change in letter case alone counts.
 */
using System;

namespace Domain.PlanejamentoAgricola
{
    public class VersaoDeOrcamentoAgricolaBO : BasicBO
    {
        private Int32 _IdAnoAgricola;
        public Int32 IdAnoAgricola
        {
            get { return this._IdAnoAgricola; }
            set
            {
                if (this._IdAnoAgricola != value)
                {
                    this._IdAnoAgricola = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.IdAnoAgricola);
                }
            }
        }

        private String _Safra;
        public String Safra
        {
            get { return this._Safra; }
            set
            {
                if (!String.Equals(this._Safra, value, StringComparison.Ordinal))
                {
                    this._Safra = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.Safra);
                }
            }
        }
    }
}
