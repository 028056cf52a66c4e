/*
 * Reads faturas with their items and the retentions charged on a fatura's receivables, and saves a
 * fatura through its duplicates. Every read maps rows through QueryFaturas and then attaches items
 * with adicionaItens, which loads the items of all the faturas in one query and groups them by
 * fatura.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO.ContabilidadeGerencial;
using Domain.entity;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    /// <summary>
    /// Faturas with their items, read by the documents they bill.
    /// </summary>
    public class FaturaRepository : RepositoryBase, IFaturaRepository
    {
        /// <summary>
        /// Value of TipoDeOrigem on the items that come from an outgoing note.
        /// </summary>
        private const string NotaFiscalDeSaida = "NF DE SAÍDA";

        /// <summary>
        /// Composable query over the fatura header only; Itens is left untouched until
        /// adicionaItens fills it.
        /// </summary>
        private IQueryable<FaturaBO> QueryFaturas
        {
            get
            {
                return from fatura in Db.GetTable<FaturaEntity>().Cast<FaturaEntity>()
                       select new FaturaBO
                       {
                           Id = fatura.Id,
                           TimeStamp = fatura.TimeStamp,
                           IdEmpresa = fatura.IdEmpresa,
                           IdCliente = fatura.IdCliente,
                           IdAnoAgricola = fatura.IdAnoAgricola,
                           TipoDeFatura = fatura.TipoDeFatura,
                           DataDeEmissao = fatura.DataDeEmissao,
                           ValorTotalBruto = fatura.ValorTotalBruto,
                           ValorTotalDosDescontos = fatura.ValorTotalDosDescontos,
                           ValorTotalLiquido = fatura.ValorTotalLiquido
                       };
            }
        }

        /// <summary>
        /// Returns null when no fatura has this id.
        /// </summary>
        public FaturaBO ConsultaFatura(int idFatura)
        {
            var fatura = QueryFaturas.Where(f => f.Id == idFatura).FirstOrDefault();
            if (fatura != null)
                adicionaItens(new List<FaturaBO> { fatura });
            return fatura;
        }

        /// <summary>
        /// Only the receivables are written: the removed duplicates are deleted first, then the
        /// current ones are saved, both through a ContaAReceberRepository of its own.
        /// </summary>
        public void SalvaFatura(FaturaBO fatura)
        {
            var contas = new ContaAReceberRepository();
            contas.Exclui(fatura.DuplicatasExcluidas);
            contas.Salva(fatura.Duplicatas);
        }

        /// <summary>
        /// The faturas that bill the outgoing note, each once and with all its items (also those
        /// of other documents), in the order they were created.
        /// </summary>
        public List<FaturaBO> ListaFaturasDeNotaFiscalDeSaida(int idNota)
        {
            // Distinct because a fatura may bill several items of the same note, and each fatura
            // must appear once in the result.
            var idsDasFaturas = (from item in Db.GetTable<ItemDeFaturaEntity>().Cast<ItemDeFaturaEntity>()
                                 where item.TipoDeOrigem == NotaFiscalDeSaida && item.IdOrigem == idNota
                                 select item.IdFatura).Distinct().ToList();

            var faturas = QueryFaturas.Where(f => idsDasFaturas.Contains(f.Id)).OrderBy(f => f.Id).ToList();
            adicionaItens(faturas);
            return faturas;
        }

        /// <summary>
        /// The retentions of the fatura the receivable is an instalment of (Origem "Fatura");
        /// none for a receivable of any other origin.
        /// </summary>
        public List<RetencaoEmRecebimentoDeTituloDTO> ListaRetencoesDeContaAReceber(int idContaAReceber)
        {
            // The receivable's IdOrigem is joined to the retentions' fatura id, and the Origem
            // filter keeps receivables of other origins from matching a fatura with the same
            // number; an unknown receivable gives an empty list.
            return (from conta in Db.GetTable<ContaAReceber>().Cast<ContaAReceber>()
                    join retencao in Db.GetTable<RetencaoEmFaturaEntity>().Cast<RetencaoEmFaturaEntity>() on conta.IdOrigem equals retencao.IdFatura
                    where conta.Id == idContaAReceber && conta.Origem == Domain.Financeiro.ContaAReceberBO.OrigemFatura
                    orderby retencao.Id
                    select new RetencaoEmRecebimentoDeTituloDTO
                    {
                        IdContaContabil = retencao.IdContaContabil,
                        NomeDoDesconto = retencao.NomeDoDesconto,
                        ValorDaRetencao = retencao.ValorDaRetencao
                    }).ToList();
        }

        /// <summary>
        /// Called only with faturas already read; an empty list returns at once without querying.
        /// </summary>
        private void adicionaItens(List<FaturaBO> faturas)
        {
            if (!faturas.Any())
                return;

            var idsDasFaturas = faturas.Select(f => f.Id).ToList();
            // One query for all the faturas, in item Id order, grouped by IdFatura in memory.
            var itens = (from item in Db.GetTable<ItemDeFaturaEntity>().Cast<ItemDeFaturaEntity>()
                         where idsDasFaturas.Contains(item.IdFatura)
                         orderby item.Id
                         select new FaturaBO.Item
                         {
                             Id = item.Id,
                             TimeStamp = item.TimeStamp,
                             IdFatura = item.IdFatura,
                             TipoDeOrigem = item.TipoDeOrigem,
                             IdOrigem = item.IdOrigem,
                             IdContrato = item.IdContrato,
                             Quantidade = item.Quantidade
                         }).ToLookup(i => i.IdFatura);

            // A lookup gives an empty sequence for a key it lacks, so AddRange adds nothing for a
            // fatura with no items.
            foreach (var fatura in faturas)
                fatura.Itens.AddRange(itens[fatura.Id]);
        }
    }
}
