/*
 * Lists fleet purchases: items of supplier invoices that name a fixed asset, with invoice,
 * supplier and stock item details, for invoices entered within a day range. The invoice and
 * supplier joins are inner, so an item whose invoice or supplier row is missing is left out; the
 * stock item join is optional.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ComprasFrotasReader : BasicReader
    {
        /// <summary>
        /// The items of supplier invoices entered in the period (both days included) that were
        /// bought for a fleet asset, by entry date, invoice and item.
        /// </summary>
        public List<CompraFrotasDTO> ListaCompras(DateTime dataInicial, DateTime dataFinal)
        {
            // The end bound is exclusive and one day after the final date, so entries at any time
            // on the final day count; both bounds drop the time of day.
            DateTime inicio = dataInicial.Date, fim = dataFinal.Date.AddDays(1);
            return (from item in Db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>()
                    join nota in Db.GetTable<NotaFiscalDeFornecedorEntity>() on item.IdNota equals nota.Id
                    join fornecedor in Db.GetTable<ClienteFornecedorEntity>() on nota.IdFornecedor equals fornecedor.Id
                    join itemDeEstoque in Db.GetTable<ItemDeEstoqueEntity>() on item.IdItem equals itemDeEstoque.Id into itensDeEstoque
                    from itemDeEstoque in itensDeEstoque.DefaultIfEmpty()
                    where item.IdItemDeImobilizado != null && nota.DataDeEntrada >= inicio && nota.DataDeEntrada < fim
                    orderby nota.DataDeEntrada, nota.NumeroNotaFiscal, item.Id
                    select new CompraFrotasDTO
                    {
                        // The .Value cannot fail, because the where clause keeps only items with
                        // an asset id; NomeDoItemDeEstoque is null when no stock item matched.
                        IdNota = nota.Id,
                        IdItemDaNota = item.Id,
                        DataDeEntrada = nota.DataDeEntrada,
                        NumeroNotaFiscal = nota.NumeroNotaFiscal,
                        SerieNotaFiscal = nota.SerieNotaFiscal,
                        IdFornecedor = nota.IdFornecedor,
                        NomeDoFornecedor = fornecedor.Nome,
                        IdItemDeImobilizado = item.IdItemDeImobilizado.Value,
                        CodigoDeFrota = item.CodigoDeFrota,
                        DescricaoDeItemDeImobilizado = item.DescricaoDeItemDeImobilizado,
                        Especialidade = item.Especialidade,
                        LeituraHorimetro = item.LeituraHorimetro,
                        IdItemDeEstoque = item.IdItem,
                        NomeDoItemDeEstoque = itemDeEstoque.Nome,
                        CodigoDoProduto = item.CodigoDoProduto,
                        Quantidade = item.Quantidade,
                        ValorLiquido = item.ValorLiquido
                    }).ToList();
        }
    }
}
