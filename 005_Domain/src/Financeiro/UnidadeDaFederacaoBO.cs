/*
 * Holds a federative unit's abbreviation and name, plus a token and a token-table identifier for
 * each of the two NFe environments. Every setter first compares the stored value with the incoming
 * one and returns early when they match. Otherwise it stores the value and calls the base class's
 * NotifyPropertyChanged with the matching UnidadeDaFederacaoMapping name, so assigning an
 * unchanged value raises no notification.
 */
using System;
using Domain.Helper;

namespace Domain.Financeiro
{
    public class UnidadeDaFederacaoBO : BasicBO
    {
        #region Propriedades

        private String sigla;
        /// <summary>
        /// Sigla do Estado Ex: SC, SP, RJ
        /// </summary>
        public String Sigla
        {
            get
            {
                return sigla;
            }
            set
            {
                // The local is only an alias for this, so the notification is raised on the same
                // instance whose field changes.
                UnidadeDaFederacaoBO unidade = this;
                // Ordinal comparison is case-sensitive: changing "sc" to "SC" notifies, while null
                // to null returns early and null to "" notifies.
                if (String.Equals(sigla, value, StringComparison.Ordinal))
                    return;
                // The field is written before notifying, so a handler that reads Sigla sees the
                // new value.
                sigla = value;
                unidade.NotifyPropertyChanged(UnidadeDaFederacaoMapping.Sigla);
            }
        }

        private String nome;
        /// <summary>
        /// Nome do Estado Exs: Paraná, São Paulo, Santa Catarina
        /// </summary>
        public String Nome
        {
            get
            {
                return nome;
            }
            set
            {
                UnidadeDaFederacaoBO unidade = this;
                if (String.Equals(nome, value, StringComparison.Ordinal))
                    return;
                nome = value;
                unidade.NotifyPropertyChanged(UnidadeDaFederacaoMapping.Nome);
            }
        }

        /// <summary>
        /// Null stands apart from zero here: going from null to 0 counts as a change.
        /// </summary>
        private Int32? idCsrtNFeHomologacao;
        /// <summary>
        /// Identificador da tabela de Token das NFe em ambiente de Homologação
        /// </summary>
        public Int32? IdCsrtNFeHomologacao
        {
            get
            {
                return idCsrtNFeHomologacao;
            }
            set
            {
                UnidadeDaFederacaoBO unidade = this;
                // Nullable.Equals treats two nulls as equal and null against any number as
                // different, so clearing 5 to null notifies but null to null does not.
                if (Nullable.Equals<Int32>(idCsrtNFeHomologacao, value))
                    return;
                idCsrtNFeHomologacao = value;
                unidade.NotifyPropertyChanged(UnidadeDaFederacaoMapping.IdCsrtNFeHomologacao);
            }
        }

        private Int32? idCsrtNFeProducao;
        /// <summary>
        /// Identificador da tabela de Token das NFe em ambiente de Produção
        /// </summary>
        public Int32? IdCsrtNFeProducao
        {
            get
            {
                return idCsrtNFeProducao;
            }
            set
            {
                UnidadeDaFederacaoBO unidade = this;
                // Uses the same null-aware check as the homologation identifier, so the two
                // environments behave alike.
                if (Nullable.Equals<Int32>(idCsrtNFeProducao, value))
                    return;
                idCsrtNFeProducao = value;
                unidade.NotifyPropertyChanged(UnidadeDaFederacaoMapping.IdCsrtNFeProducao);
            }
        }

        private String csrtNFeHomologacao;
        /// <summary>
        /// Token das NFe em ambiente de Homologação
        /// </summary>
        public String CsrtNFeHomologacao
        {
            get
            {
                return csrtNFeHomologacao;
            }
            set
            {
                UnidadeDaFederacaoBO unidade = this;
                // The token is compared character by character, so a change in a single character,
                // including case, raises the notification.
                if (String.Equals(csrtNFeHomologacao, value, StringComparison.Ordinal))
                    return;
                csrtNFeHomologacao = value;
                unidade.NotifyPropertyChanged(UnidadeDaFederacaoMapping.CsrtNFeHomologacao);
            }
        }

        private String csrtNFeProducao;
        /// <summary>
        /// Token das NFe em ambiente de Produção
        /// </summary>
        public String CsrtNFeProducao
        {
            get
            {
                return csrtNFeProducao;
            }
            set
            {
                UnidadeDaFederacaoBO unidade = this;
                if (String.Equals(csrtNFeProducao, value, StringComparison.Ordinal))
                    return;
                csrtNFeProducao = value;
                // The notification name comes from the mapping constant, so it stays tied to that
                // constant and not to the property's spelling.
                unidade.NotifyPropertyChanged(UnidadeDaFederacaoMapping.CsrtNFeProducao);
            }
        }

        #endregion //Propriedades
    }
}
