using System.Collections.Generic;
using System.Linq;
using Domain.Estoques;

namespace DataAccess.Context
{
    /// <summary>
    /// Locks on stock cards, shared by every thread of the process, so two saves never read and
    /// recalculate the same card at once. A card is named by the database of the current unit of
    /// work and its location, item and lot. Locking never waits: it fails at once when any of the
    /// cards is held, and then takes none of them. Only the instance that took a lock releases it.
    /// </summary>
    public class FichaDeEstoqueLockControl
    {
        private static readonly object sincronizacao = new object();
        private static readonly Dictionary<string, FichaDeEstoqueLockControl> bloqueios = new Dictionary<string, FichaDeEstoqueLockControl>();

        public bool BloqueiaFichas(List<FichaDeEstoqueBO.Chave> chaves)
        {
            var nomes = chaves.Select(c => nome(c.IdLocalDeArmazenagem, c.IdItemDeEstoque, c.IdLote)).Distinct().ToList();
            lock (sincronizacao)
            {
                if (nomes.Any(n => bloqueios.ContainsKey(n)))
                {
                    return false;
                }
                foreach (var n in nomes)
                {
                    bloqueios.Add(n, this);
                }
                return true;
            }
        }

        public void DesbloqueiaFichas(List<FichaDeEstoqueBO.Chave> chaves)
        {
            var nomes = chaves.Select(c => nome(c.IdLocalDeArmazenagem, c.IdItemDeEstoque, c.IdLote)).ToList();
            lock (sincronizacao)
            {
                foreach (var n in nomes)
                {
                    if (bloqueios.TryGetValue(n, out var dono) && ReferenceEquals(dono, this))
                    {
                        bloqueios.Remove(n);
                    }
                }
            }
        }

        /// <summary>
        /// The cards without lot of the items at the location.
        /// </summary>
        public bool BloqueiaFichas(int idLocalDeArmazenagem, List<int> idsItensDeEstoque)
        {
            return BloqueiaFichas(chaves(idLocalDeArmazenagem, idsItensDeEstoque));
        }

        public void DesbloqueiaFichas(int idLocalDeArmazenagem, List<int> idsItensDeEstoque)
        {
            DesbloqueiaFichas(chaves(idLocalDeArmazenagem, idsItensDeEstoque));
        }

        public bool BloqueiaFicha(int idLocalDeArmazenagem, int idItemDeEstoque, int? idLote)
        {
            return BloqueiaFichas(new List<FichaDeEstoqueBO.Chave> { new FichaDeEstoqueBO.Chave { IdLocalDeArmazenagem = idLocalDeArmazenagem, IdItemDeEstoque = idItemDeEstoque, IdLote = idLote } });
        }

        public void DesbloqueiaFicha(int idLocalDeArmazenagem, int idItemDeEstoque, int? idLote)
        {
            DesbloqueiaFichas(new List<FichaDeEstoqueBO.Chave> { new FichaDeEstoqueBO.Chave { IdLocalDeArmazenagem = idLocalDeArmazenagem, IdItemDeEstoque = idItemDeEstoque, IdLote = idLote } });
        }

        private static List<FichaDeEstoqueBO.Chave> chaves(int idLocalDeArmazenagem, List<int> idsItensDeEstoque)
        {
            return idsItensDeEstoque.Select(idItem => new FichaDeEstoqueBO.Chave { IdLocalDeArmazenagem = idLocalDeArmazenagem, IdItemDeEstoque = idItem }).ToList();
        }

        private static string nome(int idLocal, int idItem, int? idLote)
        {
            return (WorkingUnit.DatabaseName ?? string.Empty) + "|" + idLocal + "|" + idItem + "|" + (idLote.HasValue ? idLote.Value.ToString() : string.Empty);
        }
    }
}
