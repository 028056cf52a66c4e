/*
 * Reads, saves and deletes billables: dated values of a company, client and business unit, each
 * linked to an origin record, a debit and a credit account, a status, and possibly an invoice or
 * receipt item. Reads go through QueryFaturaveis. Saving copies each business object onto a new or
 * stored entity with adapta, and deleting first checks that every id exists. Changes are only
 * queued and reach the database on the context's next SubmitChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    public class FaturavelRepository : RepositoryBase, IFaturavelRepository
    {
        /// <summary>
        /// A composable query; filters added by callers run in SQL.
        /// </summary>
        private IQueryable<FaturavelBO> QueryFaturaveis
        {
            get
            {
                return from faturavel in Db.GetTable<FaturavelEntity>()
                       select new FaturavelBO
                       {
                           Id = faturavel.Id,
                           Data = faturavel.Data,
                           IdEmpresa = faturavel.IdEmpresa,
                           IdCliente = faturavel.IdCliente,
                           IdUnidadeDeNegocio = faturavel.IdUnidadeDeNegocio,
                           IdAnoAgricola = faturavel.IdAnoAgricola,
                           Safra = faturavel.Safra,
                           Origem = faturavel.Origem,
                           IdOrigem = faturavel.IdOrigem,
                           Descricao = faturavel.Descricao,
                           Valor = faturavel.Valor,
                           IdContaDebito = faturavel.IdContaDebito,
                           IdContaCredito = faturavel.IdContaCredito,
                           Situacao = faturavel.Situacao,
                           IdItemDeNotaFiscal = faturavel.IdItemDeNotaFiscal,
                           IdItemDeRecibo = faturavel.IdItemDeRecibo,
                           TimeStamp = faturavel.TimeStamp
                       };
            }
        }

        /// <summary>
        /// The billables with these ids, in Id order; ids not found are left out.
        /// </summary>
        public List<FaturavelBO> Lista(IEnumerable<int> idsFaturaveis)
        {
            // Duplicate ids are dropped before the query; each billable found appears once either
            // way. An empty input gives an empty list.
            List<int> ids = idsFaturaveis.Distinct().ToList();
            return QueryFaturaveis.Where(f => ids.Contains(f.Id)).OrderBy(f => f.Id).ToList();
        }

        public void Salva(IEnumerable<FaturavelBO> faturaveis)
        {
            // Saved one at a time in input order; the first unknown Id throws and stops the loop,
            // leaving the earlier ones queued.
            foreach (FaturavelBO faturavel in faturaveis)
            {
                Salva(faturavel);
            }
        }

        /// <summary>
        /// Id 0 inserts; any other Id must exist. Written by the next SubmitChanges, which hands
        /// the generated Id and TimeStamp back to the business object.
        /// </summary>
        public void Salva(FaturavelBO faturavel)
        {
            var tabela = Db.GetTable<FaturavelEntity>();
            FaturavelEntity entity;
            if (faturavel.Id == 0)
            {
                entity = new FaturavelEntity();
                // Queued before its fields are filled; adapta below sets them, and they are
                // written together at submit.
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<FaturavelEntity>().Where(f => f.Id == faturavel.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception($"Faturável {faturavel.Id} não encontrado!");
            }
            // Runs for inserts and updates alike, so both paths copy the same fields.
            adapta(faturavel, entity);
            entity.PropertyChanged += faturavel.EntityChanged;
        }

        /// <summary>
        /// Marks the billables for deletion (done by SubmitChanges); an id not found is refused,
        /// and nothing is marked.
        /// </summary>
        public void Exclui(IEnumerable<int> idsFaturaveis)
        {
            List<int> ids = idsFaturaveis.Distinct().ToList();
            var tabela = Db.GetTable<FaturavelEntity>();
            // One query loads every requested row; the Distinct above keeps a repeated id from
            // being reported twice.
            var excluidos = tabela.Cast<FaturavelEntity>().Where(f => ids.Contains(f.Id)).ToList();
            // Example: ids 3, 3 and 8 where only 3 exists become 3 and 8, load row 3, leave 8 not
            // found and throw naming 8, with no delete queued.
            var naoEncontrados = ids.Except(excluidos.Select(f => f.Id)).ToList();
            if (naoEncontrados.Any())
                throw new Exception("Faturáveis não encontrados: " + string.Join(", ", naoEncontrados));
            tabela.DeleteAllOnSubmit(excluidos);
        }

        /// <summary>
        /// Copies every field but Id, so the entity keeps its own key; the TimeStamps of both are
        /// passed to Copia.
        /// </summary>
        private void adapta(FaturavelBO bo, FaturavelEntity entity)
        {
            entity.Data = bo.Data;
            entity.IdEmpresa = bo.IdEmpresa;
            entity.IdCliente = bo.IdCliente;
            entity.IdUnidadeDeNegocio = bo.IdUnidadeDeNegocio;
            entity.IdAnoAgricola = bo.IdAnoAgricola;
            entity.Safra = bo.Safra;
            entity.Origem = bo.Origem;
            entity.IdOrigem = bo.IdOrigem;
            entity.Descricao = bo.Descricao;
            entity.Valor = bo.Valor;
            entity.IdContaDebito = bo.IdContaDebito;
            entity.IdContaCredito = bo.IdContaCredito;
            entity.Situacao = bo.Situacao;
            entity.IdItemDeNotaFiscal = bo.IdItemDeNotaFiscal;
            entity.IdItemDeRecibo = bo.IdItemDeRecibo;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
