/*
 * A country's name, ISO code and Receita Federal code, each assigned through a setter that skips
 * the notification when the new string equals the current one ordinally.
 */
using System;

namespace Domain.Financeiro
{
    /// <summary>
    /// A country, with its ISO code and the code the Receita Federal uses (NF-e cPais).
    /// </summary>
    public class PaisBO : BasicBO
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
                // String.Equals accepts nulls, so assigning null to a null name returns early,
                // while "Brasil" over "BRASIL" differs ordinally and is notified.
                if (String.Equals(nome, value, StringComparison.Ordinal))
                    return;
                nome = value;
                NotifyPropertyChanged(nameof(Nome));
            }
        }

        private string codigoISO;

        public string CodigoISO
        {
            get
            {
                return codigoISO;
            }
            set
            {
                if (String.Equals(codigoISO, value, StringComparison.Ordinal))
                    return;
                codigoISO = value;
                NotifyPropertyChanged(nameof(CodigoISO));
            }
        }

        private string codigoRFB;

        public string CodigoRFB
        {
            get
            {
                return codigoRFB;
            }
            set
            {
                // Codes are compared as plain text, so a code with a trailing blank counts as a
                // new value and notifies CodigoRFB.
                if (String.Equals(codigoRFB, value, StringComparison.Ordinal))
                    return;
                codigoRFB = value;
                NotifyPropertyChanged(nameof(CodigoRFB));
            }
        }
    }
}
