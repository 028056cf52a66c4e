/*
 * Reports how many boxes and kilograms each packer scanned per box size. One joined query pulls
 * each box of the period with its packer, net weight and whether it is mixed. In memory, the
 * distinct sizes are then numbered and each packer's boxes are tallied into arrays indexed by
 * those numbers. The report is an instance field that ListaProducao fills, so calling it twice on
 * one instance replaces the sizes but appends more items to the same list.
 */
using DataTransfer.DTO;
using System.Collections.Generic;
using Domain.Packing;
using Domain.ENUM;
using Domain.interfaces;
using DataAccess.Context;
using DataAccess.Entity;
using System.Linq;

namespace DataAccess.Reader
{
    public class ProducaoDasEmbaladeirasPorTamanhoDeCaixaReader : BasicReader
    {
        readonly IRepositorio repositorio = new Repositorio() ;

        /// <summary>
        /// The report returned by ListaProducao, created together with the reader instance.
        /// </summary>
        readonly ProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO relatorio = new ProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO() {
            Itens = new List<ProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO.ItemDTO>()
        } ;

        /// <summary>
        /// The boxes the packers of the packing house's orders scanned in the period, counted per
        /// packer and box size. A box size is the net weight of the pallet's technical sheet and
        /// whether the sheet's product is mixed (packed from two varieties); sizes are indexed
        /// from 0 by weight, plain before mixed. Packers by name.
        /// </summary>
        public ProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO ListaProducao(FiltroDaProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO filtro)
        {
            var inicio = filtro.DataInicial.Date;
            // The end bound is midnight after DataFinal, compared with less-than, so a box scanned
            // at any time on DataFinal is counted.
            var fim = filtro.DataFinal.Date.AddDays(1);
            // The inner joins drop any box that lacks a matching pallet, order, sheet or packer.
            // The category is a left join, so a product with no category row still appears; its
            // variety columns are null and it counts as not mixed.
            var caixas = (from caixa in Db.GetTable<CaixaPackingEntity>()
                          join pallet in Db.GetTable<PalletDaProducaoPackingEntity>() on caixa.IdPalletDaProducao equals pallet.Id
                          join ordem in Db.GetTable<OrdemDeProducaoPackingEntity>() on pallet.IdOrdemDeProducao equals ordem.Id
                          join ficha in Db.GetTable<FichaTecnicaPackingEntity>() on pallet.IdFichaTecnica equals ficha.Id
                          join embaladeira in Db.GetTable<EmbaladeiraEntity>() on caixa.IdEmbaladeira equals embaladeira.Id
                          join categoria in Db.GetTable<CategoriaDeProdutoPackingEntity>() on ficha.IdProduto equals categoria.IdItemDeEstoque into categorias
                          from categoria in categorias.DefaultIfEmpty()
                          where ordem.IdPackingHouse == filtro.IdPackingHouse && caixa.DataEHoraDaBipagem >= inicio && caixa.DataEHoraDaBipagem < fim
                          select new
                          {
                              IdEmbaladeira = embaladeira.Id,
                              embaladeira.Nome,
                              ficha.PesoLiquido,
                              IsMista = categoria.IdVariedade1 != null && categoria.IdVariedade2 != null
                          }).ToList();
            // Sizes are the distinct pairs of weight and mixed flag, ordered by weight with plain
            // before mixed, and numbered by position. For example, boxes of 5 kg plain, 5 kg mixed
            // and 10 kg plain get indices 0, 1 and 2.
            relatorio.TamanhosDeCaixas = caixas
                .Select(c => new { c.PesoLiquido, c.IsMista })
                .Distinct()
                .OrderBy(t => t.PesoLiquido)
                .ThenBy(t => t.IsMista)
                .Select((t, indice) => new ProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO.TamanhoDeCaixaDTO
                {
                    Indice = indice,
                    PesoLiquido = t.PesoLiquido,
                    IsMista = t.IsMista
                })
                .ToList();
            relatorio.ContagemDeTamanhosDeCaixas = relatorio.TamanhosDeCaixas.Count;
            // Packers are grouped by id and name and listed by name.
            foreach (var caixasDaEmbaladeira in caixas.GroupBy(c => new { c.IdEmbaladeira, c.Nome }).OrderBy(g => g.Key.Nome))
            {
                // Both arrays have one slot per size, so every packer row lines up with
                // TamanhosDeCaixas and holds zero where the packer had no box of that size.
                var item = new ProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO.ItemDTO
                {
                    IdEmbaladeira = caixasDaEmbaladeira.Key.IdEmbaladeira,
                    NomeDaEmbaladeira = caixasDaEmbaladeira.Key.Nome,
                    ProducaoCaixas = new int[relatorio.ContagemDeTamanhosDeCaixas],
                    ProducaoKg = new decimal[relatorio.ContagemDeTamanhosDeCaixas]
                };
                foreach (var caixa in caixasDaEmbaladeira)
                {
                    // A match always exists because the sizes were built from these same boxes.
                    // For example, a 5 kg mixed box at index 1 adds 1 to ProducaoCaixas[1] and 5
                    // to ProducaoKg[1].
                    var indice = relatorio.TamanhosDeCaixas.First(t => t.PesoLiquido == caixa.PesoLiquido && t.IsMista == caixa.IsMista).Indice;
                    item.ProducaoCaixas[indice]++;
                    item.ProducaoKg[indice] += caixa.PesoLiquido;
                }
                relatorio.Itens.Add(item);
            }
            return relatorio;
        }
    }
}
