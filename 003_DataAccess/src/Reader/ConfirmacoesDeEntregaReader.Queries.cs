/*
 * Supplies the base data of ConfirmacoesDeEntregaReader: sale-note items with whatever confirmed
 * them, the allocation of confirmed quantities to sale contracts, and return notes split by
 * contract with the sale notes they reference. The two properties build a fresh, unexecuted query
 * on each access, so callers can filter or join further before it runs. ObterDevolucoes runs its
 * queries at once and assembles the result in memory.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class ConfirmacoesDeEntregaReader
    {
        /// <summary>
        /// Every item of the sale notes (not cancelled), with the delivery confirmation item that
        /// confirmed it, when there is one.
        /// </summary>
        IQueryable<ConfirmacoesDeEntregaDTO.Confirmacao> QueryConfirmacoes
        {
            get
            {
                // Only notes of type 1 that have a state registration and are not cancelled count,
                // and a note with no situation counts as not cancelled. Both joins are left joins,
                // so an unconfirmed item appears once with null confirmation fields, and an item
                // with several confirmation items appears once for each.
                return from nota in Db.GetTable<NotaFiscalDeSaidaEntity>()
                       join item in Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>() on nota.Id equals item.IdNota
                       join itemConfirmado in Db.GetTable<ItemDeConfirmacaoDeEntregaEntity>() on item.Id equals itemConfirmado.IdItemDeNota into itensConfirmados
                       from itemConfirmado in itensConfirmados.DefaultIfEmpty()
                       join confirmacao in Db.GetTable<ConfirmacaoDeEntregaEntity>() on itemConfirmado.IdConfirmacao equals confirmacao.Id into confirmacoes
                       from confirmacao in confirmacoes.DefaultIfEmpty()
                       where nota.TipoDeNotaFiscal == 1 && nota.IdInscricaoEstadual != null && (nota.SituacaoNFe == null || nota.SituacaoNFe != "Cancelada")
                       select new ConfirmacoesDeEntregaDTO.Confirmacao
                       {
                           // IdInscricaoEstadual.Value holds because the where clause excludes
                           // null; the casts to int? and DateTime? let rows without a confirmation
                           // carry null.
                           IdNota = nota.Id,
                           NumeroNotaFiscal = nota.NumeroNotaFiscal,
                           SerieNotaFiscal = nota.SerieNotaFiscal,
                           IdEmpresa = nota.IdEmpresa,
                           IdCliente = nota.IdCliente,
                           IdInscricaoEstadual = nota.IdInscricaoEstadual.Value,
                           DataDeSaida = nota.DataDeSaida,
                           IdItemDeNota = item.Id,
                           Especificacoes = item.Especificacoes,
                           QuantidadeDaNota = item.Quantidade,
                           IdItemDeConfirmacao = (int?)itemConfirmado.Id,
                           DataDaEntrega = (System.DateTime?)confirmacao.DataDaEntrega,
                           QuantidadeConfirmada = itemConfirmado.Quantidade
                       };
            }
        }

        /// <summary>The allocations of delivered quantities to contracts.</summary>
        IQueryable<ConfirmacoesDeEntregaDTO.ApropriacaoPorContrato> QueryApropriacoes
        {
            get
            {
                // Inner join: an allocation whose contract row is missing is not returned.
                return from apropriacao in Db.GetTable<ApropriacaoDeEntregaAContratoDeVendaEntity>()
                       join contrato in Db.GetTable<ContratoDeVendaDeGraosEntity>() on apropriacao.IdContrato equals contrato.Id
                       orderby apropriacao.Id
                       select new ConfirmacoesDeEntregaDTO.ApropriacaoPorContrato
                       {
                           IdItemDeConfirmacaoDeEntrega = apropriacao.IdItemDeConfirmacaoDeEntrega,
                           IdContrato = apropriacao.IdContrato,
                           NumeroDoContrato = contrato.Numero,
                           Quantidade = apropriacao.Quantidade
                       };
            }
        }

        /// <summary>
        /// The return notes (finality 4) whose items are split among contracts, one per note and
        /// contract, with the sale notes they name by access key.
        /// </summary>
        List<ConfirmacoesDeEntregaDTO.Devolucao> ObterDevolucoes()
        {
            // One row per contract split of each item of a non-cancelled finality 4 note; items
            // without a split are not read.
            var partes = (from nota in Db.GetTable<NotaFiscalDeSaidaEntity>()
                          join item in Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>() on nota.Id equals item.IdNota
                          join rateio in Db.GetTable<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>() on item.Id equals rateio.IdItemDeNota
                          where nota.Finalidade == 4 && (nota.SituacaoNFe == null || nota.SituacaoNFe != "Cancelada")
                          select new { nota.Id, nota.NumeroNotaFiscal, nota.DataDeEmissao, rateio.IdContrato, rateio.Quantidade, rateio.ValorLiquido }).ToList();
            // The distinct note ids restrict the reference query to these notes only.
            var idsNotas = partes.Select(p => p.Id).Distinct().ToList();
            // References are matched to sale notes by access key and grouped by return note. A
            // note without references gets an empty list from the lookup, and a key shared by
            // several sale notes yields several parts.
            var referencias = (from referenciada in Db.GetTable<NotaFiscalDeSaidaReferenciadaEntity>()
                               join saida in Db.GetTable<NotaFiscalDeSaidaEntity>() on referenciada.ChaveDeAcesso equals saida.ChaveDeAcesso
                               where idsNotas.Contains(referenciada.IdNota)
                               select new { referenciada.IdNota, IdNotaDeSaida = saida.Id, saida.ChaveDeAcesso }).ToList().ToLookup(r => r.IdNota);
            // Number and date belong to the note, so there is one group per note and contract. A
            // note split 10 and 5 to contract A and 3 to contract B gives A with 15 and B with 3,
            // both carrying the same referenced sale notes.
            return partes.GroupBy(p => new { p.Id, p.NumeroNotaFiscal, p.DataDeEmissao, p.IdContrato })
                .Select(g => new ConfirmacoesDeEntregaDTO.Devolucao
                {
                    IdNota = g.Key.Id,
                    NumeroNotaFiscal = g.Key.NumeroNotaFiscal,
                    DataDeEmissao = g.Key.DataDeEmissao,
                    IdContrato = g.Key.IdContrato,
                    Quantidade = g.Sum(p => p.Quantidade),
                    ValorLiquido = g.Sum(p => p.ValorLiquido),
                    PartesPorNotaDeSaida = referencias[g.Key.Id].Select(r => new ConfirmacoesDeEntregaDTO.ParteDeNotaDeSaida { IdNotaDeSaida = r.IdNotaDeSaida, ChaveDeAcesso = r.ChaveDeAcesso }).ToList()
                }).ToList();
        }
    }
}
