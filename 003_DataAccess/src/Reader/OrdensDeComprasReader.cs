/*
 * Reads purchase orders and their items. Three public filters feed their query into lista, which
 * joins the supplier, loads the orders and then adds each order's net value from a second query
 * over its items. listaItens, also used by other readers, reads the items of any order query, adds
 * what supplier invoices delivered of each item, and derives the balance still to receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Administracao;

namespace DataAccess.Reader
{
    /// <summary>
    /// Lists of purchase orders with supplier and net value, and of their items with what
    /// supplier invoices have delivered of each.
    /// </summary>
    public class OrdensDeComprasReader : BasicReader
    {
        /// <summary>
        /// Compared directly with TipoDeOrdem, so the text must match the stored value exactly.
        /// </summary>
        public const string ServicosAgricolas = "Serviços agrícolas";

        /// <summary>
        /// The orders dated in the period (both days included).
        /// </summary>
        public List<OrdensDeComprasDTO.Ordem> ListaOrdens(DateTime dataInicial, DateTime dataFinal)
        {
            // The end bound is exclusive: the day after dataFinal at midnight. For example, a
            // dataFinal of 31 May 18:00 gives 1 June 00:00.
            DateTime inicio = dataInicial.Date, fim = dataFinal.Date.AddDays(1);
            return lista(Db.GetTable<OrdemDeCompraEntity>().Where(o => o.Data >= inicio && o.Data < fim));
        }

        /// <summary>
        /// The supplier's orders that are not cancelled.
        /// </summary>
        public List<OrdensDeComprasDTO.Ordem> ListaOrdens(int idFornecedor)
        {
            // Every situation except cancelled is kept.
            int cancelada = (int)Enumeradores.OrdemDeCompraSituacao.Cancelada;
            return lista(Db.GetTable<OrdemDeCompraEntity>().Where(o => o.IdFornecedor == idFornecedor && o.Situacao != cancelada));
        }

        /// <summary>
        /// The approved orders of agricultural services, which service contracts are made from.
        /// </summary>
        public List<OrdensDeComprasDTO.Ordem> ListaOrdensDeComprasDeServicosAgricolas()
        {
            int aprovada = (int)Enumeradores.OrdemDeCompraSituacao.Aprovada;
            return lista(Db.GetTable<OrdemDeCompraEntity>().Where(o => o.TipoDeOrdem == ServicosAgricolas && o.Situacao == aprovada));
        }

        /// <summary>
        /// The inner join drops orders without a matching supplier row.
        /// </summary>
        internal List<OrdensDeComprasDTO.Ordem> lista(IQueryable<OrdemDeCompraEntity> ordens)
        {
            var lidas = (from ordem in ordens
                         join fornecedor in Db.GetTable<ClienteFornecedorEntity>() on ordem.IdFornecedor equals fornecedor.Id
                         orderby ordem.Data, ordem.Id
                         select new OrdensDeComprasDTO.Ordem
                         {
                             Id = ordem.Id, IdEmpresa = ordem.IdEmpresa, Data = ordem.Data, TipoDeOrdem = ordem.TipoDeOrdem,
                             IdFornecedor = ordem.IdFornecedor, NomeDoFornecedor = fornecedor.Nome, Situacao = ordem.Situacao
                         }).ToList();
            List<int> ids = lidas.Select(o => o.Id).ToList();
            // An order's net value adds, for each item, quantity times unit price rounded to 2
            // places, minus its discount and its apportioned discount. For example, 3 × 10.335 =
            // 31.005 rounds to 31.00 under the default to-even rounding; with a discount of 1,
            // that item adds 30.00.
            var valores = Db.GetTable<ItemDeOrdemDeCompraEntity>().Where(i => ids.Contains(i.IdOrdem)).ToList()
                            .GroupBy(i => i.IdOrdem).ToDictionary(g => g.Key, g => g.Sum(i => Math.Round(i.Quantidade * i.ValorUnitario, 2) - i.ValorDoDesconto - i.ValorRateioDesconto));
            // An order with no items gets a net value of 0.
            lidas.ForEach(o => o.ValorLiquido = valores.TryGetValue(o.Id, out decimal valor) ? valor : 0m);
            return lidas;
        }

        /// <summary>
        /// The items of the orders the query gives, with what invoices delivered of each; with
        /// comSaldo, only items not fully delivered.
        /// </summary>
        internal List<OrdensDeComprasDTO.Item> listaItens(IQueryable<OrdemDeCompraEntity> ordens, int? idItemDeEstoque, bool comSaldo)
        {
            // A null idItemDeEstoque keeps every item.
            var itens = (from ordem in ordens
                         join item in Db.GetTable<ItemDeOrdemDeCompraEntity>() on ordem.Id equals item.IdOrdem
                         where idItemDeEstoque == null || item.IdItem == idItemDeEstoque
                         orderby ordem.Data, ordem.Id, item.Id
                         select new OrdensDeComprasDTO.Item
                         {
                             IdOrdem = ordem.Id, IdItemDeOrdemDeCompra = item.Id, DataDaOrdem = ordem.Data, IdFornecedor = ordem.IdFornecedor, IdItem = item.IdItem,
                             Descricao = item.Descricao, IdUnidadeDeMedida = item.IdUnidadeDeMedida, Quantidade = item.Quantidade, ValorUnitario = item.ValorUnitario
                         }).ToList();
            // The ids are cast to int? to match the invoice item's nullable link column in
            // Contains.
            List<int?> ids = itens.Select(i => (int?)i.IdItemDeOrdemDeCompra).ToList();
            // Only rows whose link is in the id list are matched, so .Value is always non-null
            // here. Invoice quantities are summed per order item.
            var entregue = Db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>().Where(i => ids.Contains(i.IdItemDeOrdemDeCompra)).ToList()
                             .GroupBy(i => i.IdItemDeOrdemDeCompra.Value).ToDictionary(g => g.Key, g => g.Sum(i => i.Quantidade));
            foreach (var item in itens)
            {
                item.QuantidadeEntregue = entregue.TryGetValue(item.IdItemDeOrdemDeCompra, out decimal quantidade) ? quantidade : 0m;
                // For example, 10 ordered with deliveries of 4 and 6 gives a balance of 0, so
                // comSaldo drops the item. Over-delivery makes the balance negative.
                item.SaldoAReceber = item.Quantidade - item.QuantidadeEntregue;
            }
            return comSaldo ? itens.Where(i => i.SaldoAReceber > 0).ToList() : itens;
        }
    }
}
