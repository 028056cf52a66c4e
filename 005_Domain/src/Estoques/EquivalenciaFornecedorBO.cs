using System;

namespace Domain.Estoques
{
    /// <summary>
    /// How a supplier names something of ours: for a class (e.g. the products or units of its
    /// invoices), the supplier's value (its code or name) and the id it stands for here.
    /// </summary>
    public class EquivalenciaFornecedorBO : BasicBO
    {
        private int idFornecedor;
        private string classe;
        private string valor;
        private int idEquivalente;

        public int IdFornecedor
        {
            get => idFornecedor;
            set
            {
                if (idFornecedor == value)
                {
                    return;
                }
                idFornecedor = value;
                OnPropertyChanged(nameof(IdFornecedor));
            }
        }

        public string Classe
        {
            get => classe;
            set
            {
                if (string.Equals(classe, value, StringComparison.Ordinal))
                {
                    return;
                }
                classe = value;
                OnPropertyChanged(nameof(Classe));
            }
        }

        public string Valor
        {
            get => valor;
            set
            {
                if (string.Equals(valor, value, StringComparison.Ordinal))
                {
                    return;
                }
                valor = value;
                OnPropertyChanged(nameof(Valor));
            }
        }

        public int IdEquivalente
        {
            get => idEquivalente;
            set
            {
                if (idEquivalente == value)
                {
                    return;
                }
                idEquivalente = value;
                OnPropertyChanged(nameof(IdEquivalente));
            }
        }
    }
}
