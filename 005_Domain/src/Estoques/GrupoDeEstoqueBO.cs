using System;
using Domain.ContabilidadeGerencial;

namespace Domain.Estoques
{
    /// <summary>
    /// A group of stock items; IdContaContabil is the ledger account their stock is booked to.
    /// </summary>
    public class GrupoDeEstoqueBO : BasicBO
    {
        private string nome;
        private int idContaContabil;
        private int? idCustoDespesa;
        private ContaContabilBO contaCustoDespesa;

        public string Nome
        {
            get => nome;
            set
            {
                if (string.Equals(nome, value, StringComparison.Ordinal))
                {
                    return;
                }
                nome = value;
                OnPropertyChanged(nameof(Nome));
            }
        }

        /// <summary>
        /// The cost/expense account of the group, when it has one.
        /// </summary>
        public int? IdCustoDespesa
        {
            get => idCustoDespesa;
            set
            {
                if (Nullable.Equals(idCustoDespesa, value))
                {
                    return;
                }
                idCustoDespesa = value;
                OnPropertyChanged(nameof(IdCustoDespesa));
                contaCustoDespesa = null;
            }
        }

        /// <summary>
        /// The cost/expense account, read through the repository the first time; null when the
        /// group has none.
        /// </summary>
        public ContaContabilBO ContaCustoDespesa
        {
            get
            {
                if (contaCustoDespesa != null || idCustoDespesa == null)
                {
                    return contaCustoDespesa;
                }
                contaCustoDespesa = repositorio.ContasContabeis.ConsultaConta(idCustoDespesa.Value);
                if (contaCustoDespesa == null)
                {
                    throw new Exception($"Conta contábil {idCustoDespesa} não encontrada!");
                }
                return contaCustoDespesa;
            }
        }
        public int IdContaContabil
        {
            get => idContaContabil;
            set
            {
                if (idContaContabil == value)
                {
                    return;
                }
                idContaContabil = value;
                OnPropertyChanged(nameof(IdContaContabil));
            }
        }
    }
}
