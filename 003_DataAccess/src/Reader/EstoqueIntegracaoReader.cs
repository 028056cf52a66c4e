/*
 * Computes the stock balance of each item at each storage place from the stock movements, then
 * names each balance and sorts the result. Both public methods build a movement query, either over
 * all movements or only those of the chosen item types, and pass it to listaEstoques.
 * listaEstoques sums the movements in the database and attaches the names from in-memory lookups.
 */
using Domain;
using DataTransfer;
using DataAccess.Entity;
using DataTransfer.DTO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Constants.VO;
using Domain.entity;

namespace DataAccess.Reader
{
    public class EstoqueIntegracaoReader : BasicReader
    {
        /// <summary>
        /// The current balance (entries less issues, in quantity and value) of every item at
        /// every storage place where it is not zero.
        /// </summary>
        public List<EstoqueIntegracaoDTO> ListaEstoques()
        {
            return listaEstoques(Db.GetTable<MovimentoDeEstoque>());
        }

        /// <summary>
        /// As ListaEstoques, for the items of the given stock types (TipoDeEstoqueVO ids).
        /// </summary>
        public List<EstoqueIntegracaoDTO> ListaEstoquesPorTipo(List<int> idsTipos)
        {
            // The item ids are materialised first so the movement filter can use them as a list.
            // An empty idsTipos matches no items, which gives an empty result.
            var idsItens = Db.GetTable<ItemDeEstoqueEntity>().Where(i => idsTipos.Contains(i.IdTipo)).Select(i => i.Id).ToList();
            return listaEstoques(Db.GetTable<MovimentoDeEstoque>().Where(m => idsItens.Contains(m.IdItem)));
        }

        /// <summary>
        /// Groups the given movements by place and item, keeps the pairs whose quantity balance is
        /// not zero, and builds one DTO per pair from lookup tables.
        /// </summary>
        private List<EstoqueIntegracaoDTO> listaEstoques(IQueryable<MovimentoDeEstoque> movimentos)
        {
            // The grouping and the sums run in the query. A movement whose Natureza is "ENTRADA"
            // adds and any other value subtracts; for example, entries of 10 and 5 and an issue of
            // 3 give 12. The zero filter runs in memory after the first ToList. It drops a pair
            // whose quantity nets to zero even when its value does not.
            var saldos = movimentos
                .GroupBy(m => new { m.IdLocal, m.IdItem })
                .Select(g => new
                {
                    g.Key.IdLocal,
                    g.Key.IdItem,
                    Quantidade = g.Sum(m => m.Natureza == "ENTRADA" ? m.Quantidade : -m.Quantidade),
                    Valor = g.Sum(m => m.Natureza == "ENTRADA" ? m.Valor : -m.Valor)
                })
                .ToList()
                .Where(s => s.Quantidade != 0)
                .ToList();

            // Each lookup table is loaded once and keyed by id for the loop below.
            var itens = Db.GetTable<ItemDeEstoqueEntity>().ToDictionary(i => i.Id);
            var grupos = Db.GetTable<GrupoDeEstoqueEntity>().ToDictionary(g => g.Id);
            var unidades = Db.GetTable<UnidadeDeMedidaEntity>().ToDictionary(u => u.Id);
            var locais = Db.GetTable<LocalDeArmazenagemEntity>().ToDictionary(l => l.Id);

            var estoques = new List<EstoqueIntegracaoDTO>();
            foreach (var saldo in saldos)
            {
                // An item that is absent stays null, and then its group and unit stay null too.
                itens.TryGetValue(saldo.IdItem, out ItemDeEstoqueEntity item);
                GrupoDeEstoqueEntity grupo = null;
                UnidadeDeMedidaEntity unidade = null;
                if (item != null)
                {
                    grupos.TryGetValue(item.IdGrupoDeEstoque, out grupo);
                    unidades.TryGetValue(item.IdUnidade, out unidade);
                }
                locais.TryGetValue(saldo.IdLocal, out LocalDeArmazenagemEntity local);
                // CustoMedio is value over quantity, rounded to four places; for example, 100 over
                // 3 gives 33.3333. Quantity cannot be zero here because zero balances were
                // filtered out.
                estoques.Add(new EstoqueIntegracaoDTO
                {
                    IdItemDeEstoque = saldo.IdItem,
                    NomeDoItem = item?.Nome,
                    TipoDeEstoque = item == null ? null : TipoDeEstoqueVO.Tipo(item.IdTipo)?.Nome,
                    GrupoDeEstoque = grupo?.Nome,
                    Unidade = unidade?.Abreviatura,
                    IdLocalDeArmazenagem = saldo.IdLocal,
                    LocalDeArmazenagem = local?.Nome,
                    Quantidade = saldo.Quantidade,
                    Valor = saldo.Valor,
                    CustoMedio = Math.Round(saldo.Valor / saldo.Quantidade, 4)
                });
            }
            // The ordering runs in memory with the default string order, in which null names come
            // first.
            return estoques.OrderBy(e => e.NomeDoItem).ThenBy(e => e.LocalDeArmazenagem).ToList();
        }
    }
}
