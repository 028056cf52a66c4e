/*
 * Holds a stock balance for one item at one storage location, with an optional lot, as of a
 * reference date. Quantity and total value are stored. Setting either of them recomputes
 * CustoMedio as value divided by quantity, rounded to four places, or 0 when the quantity is 0.
 * Item, location and lot are loaded lazily from the repository by id, cached, and dropped when
 * their id changes. ChaveLocalItem and its comparer give a key for grouping balances by location,
 * item and lot number in hash-based collections.
 */
using System;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;

namespace Domain.Estoques
{
    public class SaldoDeEstoqueBO : BasicBO
    {
        /// <summary>
        /// Each of these is read by the other's setter to recompute CustoMedio.
        /// </summary>
        private decimal quantidade;
        private decimal valor;

        #region Classes internas

        /// <summary>
        /// The fields are readonly, so a key cannot change while it sits in a hash-based
        /// collection.
        /// </summary>
        public class ChaveLocalItem
        {
            readonly int idLocal;
            readonly int idItem;
            /// <summary>
            /// The lot is identified by its number here, not by the IdLote used by the balance
            /// itself.
            /// </summary>
            readonly string numeroDoLote;

            public ChaveLocalItem(int idLocal, int idItem, string numeroDoLote)
            {
                this.idLocal = idLocal;
                this.idItem = idItem;
                this.numeroDoLote = numeroDoLote;
            }

            public class EqualityComparer : System.Collections.Generic.IEqualityComparer<ChaveLocalItem>
            {
                public bool Equals(ChaveLocalItem x, ChaveLocalItem y)
                {
                    // A null lot number and an empty one count as the same lot, so a key without a
                    // lot matches a key with "".
                    return x.idLocal == y.idLocal && x.idItem == y.idItem
                           && (x.numeroDoLote ?? string.Empty) == (y.numeroDoLote ?? string.Empty);
                }

                public int GetHashCode(ChaveLocalItem x)
                {
                    // A null number is hashed as the empty string, so keys that Equals treats as
                    // equal also hash alike, e.g. (3, 5, null) and (3, 5, "").
                    return x.idLocal ^ x.idItem ^ (x.numeroDoLote ?? string.Empty).GetHashCode();
                }
            }
        }
        #endregion
        private int idItem;
        private int idLocal;
        private int? idLote;
        private ItemDeEstoqueBO itemDeEstoque;
        private LocalDeArmazenagemBO localDeArmazenagem;
        private LoteDeEstoqueBO lote;
        private DateTime dataReferencia;
        private decimal custoMedio;

        public int IdLocal
        {
            get => idLocal;
            set
            {
                if (idLocal == value)
                {
                    return;
                }
                idLocal = value;
                localDeArmazenagem = null;
                OnPropertyChanged(NomesDePropriedades.LocalDeArmazenagem);
                OnPropertyChanged(NomesDePropriedades.IdLocal);
            }
        }
        
        public int IdItem
        {
            get => idItem;
            set
            {
                if (idItem == value)
                {
                    return;
                }
                idItem = value;
                itemDeEstoque = null;
                OnPropertyChanged(NomesDePropriedades.ItemDeEstoque);
                OnPropertyChanged(NomesDePropriedades.IdItem);
            }
        }

        public int? IdLote
        {
            get => idLote;
            set
            {
                if (Nullable.Equals(idLote, value))
                {
                    return;
                }
                idLote = value;
                lote = null;
                OnPropertyChanged(NomesDePropriedades.Lote);
                OnPropertyChanged(NomesDePropriedades.IdLote);
            }
        }

        public DateTime DataReferencia
        {
            get => dataReferencia;
            set
            {
                if (DateTime.Equals(dataReferencia, value))
                {
                    return;
                }
                dataReferencia = value;
                OnPropertyChanged(NomesDePropriedades.DataReferencia);
            }
        }

        public decimal Quantidade
        {
            get => quantidade;
            set
            {
                if (decimal.Equals(quantidade, value))
                {
                    return;
                }
                quantidade = value;
                OnPropertyChanged(NomesDePropriedades.Quantidade);
                // Runs after the quantity notification. With Valor set to 100 first while the
                // quantity is 0, CustoMedio stays 0, and setting Quantidade to 3 then gives
                // 33.3333.
                CustoMedio = quantidade == 0M ? 0M : Math.Round(valor / quantidade, 4);
            }
        }

        public decimal Valor
        {
            get => valor;
            set
            {
                if (decimal.Equals(valor, value))
                {
                    return;
                }
                valor = value;
                OnPropertyChanged(NomesDePropriedades.Valor);
                // Same rule from the value side: with a quantity of 4, setting Valor to 10 gives
                // 2.5.
                CustoMedio = quantidade == 0M ? 0M : Math.Round(valor / quantidade, 4);
            }
        }

        /// <summary>
        /// Can be set directly, but the next change to Quantidade or Valor replaces it with the
        /// computed figure.
        /// </summary>
        public decimal CustoMedio
        {
            get => custoMedio;
            set
            {
                if (decimal.Equals(custoMedio, value))
                {
                    return;
                }
                custoMedio = value;
                OnPropertyChanged(NomesDePropriedades.CustoMedio);
            }
        }
        

        #region Objetos compostos

        /// <summary>
        /// Unlike MovimentoDeEstoqueBO, this keeps the item's own repository when it already has
        /// one.
        /// </summary>
        public ItemDeEstoqueBO ItemDeEstoque
        {
            get
            {
                if (itemDeEstoque != null)
                {
                    return itemDeEstoque;
                }
                itemDeEstoque = repositorio.ItensDeEstoque
                                                         .Consulta(idItem);
                if (itemDeEstoque == null)
                {
                    throw new Exception("Item de estoque não encontrado!");
                }
                itemDeEstoque.Repositorio = itemDeEstoque.Repositorio ?? repositorio;
                return itemDeEstoque;
            }
        }

        public LocalDeArmazenagemBO LocalDeArmazenagem
        {
            get
            {
                if (localDeArmazenagem != null)
                {
                    return localDeArmazenagem;
                }
                localDeArmazenagem = repositorio.LocaisDeArmazenagem
                                                                .ConsultaLocal(idLocal);
                if (localDeArmazenagem == null)
                {
                    throw new Exception("Local de armazenagem não encontrado!");
                }
                localDeArmazenagem.Repositorio = localDeArmazenagem.Repositorio ?? repositorio;
                return localDeArmazenagem;
            }
        }

        public LoteDeEstoqueBO Lote
        {
            get
            {
                if (lote != null)
                {
                    return lote;
                }
                // A balance without a lot gives null here instead of an error.
                if (IdLote == null)
                {
                    return null;
                }
                lote = repositorio.LotesDeEstoque.ConsultaLote((int) IdLote);
                if (lote == null)
                {
                    throw new Exception($"Lote de estoque {IdLote} não encontrado!");
                }
                
                lote.Repositorio = lote.Repositorio ?? repositorio;
                return lote;
            }
        }
        

        #endregion

        /// <summary>
        /// Leaves both ids at 0, the lot null, the date at its default and all amounts at 0.
        /// </summary>
        public SaldoDeEstoqueBO() {}

        /// <summary>
        /// The values go through the setters, so a passed id of 0 equals the default and raises no
        /// notification. Quantity and value stay 0, so CustoMedio stays 0.
        /// </summary>
        public SaldoDeEstoqueBO(int idLocal, int idItem, DateTime dataReferencia)
        {
            IdLocal = idLocal;
            IdItem = idItem;
            DataReferencia = dataReferencia;
        }
    }
}
