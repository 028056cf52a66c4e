/*
 * Reads the delivery confirmation of an invoice as one object graph built from three flat
 * projections. ConsultaConfirmacaoDaNota finds the header by invoice and loads its items. It then
 * loads every apportionment of those items in one query and groups them by item, so the graph
 * always takes three queries, however many items there are. The public query properties expose the
 * same projections to callers that filter them on their own.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    /// <summary>
    /// Delivery confirmations of outgoing invoices, read with their items and the items'
    /// apportionment to grain sale contracts.
    /// </summary>
    public class ConfirmacaoDeEntregaRepository : RepositoryBase, IConfirmacaoDeEntregaRepository
    {
        public IQueryable<ConfirmacaoDeEntregaBO> QueryConfirmacoes
        {
            get
            {
                return from confirmacao in Db.GetTable<ConfirmacaoDeEntregaEntity>()
                       select new ConfirmacaoDeEntregaBO
                       {
                           Id = confirmacao.Id,
                           TimeStamp = confirmacao.TimeStamp,
                           IdNota = confirmacao.IdNota,
                           DataDaEntrega = confirmacao.DataDaEntrega,
                           NumeroNFEntrada = confirmacao.NumeroNFEntrada,
                           NumeroRomaneioEntrada = confirmacao.NumeroRomaneioEntrada,
                           NumeroTicketEntrada = confirmacao.NumeroTicketEntrada,
                           Observacoes = confirmacao.Observacoes
                       };
            }
        }

        public IQueryable<ConfirmacaoDeEntregaBO.Item> QueryItens
        {
            get
            {
                return from item in Db.GetTable<ItemDeConfirmacaoDeEntregaEntity>()
                       select new ConfirmacaoDeEntregaBO.Item
                       {
                           Id = item.Id,
                           TimeStamp = item.TimeStamp,
                           IdConfirmacao = item.IdConfirmacao,
                           IdItemDeNota = item.IdItemDeNota,
                           Quantidade = item.Quantidade,
                           ValorTotal = item.ValorTotal
                       };
            }
        }

        public IQueryable<ConfirmacaoDeEntregaBO.ApropriacaoPorContrato> QueryApropriacoes
        {
            get
            {
                return from apropriacao in Db.GetTable<ApropriacaoDeEntregaAContratoDeVendaEntity>()
                       select new ConfirmacaoDeEntregaBO.ApropriacaoPorContrato
                       {
                           Id = apropriacao.Id,
                           TimeStamp = apropriacao.TimeStamp,
                           IdItemDeConfirmacaoDeEntrega = apropriacao.IdItemDeConfirmacaoDeEntrega,
                           IdContrato = apropriacao.IdContrato,
                           Quantidade = apropriacao.Quantidade
                       };
            }
        }

        /// <summary>
        /// The confirmation of the invoice, or null when it has none yet.
        /// </summary>
        public ConfirmacaoDeEntregaBO ConsultaConfirmacaoDaNota(int idNota)
        {
            // FirstOrDefault takes a single confirmation for each invoice.
            var confirmacao = QueryConfirmacoes.FirstOrDefault(c => c.IdNota == idNota);
            if (confirmacao == null)
                return null;

            // Ordering by Id makes repeated reads return the items in the same order.
            var itens = QueryItens.Where(i => i.IdConfirmacao == confirmacao.Id).OrderBy(i => i.Id).ToList();
            var idsItens = itens.Select(i => i.Id).ToList();
            // All items are covered by one query with an IN list. Ordering before ToLookup keeps
            // each item's apportionments in Id order: rows 12 and 15 for item 4 and row 13 for
            // item 5 group as 4 → [12, 15] and 5 → [13].
            var apropriacoes = QueryApropriacoes.Where(a => idsItens.Contains(a.IdItemDeConfirmacaoDeEntrega)).OrderBy(a => a.Id).ToLookup(a => a.IdItemDeConfirmacaoDeEntrega);
            foreach (var item in itens)
            {
                // A lookup returns an empty sequence for an item with no apportionments, so
                // AddRange needs no check.
                item.ApropriacoesAContratos.AddRange(apropriacoes[item.Id]);
                confirmacao.Itens.Add(item);
            }
            return confirmacao;
        }
    }
}
