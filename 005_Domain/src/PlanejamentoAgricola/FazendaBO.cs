/*
 * Holds a farm row linked to an IdEmpresa and an IdUnidadeDeNegocio, with Nome, an Ativa flag and
 * InscricaoEstadual. Each setter stores the value and calls Atualizou with its field's
 * ModuloCampoBusiness constant only on an actual change.
 */
using System;

namespace Domain.PlanejamentoAgricola
{
    public class FazendaBO : BasicBO
    {
        private Int32 _IdEmpresa;
        public Int32 IdEmpresa
        {
            get { return this._IdEmpresa; }
            set
            {
                if (this._IdEmpresa != value)
                {
                    this._IdEmpresa = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.IdEmpresa);
                }
            }
        }

        private String _Nome;
        public String Nome
        {
            get { return this._Nome; }
            set
            {
                if (!String.Equals(this._Nome, value, StringComparison.Ordinal))
                {
                    this._Nome = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.Nome);
                }
            }
        }

        private Int32 _IdUnidadeDeNegocio;
        public Int32 IdUnidadeDeNegocio
        {
            get { return this._IdUnidadeDeNegocio; }
            set
            {
                if (this._IdUnidadeDeNegocio != value)
                {
                    this._IdUnidadeDeNegocio = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.IdUnidadeDeNegocio);
                }
            }
        }

        /// <summary>
        /// Ativa is an Int32 rather than a bool, and the setter accepts any integer. Any difference
        /// counts as a change, so going from 1 to 2 triggers Atualizou just as going from 0 to 1
        /// does.
        /// </summary>
        private Int32 _Ativa;
        public Int32 Ativa
        {
            get { return this._Ativa; }
            set
            {
                if (this._Ativa != value)
                {
                    this._Ativa = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.Ativa);
                }
            }
        }

        private String _InscricaoEstadual;
        public String InscricaoEstadual
        {
            get { return this._InscricaoEstadual; }
            set
            {
                // The comparison is ordinal and case-sensitive, so a value that differs only in
                // letter case or surrounding spaces is stored as new and reported through
                // Atualizou.
                if (!String.Equals(this._InscricaoEstadual, value, StringComparison.Ordinal))
                {
                    this._InscricaoEstadual = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.InscricaoEstadual);
                }
            }
        }
    }
}
