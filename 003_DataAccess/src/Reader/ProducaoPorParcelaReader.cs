/*
 * Builds the per-plot production report in three steps. A joined query flattens the packing
 * house's pallets in the window, consultaLavouras fetches all their origin fields with plots in
 * one query, and parcelasDoPallet chooses the plots for each pallet. ListaProducao then expands
 * every pallet into one row per chosen plot and sorts the rows. A pallet listed under two plots
 * carries its full boxes and kg in both rows, so totals over all rows can exceed the pallets' real
 * volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using DataAccess.Context;
using Domain.interfaces;
using Domain.entity;
using System.Data.Linq;
using System.Linq.Expressions;
using Infra.Helpers;
using Constants;

namespace DataAccess.Reader
{
    public class ProducaoPorParcelaReader : BasicReader
    {
        readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// Flattened result of the pallet query. The category fields come from a left join, so
        /// Categoria and both variety ids are null when the product has no category row.
        /// </summary>
        class PalletProduzido
        {
            public int IdPallet { get; set; }
            public int NumeroDoPallet { get; set; }
            public int NumeroDeCaixas { get; set; }
            public decimal Volume { get; set; }
            public int IdOrdem { get; set; }
            public DateTime DataDaOrdem { get; set; }
            public int? IdLavouraDeOrigem1 { get; set; }
            public int? IdLavouraDeOrigem2 { get; set; }
            public string NomeDoProduto { get; set; }
            public string Categoria { get; set; }
            public int? IdVariedade1 { get; set; }
            public int? IdVariedade2 { get; set; }
        }

        /// <summary>
        /// A field joined with its plot. Instances come from the dictionary in consultaLavouras, so
        /// the same field is the same object wherever it is used.
        /// </summary>
        class LavouraDeOrigem
        {
            public int IdLavoura { get; set; }
            public int? IdVariedade { get; set; }
            public int IdTalhao { get; set; }
            public string CodigoDoTalhao { get; set; }
        }

        /// <summary>
        /// Used as the plot code of rows with no plot, so those rows sort by this text among the
        /// real plot codes.
        /// </summary>
        private const string SemParcela = "(sem parcela)";

        /// <summary>
        /// The pallets of the packing house's orders dated in the period, each counted under every
        /// plot (field) it comes from, in full; a pallet with no matching plot falls under
        /// "(sem parcela)". Ordered by plot code, order date, order and pallet number.
        /// </summary>
        public ProducaoPorParcelaDTO ListaProducao(FiltroDaProducaoPorParcelaDTO filtro)
        {
            // Half-open window [start of DataInicial, start of the day after DataFinal), so the
            // whole final day is included.
            var inicio = filtro.DataInicial.Date;
            var fim = filtro.DataFinal.Date.AddDays(1);
            // The inner joins drop pallets whose order, technical sheet or product is missing. A
            // product with several category rows would repeat its pallet once per row.
            var pallets = (from pallet in Db.GetTable<DataAccess.Entity.PalletDaProducaoPackingEntity>()
                           join ordem in Db.GetTable<DataAccess.Entity.OrdemDeProducaoPackingEntity>() on pallet.IdOrdemDeProducao equals ordem.Id
                           join ficha in Db.GetTable<DataAccess.Entity.FichaTecnicaPackingEntity>() on pallet.IdFichaTecnica equals ficha.Id
                           join produto in Db.GetTable<DataAccess.Entity.ItemDeEstoqueEntity>() on ficha.IdProduto equals produto.Id
                           join categoria in Db.GetTable<DataAccess.Entity.CategoriaDeProdutoPackingEntity>() on produto.Id equals categoria.IdItemDeEstoque into categorias
                           from categoria in categorias.DefaultIfEmpty()
                           where ordem.IdPackingHouse == filtro.IdPackingHouse && ordem.DataDeLancamento >= inicio && ordem.DataDeLancamento < fim
                           select new PalletProduzido
                           {
                               IdPallet = pallet.Id,
                               NumeroDoPallet = pallet.NumeroDoPallet,
                               NumeroDeCaixas = pallet.Caixas,
                               Volume = pallet.Volume,
                               IdOrdem = ordem.Id,
                               DataDaOrdem = ordem.DataDeLancamento,
                               IdLavouraDeOrigem1 = ordem.IdLavouraDeOrigem1,
                               IdLavouraDeOrigem2 = ordem.IdLavouraDeOrigem2,
                               NomeDoProduto = produto.Nome,
                               Categoria = categoria.Categoria,
                               IdVariedade1 = categoria.IdVariedade1,
                               IdVariedade2 = categoria.IdVariedade2
                           }).ToList();
            // All origin fields of all pallets are resolved in one query and shared by every call
            // to parcelasDoPallet.
            var lavouras = consultaLavouras(pallets);
            // Each pallet yields one row per plot returned by parcelasDoPallet. A null plot gives
            // a null IdTalhao and the SemParcela code.
            var itens = pallets
                .SelectMany(pallet => parcelasDoPallet(pallet, lavouras), (pallet, parcela) => new ProducaoPorParcelaDTO.ItemDTO
                {
                    IdTalhao = parcela?.IdTalhao,
                    CodigoDoTalhao = parcela?.CodigoDoTalhao ?? SemParcela,
                    DataDaOrdem = pallet.DataDaOrdem,
                    IdOrdem = pallet.IdOrdem,
                    IdPallet = pallet.IdPallet,
                    NumeroDoPallet = pallet.NumeroDoPallet,
                    NomeDoProduto = pallet.NomeDoProduto,
                    Categoria = pallet.Categoria,
                    Caixas = pallet.NumeroDeCaixas,
                    Kg = pallet.Volume
                })
                .OrderBy(i => i.CodigoDoTalhao)
                .ThenBy(i => i.DataDaOrdem)
                .ThenBy(i => i.IdOrdem)
                .ThenBy(i => i.NumeroDoPallet)
                .ToList();
            return new ProducaoPorParcelaDTO { Itens = itens };
        }

        /// <summary>
        /// Collects the distinct non-null origin field ids of the pallets and loads those fields
        /// with their plots. A field whose plot is missing drops out of the inner join and does not
        /// appear as a key, which parcelasDoPallet treats as no origin.
        /// </summary>
        private Dictionary<int, LavouraDeOrigem> consultaLavouras(List<PalletProduzido> pallets)
        {
            var idsLavouras = pallets
                .SelectMany(p => new int?[] { p.IdLavouraDeOrigem1, p.IdLavouraDeOrigem2 }, (p, id) => new { p, id })
                .Where(a => a.id.HasValue)
                .Select(a => a.id.Value)
                .Distinct()
                .ToList();

            return Db.GetTable<Lavoura>()
                .Join(Db.GetTable<Talhao>(), lavoura => lavoura.IdTalhao, talhao => talhao.Id, (lavoura, talhao) => new { lavoura, talhao })
                .Where(h => idsLavouras.Contains(h.lavoura.Id))
                .Select(h => new LavouraDeOrigem
                {
                    IdLavoura = h.lavoura.Id,
                    IdVariedade = h.lavoura.IdVariedade,
                    IdTalhao = h.talhao.Id,
                    CodigoDoTalhao = h.talhao.Codigo,
                })
                .ToDictionary(l => l.IdLavoura);
        }

        /// <summary>
        /// Example: the origins are fields 10 and 11, and the product's varieties are 5 and null.
        /// Field 10 has variety 5 on plot A and field 11 has variety 7 on plot B, so only plot A is
        /// kept. If the product had no variety, both plots would be kept. Two fields on one plot
        /// collapse to the first one by the GroupBy on IdTalhao.
        /// </summary>
        private List<LavouraDeOrigem> parcelasDoPallet(PalletProduzido pallet, Dictionary<int, LavouraDeOrigem> lavouras)
        {
            // The same field in both origin slots maps to the same object, so Distinct's reference
            // comparison leaves one copy.
            var parcelas = new int?[] { pallet.IdLavouraDeOrigem1, pallet.IdLavouraDeOrigem2 }
                .Where(id => id != null && lavouras.ContainsKey(id.Value))
                .Select(id => lavouras[id.Value])
                .Distinct()
                .ToList();
            // When the product names a variety, a field with a null variety never matches.
            var isProdutoComVariedade = pallet.IdVariedade1 != null || pallet.IdVariedade2 != null;

            var result = parcelas
                .Where(lavoura => !isProdutoComVariedade || (lavoura.IdVariedade != null && (lavoura.IdVariedade == pallet.IdVariedade1 || lavoura.IdVariedade == pallet.IdVariedade2)))
                .GroupBy(lavoura => lavoura.IdTalhao)
                .Select(parcela => parcela.First())
                .ToList();

            // Returning a single null instead of an empty list keeps an unmatched pallet in the
            // report as one SemParcela row rather than dropping it.
            return result.Count != 0 ? result : new List<LavouraDeOrigem> { null };
        }
    }
}
