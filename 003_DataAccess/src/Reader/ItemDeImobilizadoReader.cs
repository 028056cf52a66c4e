/*
 * Reads fixed-asset items through one shared query, consulta, which left-joins each item to its
 * category, company, business unit and owner and sorts by description. Each public method narrows
 * that query with its own filter and then reads it into a list. The business-unit report also
 * reads the depreciation entries of the selected items in a second query and sums them per item in
 * a dictionary. It builds its totals from the bottom up: first each item, then each company and
 * unit group, then the whole report.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.Proxy.API;
using Domain.entity;

namespace DataAccess.Reader
{
    /// <summary>
    /// The items of the fixed assets as the screens show them, with the names of their category,
    /// company, business unit and owner, ordered by description.
    /// </summary>
    public class ItemDeImobilizadoReader : BasicReader
    {
        /// <summary>
        /// Active and/or inactive items; components (items of another item) only when asked.
        /// </summary>
        public List<ItemDeImobilizadoDTO> ListaItens(bool incluirAtivos, bool incluirInativos, bool incluirComponentes = true)
        {
            // With both flags false the list is empty; with both true every item comes back. With
            // incluirComponentes false, only items whose IdItemPai is null are kept.
            return consulta().Where(i => ((incluirAtivos && i.Ativo) || (incluirInativos && !i.Ativo)) && (incluirComponentes || i.IdItemPai == null)).ToList();
        }

        /// <summary>
        /// The active items by id, description and fleet code.
        /// </summary>
        public List<ItemDeImobilizadoProxy> ListaItensProxy()
        {
            // Reads the entity table directly instead of consulta, so no joins run and only three
            // columns are projected.
            return Db.GetTable<ItemDeImobilizadoEntity>().Where(i => i.Ativo).OrderBy(i => i.Descricao)
                     .Select(i => new ItemDeImobilizadoProxy { Id = i.Id, Descricao = i.Descricao, CodigoDeFrota = i.CodigoDeFrota }).ToList();
        }

        /// <summary>
        /// The active items whose category consumes fuel (the technical parameter of the category).
        /// </summary>
        public List<ItemDeImobilizadoDTO> ListaItensQueConsomemCombustivel()
        {
            // An item with no category never appears here, because consulta maps a missing
            // category to ConsomeCombustivel false.
            return consulta().Where(i => i.Ativo && i.ConsomeCombustivel).ToList();
        }

        /// <summary>
        /// The company's active items that no other item names as its main item.
        /// </summary>
        public List<ItemDeImobilizadoDTO> ListaItensQueNaoPossuemComponentes(int idEmpresa)
        {
            // This stays an unexecuted query. It is used as a subquery inside the filter below, so
            // the "is anyone's parent" check is part of the same database query.
            var componentes = Db.GetTable<ItemDeImobilizadoEntity>().Where(c => c.IdItemPai != null);
            return consulta().Where(i => i.Ativo && i.IdEmpresa == idEmpresa && !componentes.Any(c => c.IdItemPai == i.Id)).ToList();
        }

        /// <summary>
        /// Null when no item has the id.
        /// </summary>
        public ItemDeImobilizadoDTO ConsultaItem(int idItemDeImobilizado)
        {
            // Goes through consulta, so the item is found whether it is active or not, with its
            // joined names filled in.
            return consulta().Where(i => i.Id == idItemDeImobilizado).FirstOrDefault();
        }

        /// <summary>
        /// The items of the companies and business units (an empty list does not filter), grouped
        /// by company and unit, each with its accumulated depreciation and net book value.
        /// </summary>
        public ImobilizadoPorUnidadeDeNegocioDTO MontaRelatorioPorUnidadeDeNegocio(IEnumerable<int> idsEmpresas, IEnumerable<int> idsUnidadesDeNegocio)
        {
            // A null argument is treated like an empty list, which means no filter on that
            // dimension.
            var empresas = idsEmpresas?.ToList() ?? new List<int>();
            var unidades = idsUnidadesDeNegocio?.ToList() ?? new List<int>();
            var itens = consulta();
            if (empresas.Count > 0)
                itens = itens.Where(i => empresas.Contains(i.IdEmpresa));
            // Once unit ids are given, items with no business unit are dropped, since they cannot
            // match any of them.
            if (unidades.Count > 0)
                itens = itens.Where(i => i.IdUnidadeDeNegocio != null && unidades.Contains(i.IdUnidadeDeNegocio.Value));
            // The filtered items are read once. Their ids then bound the depreciation query, so
            // depreciation is summed only for items that passed the filters.
            var lista = itens.ToList();
            var ids = lista.Select(i => i.Id).ToList();
            // Example: an item with depreciation entries of 100 and 50 maps to 150. An item
            // without any entry gets no key at all.
            var depreciacoes = Db.GetTable<DepreciacaoDeItemDeImobilizadoEntity>()
                                 .Where(d => ids.Contains(d.IdItemDeImobilizado))
                                 .GroupBy(d => d.IdItemDeImobilizado)
                                 .Select(g => new { Id = g.Key, Valor = g.Sum(d => d.Valor) })
                                 .ToDictionary(d => d.Id, d => d.Valor);

            var relatorio = new ImobilizadoPorUnidadeDeNegocioDTO();
            // Groups by the pair of company id and unit id, so a company's items with no unit form
            // their own group. Groups are ordered by the names taken from their first item; those
            // names come from the same join keys, so every member of a group carries the same
            // names.
            foreach (var grupo in lista.GroupBy(i => new { i.IdEmpresa, i.IdUnidadeDeNegocio }).OrderBy(g => g.First().NomeDaEmpresa).ThenBy(g => g.First().NomeDaUnidadeDeNegocio))
            {
                var unidade = new ImobilizadoPorUnidadeDeNegocioDTO.UnidadeDTO
                {
                    IdEmpresa = grupo.Key.IdEmpresa,
                    NomeDaEmpresa = grupo.First().NomeDaEmpresa,
                    IdUnidadeDeNegocio = grupo.Key.IdUnidadeDeNegocio,
                    NomeDaUnidadeDeNegocio = grupo.First().NomeDaUnidadeDeNegocio
                };
                foreach (var item in grupo)
                {
                    decimal depreciado;
                    // When the item has no key, TryGetValue leaves depreciado at zero and its net
                    // value equals its acquisition value. For example, 1000 acquired with 150
                    // depreciated gives a ValorContabil of 850.
                    depreciacoes.TryGetValue(item.Id, out depreciado);
                    unidade.Itens.Add(new ImobilizadoPorUnidadeDeNegocioDTO.ItemDTO
                    {
                        Id = item.Id,
                        Descricao = item.Descricao,
                        CodigoDeFrota = item.CodigoDeFrota,
                        DataDeAquisicao = item.DataDeAquisicao,
                        ValorDeAquisicao = item.ValorDeAquisicao,
                        DepreciacaoAcumulada = depreciado,
                        ValorContabil = item.ValorDeAquisicao - depreciado
                    });
                }
                // Unit totals are sums over the item rows just built, so a unit's net value equals
                // its acquisition total minus its depreciation total.
                unidade.ValorDeAquisicao = unidade.Itens.Sum(i => i.ValorDeAquisicao);
                unidade.DepreciacaoAcumulada = unidade.Itens.Sum(i => i.DepreciacaoAcumulada);
                unidade.ValorContabil = unidade.Itens.Sum(i => i.ValorContabil);
                relatorio.Unidades.Add(unidade);
            }
            // Report totals add up the unit totals. When no item matches, the unit list is empty
            // and every total is zero.
            relatorio.ValorDeAquisicao = relatorio.Unidades.Sum(u => u.ValorDeAquisicao);
            relatorio.DepreciacaoAcumulada = relatorio.Unidades.Sum(u => u.DepreciacaoAcumulada);
            relatorio.ValorContabil = relatorio.Unidades.Sum(u => u.ValorContabil);
            return relatorio;
        }

        private IQueryable<ItemDeImobilizadoDTO> consulta()
        {
            // Every join is a left join (into, then DefaultIfEmpty). An item with a missing
            // category, company, unit or owner still appears, with the matching name null.
            return from item in Db.GetTable<ItemDeImobilizadoEntity>()
                   join categoria in Db.GetTable<CategoriaDeImobilizado>() on item.IdCategoria equals categoria.Id into categorias
                   from categoria in categorias.DefaultIfEmpty()
                   join empresa in Db.GetTable<EmpresaEntity>() on item.IdEmpresa equals empresa.Id into empresas
                   from empresa in empresas.DefaultIfEmpty()
                   join unidade in Db.GetTable<UnidadeDeNegocioEntity>() on item.IdUnidadeDeNegocio equals unidade.Id into unidades
                   from unidade in unidades.DefaultIfEmpty()
                   join proprietario in Db.GetTable<ClienteFornecedorEntity>() on item.IdProprietario equals proprietario.Id into proprietarios
                   from proprietario in proprietarios.DefaultIfEmpty()
                   orderby item.Descricao
                   select new ItemDeImobilizadoDTO
                   {
                       Id = item.Id,
                       TimeStamp = item.TimeStamp,
                       Descricao = item.Descricao,
                       CodigoDeFrota = item.CodigoDeFrota,
                       IdCategoria = item.IdCategoria,
                       NomeDaCategoria = categoria.Nome,
                       ConsomeCombustivel = categoria != null && categoria.ConsomeCombustivel,
                       IdEmpresa = item.IdEmpresa,
                       NomeDaEmpresa = empresa.Nome,
                       IdUnidadeDeNegocio = item.IdUnidadeDeNegocio,
                       NomeDaUnidadeDeNegocio = unidade.Nome,
                       IdCentroDeCusto = item.IdCentroDeCusto,
                       IdProprietario = item.IdProprietario,
                       NomeDoProprietario = proprietario.Nome,
                       IdItemPai = item.IdItemPai,
                       Ativo = item.Ativo,
                       DataDeAquisicao = item.DataDeAquisicao,
                       ValorDeAquisicao = item.ValorDeAquisicao,
                       TaxaDeValorResidual = item.TaxaDeValorResidual,
                       VidaUtil = item.VidaUtil,
                       FrequenciaDeDepreciacao = item.FrequenciaDeDepreciacao,
                       IdCentroDeCustoDepreciacao = item.IdCentroDeCustoDepreciacao,
                       IdContaDebitoDepreciacao = item.IdContaDebitoDepreciacao,
                       IdContaCreditoDepreciacao = item.IdContaCreditoDepreciacao
                   };
        }
    }
}
