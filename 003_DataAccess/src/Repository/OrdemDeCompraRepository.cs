/*
 * Reads and writes purchase orders together with their items, each item's origin links to
 * requisition items, and the order's instalments. Reads batch-load the orders and all their
 * children in a fixed number of queries and then group the children in memory by parent id. Writes
 * only queue changes on the shared Db context. They wire PropertyChanged handlers so that children
 * created along with a new order or item take that parent's key once the entity raises a change of
 * Id. Deleting an order is refused when supplier invoices deliver it. Otherwise the delete queues
 * the order's origins, items, instalments and the order itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Compras;
using Domain.interfaces;
using Newtonsoft.Json;

namespace DataAccess.Repository
{
    public class OrdemDeCompraRepository : RepositoryBase, IOrdemDeCompraRepository
    {
        public OrdemDeCompraBO Consulta(int idOrdem)
        {
            // Reuses the batch loader with a one-element list. Returns null when no row has the
            // id.
            return ListaOrdens(new List<int> { idOrdem }).FirstOrDefault();
        }

        public List<OrdemDeCompraBO> ListaOrdens(List<int> idsOrdens)
        {
            // Runs one query per table, each filtered by the requested ids, so the number of
            // queries does not grow with the number of orders. An empty or unknown id list yields
            // an empty result.
            List<OrdemDeCompraEntity> ordens = Db.GetTable<OrdemDeCompraEntity>().Where(o => idsOrdens.Contains(o.Id)).OrderBy(o => o.Id).ToList();
            List<ItemDeOrdemDeCompraEntity> itens = Db.GetTable<ItemDeOrdemDeCompraEntity>().Where(i => idsOrdens.Contains(i.IdOrdem)).OrderBy(i => i.Id).ToList();
            // The item ids are materialised first because origins are keyed by item, not by order.
            List<int> idsItens = itens.Select(i => i.Id).ToList();
            ILookup<int, ItemDeOrdemDeCompraOrigemEntity> origens = Db.GetTable<ItemDeOrdemDeCompraOrigemEntity>().Where(o => idsItens.Contains(o.IdItemDeOrdem)).OrderBy(o => o.Id).ToLookup(o => o.IdItemDeOrdem);
            // An ILookup returns an empty sequence for a missing key, so an order without items,
            // instalments or origins simply gets nothing added below.
            ILookup<int, ItemDeOrdemDeCompraEntity> itensDaOrdem = itens.ToLookup(i => i.IdOrdem);
            ILookup<int, ParcelaDeOrdemDeCompraEntity> parcelas = Db.GetTable<ParcelaDeOrdemDeCompraEntity>().Where(p => idsOrdens.Contains(p.IdOrdem)).OrderBy(p => p.Id).ToLookup(p => p.IdOrdem);
            // The OrderBy(Id) in each query fixes the order of the orders, items, origins and
            // instalments in the returned lists.
            return ordens.Select(o =>
            {
                // A null Uid column becomes Guid.Empty, and any other text must parse as a Guid or
                // Guid.Parse throws. IdMoedaOriginal receives the same stored currency as IdMoeda.
                // The three addresses are stored as JSON text and parsed by endereco.
                var ordem = new OrdemDeCompraBO
                {
                    Id = o.Id,
                    Uid = o.Uid == null ? Guid.Empty : Guid.Parse(o.Uid),
                    IdEmpresa = o.IdEmpresa,
                    IdFornecedor = o.IdFornecedor,
                    Data = o.Data,
                    TipoDeOrdem = o.TipoDeOrdem,
                    Situacao = o.Situacao,
                    IdMoeda = o.IdMoeda,
                    IdMoedaOriginal = o.IdMoeda,
                    Observacoes = o.Observacoes,
                    IdUsuarioAprovador = o.IdUsuarioAprovador,
                    DataDaAprovacao = o.DataDaAprovacao,
                    Titulo = o.Titulo,
                    IdAnoAgricola = o.IdAnoAgricola,
                    IdInscricaoEstadual = o.IdInscricaoEstadual,
                    IdMapa = o.IdMapa,
                    IdCultura = o.IdCultura,
                    IdCentroDeInvestimento = o.IdCentroDeInvestimento,
                    CondicaoDePagamento = o.CondicaoDePagamento,
                    FormaDePagamento = o.FormaDePagamento,
                    PrazoDeEntrega = o.PrazoDeEntrega,
                    NumeroDoPedido = o.NumeroDoPedido,
                    DataDoCambio = o.DataDoCambio,
                    TaxaDeCambio = o.TaxaDeCambio,
                    EnderecoDeEntrega = endereco(o.EnderecoDeEntrega),
                    EnderecoDeCobranca = endereco(o.EnderecoDeCobranca),
                    EnderecoDeFaturamento = endereco(o.EnderecoDeFaturamento),
                    TimeStamp = o.TimeStamp
                };
                // Parcelas, Itens and Origens are added to rather than assigned, so the BO has to
                // provide these lists already created.
                ordem.Parcelas.AddRange(parcelas[o.Id].Select(p => new OrdemDeCompraBO.ParcelaBO
                {
                    Id = p.Id, IdOrdem = p.IdOrdem, NumeroParcela = p.NumeroParcela, DataVencimento = p.DataVencimento, MesDeReferencia = p.MesDeReferencia, Valor = p.Valor, TimeStamp = p.TimeStamp
                }));
                foreach (ItemDeOrdemDeCompraEntity i in itensDaOrdem[o.Id])
                {
                    var item = new OrdemDeCompraBO.ItemBO
                    {
                        Id = i.Id, IdOrdem = i.IdOrdem, IdItem = i.IdItem, Descricao = i.Descricao, IdUnidadeDeMedida = i.IdUnidadeDeMedida,
                        Quantidade = i.Quantidade, ValorUnitario = i.ValorUnitario, ValorDoDesconto = i.ValorDoDesconto, ValorRateioDesconto = i.ValorRateioDesconto,
                        Destino = i.Destino, IdCultura = i.IdCultura, IdOperacaoAgricola = i.IdOperacaoAgricola, IdItemDeImobilizado = i.IdItemDeImobilizado, TimeStamp = i.TimeStamp
                    };
                    // origens[i.Id] is an empty sequence for an item that has no origins.
                    item.Origens.AddRange(origens[i.Id].Select(r => new OrdemDeCompraBO.OrigemBO { Id = r.Id, IdItemDeRequisicao = r.IdItemDeRequisicao, Quantidade = r.Quantidade, TimeStamp = r.TimeStamp }));
                    ordem.Itens.Add(item);
                }
                return ordem;
            }).ToList();
        }

        public OrdemDeCompraBO.ItemBO ConsultaItem(int idItem)
        {
            // Fetches one item on its own, without its order, origins or instalments. Returns null
            // when no row has the id.
            return Db.GetTable<ItemDeOrdemDeCompraEntity>().Cast<ItemDeOrdemDeCompraEntity>().Where(i => i.Id == idItem).Select(i => new OrdemDeCompraBO.ItemBO
            {
                Id = i.Id, IdOrdem = i.IdOrdem, IdItem = i.IdItem, Descricao = i.Descricao, IdUnidadeDeMedida = i.IdUnidadeDeMedida,
                Quantidade = i.Quantidade, ValorUnitario = i.ValorUnitario, ValorDoDesconto = i.ValorDoDesconto, ValorRateioDesconto = i.ValorRateioDesconto,
                Destino = i.Destino, IdCultura = i.IdCultura, IdOperacaoAgricola = i.IdOperacaoAgricola, IdItemDeImobilizado = i.IdItemDeImobilizado, TimeStamp = i.TimeStamp
            }).FirstOrDefault();
        }

        /// <summary>
        /// A null column becomes a null address. Any other text must be valid JSON for EnderecoBO,
        /// or deserialization throws.
        /// </summary>
        private static OrdemDeCompraBO.EnderecoBO endereco(string json)
        {
            return json == null ? null : JsonConvert.DeserializeObject<OrdemDeCompraBO.EnderecoBO>(json);
        }

        /// <summary>
        /// The save-side counterpart: a null address is stored as a null column, and any other
        /// address as the JSON text that the reader above parses.
        /// </summary>
        private static string endereco(OrdemDeCompraBO.EnderecoBO endereco)
        {
            return endereco == null ? null : JsonConvert.SerializeObject(endereco);
        }

        public void Salva(IEnumerable<OrdemDeCompraBO> ordens)
        {
            // Each order is queued in turn. If an order has an unknown id, the loop throws partway
            // through, after the earlier orders have already been queued on the context.
            foreach (OrdemDeCompraBO ordem in ordens)
            {
                Salva(ordem);
            }
        }

        /// <summary>
        /// Queues the order and its items: stored items matched by Id are updated, the others
        /// inserted and those left over deleted; the origins of each item and the instalments are
        /// written anew. New children follow the keys the database gives.
        /// </summary>
        public void Salva(OrdemDeCompraBO ordem)
        {
            OrdemDeCompraEntity entity;
            // Id 0 means a new order. The entity is queued for insert before its fields are
            // filled, which works because the insert is only sent at submit.
            if (ordem.Id == 0)
            {
                entity = new OrdemDeCompraEntity();
                Db.GetTable<OrdemDeCompraEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<OrdemDeCompraEntity>().Cast<OrdemDeCompraEntity>().Where(o => o.Id == ordem.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception("Ordem não encontrada!");
                }
            }
            // Guid.Empty is stored as null, the inverse of the mapping in ListaOrdens.
            entity.Uid = ordem.Uid == Guid.Empty ? null : ordem.Uid.ToString();
            entity.IdEmpresa = ordem.IdEmpresa;
            entity.IdFornecedor = ordem.IdFornecedor;
            entity.Data = ordem.Data;
            entity.TipoDeOrdem = ordem.TipoDeOrdem;
            entity.Situacao = ordem.Situacao;
            entity.IdMoeda = ordem.IdMoeda;
            entity.Observacoes = ordem.Observacoes;
            entity.IdUsuarioAprovador = ordem.IdUsuarioAprovador;
            entity.DataDaAprovacao = ordem.DataDaAprovacao;
            entity.Titulo = ordem.Titulo;
            entity.IdAnoAgricola = ordem.IdAnoAgricola;
            entity.IdInscricaoEstadual = ordem.IdInscricaoEstadual;
            entity.IdMapa = ordem.IdMapa;
            entity.IdCultura = ordem.IdCultura;
            entity.IdCentroDeInvestimento = ordem.IdCentroDeInvestimento;
            entity.CondicaoDePagamento = ordem.CondicaoDePagamento;
            entity.FormaDePagamento = ordem.FormaDePagamento;
            entity.PrazoDeEntrega = ordem.PrazoDeEntrega;
            entity.NumeroDoPedido = ordem.NumeroDoPedido;
            entity.DataDoCambio = ordem.DataDoCambio;
            entity.TaxaDeCambio = ordem.TaxaDeCambio;
            entity.EnderecoDeEntrega = endereco(ordem.EnderecoDeEntrega);
            entity.EnderecoDeCobranca = endereco(ordem.EnderecoDeCobranca);
            entity.EnderecoDeFaturamento = endereco(ordem.EnderecoDeFaturamento);
            Copia(ordem.TimeStamp, entity.TimeStamp);
            // From here on, the order BO hears the PropertyChanged events that its entity raises.
            entity.PropertyChanged += ordem.EntityChanged;

            var itens = Db.GetTable<ItemDeOrdemDeCompraEntity>();
            var origens = Db.GetTable<ItemDeOrdemDeCompraOrigemEntity>();
            // Loads the stored items of an existing order by Id. The ordem.Id != 0 term makes this
            // empty for a new order. Every entry still left after the loop is an item that the BO
            // no longer has, and it is deleted.
            Dictionary<int, ItemDeOrdemDeCompraEntity> itensAExcluir = itens.Where(i => i.IdOrdem == ordem.Id && ordem.Id != 0).ToDictionary(i => i.Id);
            List<int> idsItensGravados = itensAExcluir.Keys.ToList();
            // All origins of the stored items are deleted and then recreated from the BO below, so
            // origin rows are not kept from one save to the next.
            origens.DeleteAllOnSubmit(origens.Where(o => idsItensGravados.Contains(o.IdItemDeOrdem)).ToList());
            foreach (OrdemDeCompraBO.ItemBO item in ordem.Itens)
            {
                // An item keeps its row only when its Id is one of this order's stored items. Any
                // other Id is treated as new and reset to 0. Example: stored items 5 and 7, BO
                // items 5, 9 and 0 → 5 is updated, 9 and 0 are inserted, and 7 is deleted.
                if (item.Id == 0 || !itensAExcluir.TryGetValue(item.Id, out ItemDeOrdemDeCompraEntity itemEntity))
                {
                    item.Id = 0;
                    itemEntity = new ItemDeOrdemDeCompraEntity();
                    itens.InsertOnSubmit(itemEntity);
                }
                // Removing the matched id keeps that row out of the delete after the loop.
                itensAExcluir.Remove(item.Id);
                itemEntity.IdItem = item.IdItem;
                itemEntity.Descricao = item.Descricao;
                itemEntity.IdUnidadeDeMedida = item.IdUnidadeDeMedida;
                itemEntity.Quantidade = item.Quantidade;
                itemEntity.ValorUnitario = item.ValorUnitario;
                itemEntity.ValorDoDesconto = item.ValorDoDesconto;
                itemEntity.ValorRateioDesconto = item.ValorRateioDesconto;
                itemEntity.Destino = item.Destino;
                itemEntity.IdCultura = item.IdCultura;
                itemEntity.IdOperacaoAgricola = item.IdOperacaoAgricola;
                itemEntity.IdItemDeImobilizado = item.IdItemDeImobilizado;
                // itemDaOrdem is the variable the handlers below capture, which ties each handler
                // to this iteration's item entity.
                ItemDeOrdemDeCompraEntity itemDaOrdem = itemEntity;
                // For a new order, entity.Id still holds its default here. The handler below
                // copies the order's key into the item whenever the order entity raises
                // PropertyChanged for Id.
                itemEntity.IdOrdem = entity.Id;
                // Every item adds its own handler to the order entity, so the order entity gains
                // one handler per item on each save.
                entity.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(OrdemDeCompraEntity.Id))
                        itemDaOrdem.IdOrdem = entity.Id;
                };
                itemEntity.PropertyChanged += item.EntityChanged;
                foreach (OrdemDeCompraBO.OrigemBO origem in item.Origens)
                {
                    // Origins are always new rows. IdItemDeOrdem starts from the item's current Id
                    // and is updated by the handler when the item entity raises PropertyChanged
                    // for Id.
                    var origemEntity = new ItemDeOrdemDeCompraOrigemEntity { IdItemDeOrdem = itemEntity.Id, IdItemDeRequisicao = origem.IdItemDeRequisicao, Quantidade = origem.Quantidade };
                    itemEntity.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == nameof(ItemDeOrdemDeCompraEntity.Id))
                            origemEntity.IdItemDeOrdem = itemDaOrdem.Id;
                    };
                    origemEntity.PropertyChanged += origem.EntityChanged;
                    origens.InsertOnSubmit(origemEntity);
                }
            }
            // Deletes the stored items left unmatched. Their origins were already queued for
            // deletion before the loop.
            itens.DeleteAllOnSubmit(itensAExcluir.Values);

            var parcelas = Db.GetTable<ParcelaDeOrdemDeCompraEntity>();
            // Instalments work like origins: the stored ones are deleted (none for a new order,
            // thanks to ordem.Id != 0) and all are recreated from the BO.
            parcelas.DeleteAllOnSubmit(parcelas.Where(p => p.IdOrdem == ordem.Id && ordem.Id != 0).ToList());
            foreach (OrdemDeCompraBO.ParcelaBO parcela in ordem.Parcelas)
            {
                // IdOrdem starts from the order's current Id, and the handler below replaces it
                // when the order entity raises PropertyChanged for Id.
                var parcelaEntity = new ParcelaDeOrdemDeCompraEntity { IdOrdem = entity.Id, NumeroParcela = parcela.NumeroParcela, DataVencimento = parcela.DataVencimento, MesDeReferencia = parcela.MesDeReferencia, Valor = parcela.Valor };
                entity.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(OrdemDeCompraEntity.Id))
                        parcelaEntity.IdOrdem = entity.Id;
                };
                parcelaEntity.PropertyChanged += parcela.EntityChanged;
                parcelas.InsertOnSubmit(parcelaEntity);
            }
        }

        public void ExcluiOrdem(int idOrdem)
        {
            OrdemDeCompraEntity entity = Db.GetTable<OrdemDeCompraEntity>().Cast<OrdemDeCompraEntity>().Where(o => o.Id == idOrdem).FirstOrDefault();
            if (entity == null)
            {
                throw new Exception("Ordem não encontrada!");
            }
            // An order referenced by any supplier invoice item cannot be deleted. The message
            // lists those invoices' numbers in ascending order: invoices numbered 120 and 85 give
            // "85, 120".
            List<int> notas = Db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>().Where(i => i.IdOrdemDeCompra == idOrdem).Select(i => i.IdNota).Distinct().ToList();
            if (notas.Any())
            {
                List<int> numeros = Db.GetTable<NotaFiscalDeFornecedorEntity>().Where(n => notas.Contains(n.Id)).Select(n => n.NumeroNotaFiscal).ToList();
                throw new Exception($"A ordem de compra {idOrdem} é entregue pelas notas fiscais {string.Join(", ", numeros.OrderBy(n => n))}!");
            }
            // Queues the deletes in this order: the origins of the order's items, the items, the
            // instalments, and then the order.
            List<ItemDeOrdemDeCompraEntity> itens = Db.GetTable<ItemDeOrdemDeCompraEntity>().Where(i => i.IdOrdem == idOrdem).ToList();
            List<int> idsItens = itens.Select(i => i.Id).ToList();
            Db.GetTable<ItemDeOrdemDeCompraOrigemEntity>().DeleteAllOnSubmit(Db.GetTable<ItemDeOrdemDeCompraOrigemEntity>().Where(o => idsItens.Contains(o.IdItemDeOrdem)).ToList());
            Db.GetTable<ItemDeOrdemDeCompraEntity>().DeleteAllOnSubmit(itens);
            Db.GetTable<ParcelaDeOrdemDeCompraEntity>().DeleteAllOnSubmit(Db.GetTable<ParcelaDeOrdemDeCompraEntity>().Where(p => p.IdOrdem == idOrdem).ToList());
            Db.GetTable<OrdemDeCompraEntity>().DeleteOnSubmit(entity);
        }
    }
}
