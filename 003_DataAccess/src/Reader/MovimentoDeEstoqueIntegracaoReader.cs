/*
 * Produces integration rows for stock movements, one per movement, in date and then id order.
 * Three reads feed it: the movements in a half-open date window, the debit legs of their
 * accounting entries, and whole reference tables held in memory. The loop then resolves every id
 * by in-memory lookups, so it queries nothing further. A reference that cannot be found gives a
 * null sub-object or value instead of an error.
 */
using DataAccess.Context;
using DataTransfer.DTO;
using Domain.entity;
using Domain.interfaces;
using Constants;
using DataAccess;
using System.Linq.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    public class MovimentoDeEstoqueIntegracaoReader : BasicReader
    {
        readonly Repositorio repositorio = new Repositorio();

        /// <summary>
        /// The stock movements whose reference date falls in the period (both days whole). The
        /// account and cost centre are those of the debit line of the movement's accounting entry
        /// (Origem "MovimentoDeEstoque", as a withdrawal posts it); a cost centre that is a
        /// field's (Lavoura) gives its crop, farm, plot and area.
        /// </summary>
        public List<MovimentoDeEstoqueIntegracaoDTO> ListaMovimentosDoPeriodo(DateTime dataInicial, DateTime dataFinal)
        {
            // The window is [inicio, fim). Using the start of the day after dataFinal keeps every
            // time of the final day, such as 23:59, while excluding midnight of the next day.
            DateTime inicio = dataInicial.Date;
            DateTime fim = dataFinal.Date.AddDays(1);
            // Sorting by date and then by Id fixes the output order, because the rows are later
            // built in this list's order.
            var movimentos = Db.GetTable<MovimentoDeEstoque>().Where(m => m.DataReferencia >= inicio && m.DataReferencia < fim).OrderBy(m => m.DataReferencia).ThenBy(m => m.Id).ToList();
            // With no movements there is nothing to join, so the accounting query and the table
            // loads are skipped.
            if (!movimentos.Any())
                return new List<MovimentoDeEstoqueIntegracaoDTO>();

            // These ids limit the accounting entries to the movements just loaded.
            List<int> idsMovimentos = movimentos.Select(m => m.Id).ToList();
            // Only legs with a debit value are kept. ToLookup groups them by the movement id held
            // in IdOrigem, and a movement without an entry gets an empty group rather than a
            // missing key.
            var debitos = (from lancamento in Db.GetTable<LancamentoContabilEntity>()
                           join partida in Db.GetTable<PartidaContabil>() on lancamento.Id equals partida.IdLancamento
                           where lancamento.Origem == "MovimentoDeEstoque" && idsMovimentos.Contains(lancamento.IdOrigem) && partida.ValorDebito != null
                           select new { lancamento.IdOrigem, partida.IdContaContabil, partida.IdCentroDeCusto }).ToList()
                          .ToLookup(d => d.IdOrigem);

            // Each reference table is loaded in full and keyed by id. Duplicate ids in a table
            // would make ToDictionary throw.
            var itens = Db.GetTable<ItemDeEstoqueEntity>().ToDictionary(i => i.Id);
            var grupos = Db.GetTable<GrupoDeEstoqueEntity>().ToDictionary(g => g.Id);
            var locais = Db.GetTable<LocalDeArmazenagemEntity>().ToDictionary(l => l.Id);
            var unidades = Db.GetTable<UnidadeDeMedidaEntity>().ToDictionary(u => u.Id);
            var lotes = Db.GetTable<LoteDeEstoqueEntity>().ToDictionary(l => l.Id);
            var usuarios = Db.GetTable<UsuarioEntity>().ToDictionary(u => u.Id);
            var contas = Db.GetTable<ContaContabilEntity>().ToDictionary(c => c.Id);
            var centros = Db.GetTable<CentroDeCustoEntity>().ToDictionary(c => c.Id);
            // A lookup is used rather than a dictionary because several fields may share one cost
            // centre. Only the first field is used later.
            var lavouras = Db.GetTable<Lavoura>().ToList().ToLookup(l => l.IdCentroDeCusto);
            var culturas = Db.GetTable<CulturaEntity>().ToDictionary(c => c.Id);
            var fazendas = Db.GetTable<Fazenda>().ToDictionary(f => f.Id);
            var talhoes = Db.GetTable<Talhao>().ToDictionary(t => t.Id);

            var lista = new List<MovimentoDeEstoqueIntegracaoDTO>();
            foreach (var movimento in movimentos)
            {
                // TryGetValue sets the out variable to null when the id is absent, so a dangling
                // id produces a null Item instead of an exception.
                itens.TryGetValue(movimento.IdItem, out ItemDeEstoqueEntity item);
                GrupoDeEstoqueEntity grupo = null;
                // The group is reached only through the item. Without an item there is no group.
                if (item != null)
                    grupos.TryGetValue(item.IdGrupoDeEstoque, out grupo);
                locais.TryGetValue(movimento.IdLocal, out LocalDeArmazenagemEntity local);
                unidades.TryGetValue(movimento.IdUnidadeDeMedida, out UnidadeDeMedidaEntity unidade);
                LoteDeEstoqueEntity lote = null;
                // The lot is optional on a movement, and the Lote text is null when there is none.
                if (movimento.IdLote != null)
                    lotes.TryGetValue(movimento.IdLote.Value, out lote);
                usuarios.TryGetValue(movimento.IdUsuario, out UsuarioEntity usuario);
                // When an entry has several debit legs, only the first one in the order the query
                // returned is used, and that query sets no order.
                var debito = debitos[movimento.Id].FirstOrDefault();
                ContaContabilEntity conta = null;
                CentroDeCustoEntity centro = null;
                Lavoura lavoura = null;
                if (debito != null)
                {
                    contas.TryGetValue(debito.IdContaContabil, out conta);
                    // A debit leg may have an account but no cost centre. In that case centre,
                    // field, crop, farm and plot all stay null.
                    if (debito.IdCentroDeCusto != null)
                    {
                        centros.TryGetValue(debito.IdCentroDeCusto.Value, out centro);
                        // Indexing a lookup with an unknown key returns an empty sequence, so a
                        // cost centre that is not a field gives a null lavoura.
                        lavoura = lavouras[debito.IdCentroDeCusto.Value].FirstOrDefault();
                    }
                }
                CulturaEntity cultura = null;
                Fazenda fazenda = null;
                Talhao talhao = null;
                // Crop, farm, plot and Area are filled only when the cost centre belongs to a
                // field.
                if (lavoura != null)
                {
                    culturas.TryGetValue(lavoura.IdCultura, out cultura);
                    fazendas.TryGetValue(lavoura.IdFazenda, out fazenda);
                    talhoes.TryGetValue(lavoura.IdTalhao, out talhao);
                }

                // ValorUnitario is Valor divided by Quantidade, for example 150 over 3 gives 50. A
                // zero quantity gives 0 instead of dividing by zero.
                lista.Add(new MovimentoDeEstoqueIntegracaoDTO
                {
                    DataReferenciaAsDateTime = movimento.DataReferencia,
                    IdMovimento = movimento.Id,
                    Natureza = movimento.Natureza,
                    Item = item == null ? null : new MovimentoDeEstoqueIntegracaoDTO.ItemDeEstoqueDTO { Id = item.Id, Nome = item.Nome },
                    Grupo = grupo == null ? null : new MovimentoDeEstoqueIntegracaoDTO.GrupoDeEstoqueDTO { Id = grupo.Id, Nome = grupo.Nome },
                    LocalDeArmazenagem = local == null ? null : new MovimentoDeEstoqueIntegracaoDTO.LocalDeArmazenagemDTO { Id = local.Id, Nome = local.Nome },
                    Unidade = unidade == null ? null : new MovimentoDeEstoqueIntegracaoDTO.UnidadeDeMedidaDTO { Id = unidade.Id, Abreviatura = unidade.Abreviatura },
                    Conta = conta == null ? null : new MovimentoDeEstoqueIntegracaoDTO.ContaContabilDTO { Id = conta.Id, Nome = conta.Nome },
                    CentroDeCusto = centro == null ? null : new MovimentoDeEstoqueIntegracaoDTO.CentroDeCustoDTO { Id = centro.Id, Nome = centro.Nome },
                    Cultura = cultura == null ? null : new MovimentoDeEstoqueIntegracaoDTO.CulturaDTO { Id = cultura.Id, Nome = cultura.Nome },
                    Fazenda = fazenda == null ? null : new MovimentoDeEstoqueIntegracaoDTO.FazendaDTO { Id = fazenda.Id, Nome = fazenda.Nome },
                    Talhao = talhao == null ? null : new MovimentoDeEstoqueIntegracaoDTO.TalhaoDTO { Id = talhao.Id, Codigo = talhao.Codigo },
                    Lote = lote?.Numero,
                    Documento = movimento.NumeroDocumento,
                    Historico = movimento.Historico,
                    Quantidade = movimento.Quantidade,
                    ValorUnitario = movimento.Quantidade == 0 ? 0 : movimento.Valor / movimento.Quantidade,
                    ValorTotal = movimento.Valor,
                    Area = lavoura?.Area,
                    Usuario = usuario?.Nome
                });
            }
            // The rows come back in the movements' date-then-id order, and the list is empty when
            // the period has no movements.
            return lista;
        }
    }
}
