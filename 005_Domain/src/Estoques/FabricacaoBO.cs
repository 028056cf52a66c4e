/*
 * Holds one manufacturing run and the raw materials it consumes, as plain change-notifying state
 * with no rules of its own linking the product to its materials. Every setter compares the new
 * value with the stored one and returns early when they are equal, so OnPropertyChanged fires only
 * on a real change. The materials live in a private list that outside code reads through
 * MateriasPrimas and extends only through AdicionaMateriaPrima, which also passes the run's
 * repository to each material that has none.
 */
using System;
using System.Collections.Generic;

namespace Domain.Estoques
{
    /// <summary>
    /// A manufacturing run: a quantity of a product made at a storage location from raw
    /// materials taken from stock (built, for feed batches, from the DG8000 file).
    /// </summary>
    public class FabricacaoBO : BasicBO
    {
        /// <summary>
        /// A raw material consumed by the run, taken from a location and optionally a lot.
        /// </summary>
        public class MateriaPrimaBO : BasicBO
        {
            /// <summary>
            /// Backing fields start at their defaults, so a new material reads item 0, location 0,
            /// no lot and quantity 0 until they are set.
            /// </summary>
            private int idItemDeEstoque;
            private int idLocalDeArmazenagem;
            private int? idLote;
            private decimal quantidade;

            public int IdItemDeEstoque
            {
                get => idItemDeEstoque;
                set
                {
                    if (idItemDeEstoque == value)
                    {
                        return;
                    }
                    idItemDeEstoque = value;
                    OnPropertyChanged(nameof(IdItemDeEstoque));
                }
            }

            public int IdLocalDeArmazenagem
            {
                get => idLocalDeArmazenagem;
                set
                {
                    if (idLocalDeArmazenagem == value)
                    {
                        return;
                    }
                    idLocalDeArmazenagem = value;
                    OnPropertyChanged(nameof(IdLocalDeArmazenagem));
                }
            }

            public int? IdLote
            {
                get => idLote;
                set
                {
                    // Nullable.Equals counts two nulls as equal and null against a value as
                    // different, so clearing a lot that is already empty raises nothing.
                    if (Nullable.Equals(idLote, value))
                    {
                        return;
                    }
                    idLote = value;
                    OnPropertyChanged(nameof(IdLote));
                }
            }

            public decimal Quantidade
            {
                get => quantidade;
                set
                {
                    // decimal.Equals compares numeric value, not scale: with 1.0 stored, setting
                    // 1.00 returns here, keeps 1.0 and raises no notification.
                    if (decimal.Equals(quantidade, value))
                    {
                        return;
                    }
                    quantidade = value;
                    OnPropertyChanged(nameof(Quantidade));
                }
            }
        }

        private DateTime data;
        private string numeroProducao;
        private int idProduto;
        private int idLocalDeArmazenagemDoProduto;
        private int? idLoteDeProduto;
        private decimal quantidadeDeProduto;
        /// <summary>
        /// Created once and never replaced, so MateriasPrimas returns the same list instance for
        /// the whole life of the run.
        /// </summary>
        private readonly List<MateriaPrimaBO> materiasPrimas = new List<MateriaPrimaBO>();

        public DateTime Data
        {
            get => data;
            set
            {
                // DateTime.Equals compares ticks only, so a value that differs just in Kind counts
                // as unchanged.
                if (DateTime.Equals(data, value))
                {
                    return;
                }
                data = value;
                OnPropertyChanged(nameof(Data));
            }
        }

        public string NumeroProducao
        {
            get => numeroProducao;
            set
            {
                // The ordinal comparison makes a change of case alone, such as "a1" to "A1", count
                // as a change.
                if (string.Equals(numeroProducao, value, StringComparison.Ordinal))
                {
                    return;
                }
                numeroProducao = value;
                OnPropertyChanged(nameof(NumeroProducao));
            }
        }

        public int IdProduto
        {
            get => idProduto;
            set
            {
                if (idProduto == value)
                {
                    return;
                }
                idProduto = value;
                OnPropertyChanged(nameof(IdProduto));
            }
        }

        public int IdLocalDeArmazenagemDoProduto
        {
            get => idLocalDeArmazenagemDoProduto;
            set
            {
                if (idLocalDeArmazenagemDoProduto == value)
                {
                    return;
                }
                idLocalDeArmazenagemDoProduto = value;
                OnPropertyChanged(nameof(IdLocalDeArmazenagemDoProduto));
            }
        }

        public int? IdLoteDeProduto
        {
            get => idLoteDeProduto;
            set
            {
                if (Nullable.Equals(idLoteDeProduto, value))
                {
                    return;
                }
                idLoteDeProduto = value;
                OnPropertyChanged(nameof(IdLoteDeProduto));
            }
        }

        public decimal QuantidadeDeProduto
        {
            get => quantidadeDeProduto;
            set
            {
                if (decimal.Equals(quantidadeDeProduto, value))
                {
                    return;
                }
                quantidadeDeProduto = value;
                OnPropertyChanged(nameof(QuantidadeDeProduto));
            }
        }
        public IReadOnlyList<MateriaPrimaBO> MateriasPrimas => materiasPrimas;

        public void AdicionaMateriaPrima(MateriaPrimaBO materiaPrima)
        {
            if (materiaPrima == null)
            {
                throw new ArgumentNullException(nameof(materiaPrima));
            }
            // A repository already set on the material is kept; otherwise the material takes this
            // run's repository, which is null if the run has none.
            materiaPrima.Repositorio = materiaPrima.Repositorio ?? repositorio;
            materiasPrimas.Add(materiaPrima);
            // Nothing checks for duplicates: adding the same material twice stores it twice, with
            // one notification per call.
            OnPropertyChanged(nameof(MateriasPrimas));
        }
    }
}
