/*
 * Maps stock movements between the MovimentoDeEstoque table and MovimentoDeEstoqueBO. Reads go
 * through QueryMovimentos and select a document's movements by Origem and IdOrigem in Id order.
 * SalvaMovimento and the delete methods only queue work on Db. adapta is the one place where
 * fields are copied into an entity, so a new column needs adding there and in QueryMovimentos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.entity;
using Domain.Estoques;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Stock movements, each made by a document named by Origem and IdOrigem.
    /// </summary>
    public class MovimentoDeEstoqueRepository : RepositoryBase, IMovimentoDeEstoqueRepository
    {
        /// <summary>
        /// Public and not yet executed, so callers can add filters and ordering that run in the
        /// database together with this projection.
        /// </summary>
        public IQueryable<MovimentoDeEstoqueBO> QueryMovimentos
        {
            get
            {
                return Db.GetTable<MovimentoDeEstoque>().Select(movimento => new MovimentoDeEstoqueBO
                {
                    CustoMedio = movimento.CustoMedio,
                    DataEHora = movimento.DataEHora,
                    DataReferencia = movimento.DataReferencia,
                    Historico = movimento.Historico,
                    Id = movimento.Id,
                    IdItem = movimento.IdItem,
                    IdLocal = movimento.IdLocal,
                    IdLote = movimento.IdLote,
                    IdOrigem = movimento.IdOrigem,
                    IdPesagem = movimento.IdPesagem,
                    IdUnidadeDeMedida = movimento.IdUnidadeDeMedida,
                    IdUnidadeDeVolume = movimento.IdUnidadeDeVolume,
                    IdUsuario = movimento.IdUsuario,
                    Multiplo = movimento.Multiplo,
                    Natureza = movimento.Natureza,
                    NumeroDeVolumes = movimento.NumeroDeVolumes,
                    NumeroDocumento = movimento.NumeroDocumento,
                    Origem = movimento.Origem,
                    Quantidade = movimento.Quantidade,
                    TimeStamp = movimento.TimeStamp,
                    Valor = movimento.Valor
                });
            }
        }

        public MovimentoDeEstoqueBO Consulta(string origem, int idOrigem)
        {
            // The movement of the document with the lowest Id, or null when the document has none.
            return QueryMovimentos.Where(m => m.Origem == origem && m.IdOrigem == idOrigem).OrderBy(m => m.Id).FirstOrDefault();
        }

        public List<MovimentoDeEstoqueBO> ListaMovimentos(string origem, int idOrigem)
        {
            // Empty when the document has no movements.
            return QueryMovimentos.Where(m => m.Origem == origem && m.IdOrigem == idOrigem).OrderBy(m => m.Id).ToList();
        }

        public DateTime? ConsultaMenorDataDeReferencia(List<int> idsLocais, int idItem)
        {
            // Gives the earliest reference date of the item across the given locations. The cast
            // to DateTime? lets an empty result, including one from an empty idsLocais, come back
            // as null instead of failing.
            return Db.GetTable<MovimentoDeEstoque>()
                     .Where(m => idsLocais.Contains(m.IdLocal) && m.IdItem == idItem)
                     .Select(m => (DateTime?)m.DataReferencia)
                     .Min();
        }

        public void SalvaMovimento(MovimentoDeEstoqueBO movimento)
        {
            var tabela = Db.GetTable<MovimentoDeEstoque>();
            // On insert the fields are copied before InsertOnSubmit and the method returns, so the
            // lookup below runs only for stored movements.
            if (movimento.Id == 0)
            {
                var novoMovimento = new MovimentoDeEstoque();
                adapta(movimento, novoMovimento);
                // The business object hears the generated Id and TimeStamp after submit.
                novoMovimento.PropertyChanged += movimento.EntityChanged;
                tabela.InsertOnSubmit(novoMovimento);
                return;
            }
            var movimentoEntity = tabela.Cast<MovimentoDeEstoque>().Where(m => m.Id == movimento.Id).FirstOrDefault();
            if (movimentoEntity == null)
            {
                // A nonzero Id that is not stored throws with that Id in the message.
                throw new Exception($"Movimento de estoque {movimento.Id} não encontrado!");
            }
            adapta(movimento, movimentoEntity);
            movimentoEntity.PropertyChanged += movimento.EntityChanged;
        }

        public void SalvaMovimentos(IEnumerable<MovimentoDeEstoqueBO> movimentos)
        {
            // Movements are saved one at a time; if one throws, those before it stay queued.
            foreach (var movimento in movimentos)
            {
                SalvaMovimento(movimento);
            }
        }

        public void ExcluiMovimento(int idMovimento)
        {
            var tabela = Db.GetTable<MovimentoDeEstoque>();
            var movimento = tabela.Cast<MovimentoDeEstoque>().Where(m => m.Id == idMovimento).FirstOrDefault();
            // An unknown id throws before anything is queued.
            if (movimento == null)
            {
                throw new Exception($"Movimento de estoque {idMovimento} não encontrado!");
            }
            tabela.DeleteOnSubmit(movimento);
        }

        /// <summary>
        /// Queues the deletion of every movement of the document; a document without movements
        /// is not an error.
        /// </summary>
        public void ExcluiMovimentos(string origem, int idOrigem)
        {
            var tabela = Db.GetTable<MovimentoDeEstoque>();
            tabela.DeleteAllOnSubmit(tabela.Where(m => m.Origem == origem && m.IdOrigem == idOrigem).ToList());
        }

        public void ExcluiMovimentos(string origem, IEnumerable<int> idsOrigens)
        {
            // Repeated origin ids are dropped, and an empty list returns before any query, leaving
            // nothing queued.
            var ids = idsOrigens.Distinct().ToList();
            if (ids.Count == 0)
            {
                return;
            }
            var tabela = Db.GetTable<MovimentoDeEstoque>();
            // The movements of every listed document of this Origem are loaded and queued for
            // deletion in one pass.
            tabela.DeleteAllOnSubmit(tabela.Where(m => m.Origem == origem && ids.Contains(m.IdOrigem)).ToList());
        }

        private void adapta(MovimentoDeEstoqueBO bo, MovimentoDeEstoque entity)
        {
            // Every column except Id is copied, so an update never changes the key and a new
            // entity keeps the key it was created with.
            entity.CustoMedio = bo.CustoMedio;
            entity.DataEHora = bo.DataEHora;
            entity.DataReferencia = bo.DataReferencia;
            entity.Historico = bo.Historico;
            entity.IdItem = bo.IdItem;
            entity.IdLocal = bo.IdLocal;
            entity.IdLote = bo.IdLote;
            entity.IdOrigem = bo.IdOrigem;
            entity.IdPesagem = bo.IdPesagem;
            entity.IdUnidadeDeMedida = bo.IdUnidadeDeMedida;
            entity.IdUnidadeDeVolume = bo.IdUnidadeDeVolume;
            entity.IdUsuario = bo.IdUsuario;
            entity.Multiplo = bo.Multiplo;
            entity.Natureza = bo.Natureza;
            entity.NumeroDeVolumes = bo.NumeroDeVolumes;
            entity.NumeroDocumento = bo.NumeroDocumento;
            entity.Origem = bo.Origem;
            entity.Quantidade = bo.Quantidade;
            entity.Valor = bo.Valor;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
