/*
 * Holds a PrecoUnitario for one stock item under an IdAnoAgricola and a Safra string. Each setter
 * stores a new value and calls Atualizou with its field's ModuloCampoBusiness constant only when
 * the value differs from the current one.
 */
using System;

namespace Domain.PlanejamentoAgricola
{
    public class PrecoDeInsumoBO : BasicBO
    {
        /// <summary>
        /// This id is a plain Int32, unlike the nullable one in CustoVariavelDeLavouraBO, so it
        /// cannot be cleared and starts at zero.
        /// </summary>
        private Int32 _IdItemDeEstoque;
        public Int32 IdItemDeEstoque
        {
            get { return this._IdItemDeEstoque; }
            set
            {
                if (this._IdItemDeEstoque != value)
                {
                    this._IdItemDeEstoque = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.IdItemDeEstoque);
                }
            }
        }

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

        private Decimal _PrecoUnitario;
        public Decimal PrecoUnitario
        {
            get { return this._PrecoUnitario; }
            set
            {
                // Decimal equality is by value, so 10.5 and 10.50 count as the same price; the
                // stored scale stays unchanged and Atualizou is not called.
                if (!Decimal.Equals(this._PrecoUnitario, value))
                {
                    this._PrecoUnitario = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.PrecoUnitario);
                }
            }
        }
    }
}
