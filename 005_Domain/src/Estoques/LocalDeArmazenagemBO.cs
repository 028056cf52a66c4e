/*
 * Records a storage location: its name, active flag, owning company, optional business unit, and
 * whether it stores fuel and inputs. Each setter returns early when the value is unchanged;
 * otherwise it stores the value and calls OnPropertyChanged, so assigning the same value raises no
 * notice.
 */
using System;

namespace Domain.Estoques
{
    /// <summary>
    /// A storage location of stock, owned by a company and optionally by one of its business
    /// units.
    /// </summary>
    public class LocalDeArmazenagemBO : BasicBO
    {
        private string nome;
        private bool ativo;
        private int idEmpresa;
        /// <summary>
        /// Null leaves the location tied to the company only; Nullable.Equals in the setter makes
        /// null to null a no-op, while null to a value and back both notify.
        /// </summary>
        private int? idUnidadeDeNegocio;
        /// <summary>
        /// Two independent flags: a location may store fuel, inputs, both or neither, as nothing
        /// here links them.
        /// </summary>
        private bool armazenaCombustivel;
        private bool armazenaInsumos;

        public string Nome
        {
            get => nome;
            set
            {
                // Ordinal comparison, so a change of letter case alone counts as a change and
                // notifies.
                if (string.Equals(nome, value, StringComparison.Ordinal))
                {
                    return;
                }
                nome = value;
                OnPropertyChanged(nameof(Nome));
            }
        }

        public bool Ativo
        {
            get => ativo;
            set
            {
                if (ativo == value)
                {
                    return;
                }
                ativo = value;
                OnPropertyChanged(nameof(Ativo));
            }
        }

        public int IdEmpresa
        {
            get => idEmpresa;
            set
            {
                // An unchanged company id returns before any notice; moving the location to
                // another company leaves IdUnidadeDeNegocio as it was.
                if (idEmpresa == value)
                {
                    return;
                }
                idEmpresa = value;
                OnPropertyChanged(nameof(IdEmpresa));
            }
        }

        public int? IdUnidadeDeNegocio
        {
            get => idUnidadeDeNegocio;
            set
            {
                if (Nullable.Equals(idUnidadeDeNegocio, value))
                {
                    return;
                }
                idUnidadeDeNegocio = value;
                OnPropertyChanged(nameof(IdUnidadeDeNegocio));
            }
        }

        public bool ArmazenaCombustivel
        {
            get => armazenaCombustivel;
            set
            {
                if (armazenaCombustivel == value)
                {
                    return;
                }
                armazenaCombustivel = value;
                OnPropertyChanged(nameof(ArmazenaCombustivel));
            }
        }

        public bool ArmazenaInsumos
        {
            get => armazenaInsumos;
            set
            {
                if (armazenaInsumos == value)
                {
                    return;
                }
                armazenaInsumos = value;
                OnPropertyChanged(nameof(ArmazenaInsumos));
            }
        }
    }
}
