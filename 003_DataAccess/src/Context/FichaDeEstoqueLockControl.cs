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

        /// <summary>
        /// The cards this instance holds, by location, item and lot, with the database they were
        /// taken in; so they are released even when the unit of work has been finalized since.
        /// </summary>
        private readonly Dictionary<string, string> fichasBloqueadas = new Dictionary<string, string>();

        public bool BloqueiaFichas(List<FichaDeEstoqueBO.Chave> chaves)
        {
            var fichas = chaves.Select(c => ficha(c.IdLocalDeArmazenagem, c.IdItemDeEstoque, c.IdLote)).Distinct().ToList();
            var banco = (WorkingUnit.DatabaseName ?? string.Empty) + "|";
            lock (sincronizacao)
            {
                if (fichas.Any(f => bloqueios.ContainsKey(banco + f)))
                {
                    return false;
                }
                foreach (var f in fichas)
                {
                    bloqueios.Add(banco + f, this);
                    fichasBloqueadas[f] = banco + f;
                }
                return true;
            }
        }

        public void DesbloqueiaFichas(List<FichaDeEstoqueBO.Chave> chaves)
        {
            var fichas = chaves.Select(c => ficha(c.IdLocalDeArmazenagem, c.IdItemDeEstoque, c.IdLote)).ToList();
            lock (sincronizacao)
            {
                foreach (var f in fichas)
                {
                    if (fichasBloqueadas.TryGetValue(f, out var nome) && bloqueios.TryGetValue(nome, out var dono) && ReferenceEquals(dono, this))
                    {
                        bloqueios.Remove(nome);
                        fichasBloqueadas.Remove(f);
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

        private static string ficha(int idLocal, int idItem, int? idLote)
        {
            return idLocal + "|" + idItem + "|" + (idLote.HasValue ? idLote.Value.ToString() : string.Empty);
        }
    }
}
