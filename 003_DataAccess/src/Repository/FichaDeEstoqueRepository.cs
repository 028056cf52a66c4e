/*
 * Builds stock cards from stored stock movements and writes their recalculated values back.
 * ConsultaFicha runs two queries over the same location, item and lot. One sums the movements
 * dated before the start date into the opening balance, and the other loads the later ones, in
 * order, as the card's lines. Both ListaFichas overloads drop duplicate keys and call
 * ConsultaFicha once per card. SalvaFicha inserts lines that have no Id and updates the others,
 * linking each row to its line.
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
    /// Stock cards. A card is not stored: it is read from the MovimentoDeEstoque rows of its
    /// location, item and lot (the rows without lot for a card without lot), and saving it writes
    /// those rows back.
    /// </summary>
    public class FichaDeEstoqueRepository : RepositoryBase, IFichaDeEstoqueRepository
    {
        public List<FichaDeEstoqueBO> ListaFichas(List<FichaDeEstoqueBO.Chave> chaves, DateTime dataInicial)
        {
            // Duplicate keys collapse into one group, so each location, item and lot gives one
            // card; every card still costs two queries.
            return chaves.GroupBy(c => new { c.IdLocalDeArmazenagem, c.IdItemDeEstoque, c.IdLote })
                         .Select(g => ConsultaFicha(g.Key.IdLocalDeArmazenagem, g.Key.IdItemDeEstoque, g.Key.IdLote, dataInicial))
                         .ToList();
        }

        public List<FichaDeEstoqueBO> ListaFichas(int idLocalDeArmazenagem, List<int> idsItensDeEstoque, DateTime dataInicial)
        {
            // Only cards without lot are built here; a repeated item id yields a single card.
            return idsItensDeEstoque.Distinct()
                                    .Select(idItem => ConsultaFicha(idLocalDeArmazenagem, idItem, null, dataInicial))
                                    .ToList();
        }

        public FichaDeEstoqueBO ConsultaFicha(int idLocalDeArmazenagem, int idItemDeEstoque, int? idLote, DateTime dataInicial)
        {
            // The time is dropped, so a movement dated on the start day falls among the card's
            // lines, not into the opening balance.
            var data = dataInicial.Date;
            var ficha = new FichaDeEstoqueBO
            {
                IdLocalDeArmazenagem = idLocalDeArmazenagem,
                IdItemDeEstoque = idItemDeEstoque,
                IdLote = idLote,
                DataInicial = data
            };

            // Every row has the same item, so the grouping yields at most one group. With no
            // movement before the date, FirstOrDefault gives null and the opening quantity and
            // value keep their defaults. ENTRADA adds and any other nature subtracts: entries of
            // 10 and 4 and an exit of 3 give an opening quantity of 11.
            var saldoInicial = movimentosDaFicha(idLocalDeArmazenagem, idItemDeEstoque, idLote)
                .Where(m => m.DataReferencia < data)
                .GroupBy(m => m.IdItem)
                .Select(g => new
                {
                    Quantidade = g.Sum(m => m.Natureza == "ENTRADA" ? m.Quantidade : -m.Quantidade),
                    Valor = g.Sum(m => m.Natureza == "ENTRADA" ? m.Valor : -m.Valor)
                })
                .FirstOrDefault();
            if (saldoInicial != null)
            {
                ficha.QuantidadeInicial = saldoInicial.Quantidade;
                ficha.ValorInicial = saldoInicial.Valor;
            }

            // Id breaks ties between movements with the same reference date, so the lines keep a
            // fixed order.
            var movimentos = movimentosDaFicha(idLocalDeArmazenagem, idItemDeEstoque, idLote)
                .Where(m => m.DataReferencia >= data)
                .OrderBy(m => m.DataReferencia)
                .ThenBy(m => m.Id)
                .ToList();
            foreach (var movimento in movimentos)
            {
                ficha.Itens.Add(new FichaDeEstoqueBO.Item
                {
                    Id = movimento.Id,
                    TimeStamp = movimento.TimeStamp,
                    CustoMedio = movimento.CustoMedio,
                    DataEHora = movimento.DataEHora,
                    DataReferencia = movimento.DataReferencia,
                    Historico = movimento.Historico,
                    IdItemDeEstoque = movimento.IdItem,
                    IdLocalDeArmazenagem = movimento.IdLocal,
                    IdLote = movimento.IdLote,
                    IdOrigem = movimento.IdOrigem,
                    IdUnidadeDeMedida = movimento.IdUnidadeDeMedida,
                    IdUnidadeDeVolume = movimento.IdUnidadeDeVolume,
                    IdUsuario = movimento.IdUsuario,
                    Multiplo = movimento.Multiplo,
                    Natureza = movimento.Natureza,
                    NumeroDeVolumes = movimento.NumeroDeVolumes,
                    NumeroDocumento = movimento.NumeroDocumento,
                    Origem = movimento.Origem,
                    QuantidadeMovimento = movimento.Quantidade,
                    ValorMovimento = movimento.Valor
                });
            }

            return ficha;
        }

        public void SalvaFicha(FichaDeEstoqueBO ficha)
        {
            var tabela = Db.GetTable<MovimentoDeEstoque>();
            // The existing rows are read in one query keyed by Id; when every line is new, that
            // query is skipped.
            var ids = ficha.Itens.Where(i => i.Id != 0).Select(i => i.Id).ToList();
            var salvos = ids.Count == 0
                ? new Dictionary<int, MovimentoDeEstoque>()
                : tabela.Cast<MovimentoDeEstoque>().Where(m => ids.Contains(m.Id)).ToDictionary(m => m.Id);

            // Stored movements of the card that have no line in Itens are left untouched; saving
            // never deletes a movement.
            foreach (var item in ficha.Itens)
            {
                if (item.Id == 0)
                {
                    var novoMovimento = new MovimentoDeEstoque();
                    adapta(ficha, item, novoMovimento);
                    // The item hears the generated Id and TimeStamp after submit.
                    novoMovimento.PropertyChanged += item.EntityChanged;
                    tabela.InsertOnSubmit(novoMovimento);
                    continue;
                }
                if (!salvos.TryGetValue(item.Id, out var movimento))
                {
                    // A line whose Id has no stored row stops the save here.
                    throw new Exception($"Movimento de estoque {item.Id} não encontrado!");
                }
                // Only the values the recalculation changes are written back; an unchanged row is
                // not updated.
                movimento.Quantidade = item.QuantidadeMovimento;
                movimento.Valor = item.ValorMovimento;
                movimento.CustoMedio = item.CustoMedio;
                Copia(item.TimeStamp, movimento.TimeStamp);
                movimento.PropertyChanged += item.EntityChanged;
            }
        }

        public void SalvaFichas(IEnumerable<FichaDeEstoqueBO> fichas)
        {
            // Each card only queues its inserts and updates; none of them is written by this loop.
            foreach (var ficha in fichas)
            {
                SalvaFicha(ficha);
            }
        }

        /// <summary>
        /// Both queries of ConsultaFicha start from this filter, so the opening balance and the
        /// lines cover the same rows.
        /// </summary>
        private IQueryable<MovimentoDeEstoque> movimentosDaFicha(int idLocal, int idItem, int? idLote)
        {
            var movimentos = Db.GetTable<MovimentoDeEstoque>().Where(m => m.IdLocal == idLocal && m.IdItem == idItem);
            // The no-lot case compares with a null literal, so only rows with an empty lot match;
            // for the other case the lot value is copied into a plain int.
            if (idLote == null)
            {
                return movimentos.Where(m => m.IdLote == null);
            }
            var lote = idLote.Value;
            return movimentos.Where(m => m.IdLote == lote);
        }

        /// <summary>
        /// Location, item and lot come from the card, not the line, so a new movement always
        /// belongs to the card it is saved with.
        /// </summary>
        private void adapta(FichaDeEstoqueBO ficha, FichaDeEstoqueBO.Item item, MovimentoDeEstoque entity)
        {
            entity.CustoMedio = item.CustoMedio;
            entity.DataEHora = item.DataEHora;
            entity.DataReferencia = item.DataReferencia;
            entity.Historico = item.Historico;
            entity.IdItem = ficha.IdItemDeEstoque;
            entity.IdLocal = ficha.IdLocalDeArmazenagem;
            entity.IdLote = ficha.IdLote;
            entity.IdOrigem = item.IdOrigem;
            entity.IdUnidadeDeMedida = item.IdUnidadeDeMedida;
            entity.IdUnidadeDeVolume = item.IdUnidadeDeVolume;
            entity.IdUsuario = item.IdUsuario;
            entity.Multiplo = item.Multiplo;
            entity.Natureza = item.Natureza;
            entity.NumeroDeVolumes = item.NumeroDeVolumes;
            entity.NumeroDocumento = item.NumeroDocumento;
            entity.Origem = item.Origem;
            entity.Quantidade = item.QuantidadeMovimento;
            entity.Valor = item.ValorMovimento;
        }
    }
}
