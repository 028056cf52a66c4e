/*
 * Stops an outgoing return invoice from returning more of any item than the purchase invoice it
 * references. It does this only when the DEVOLUCAO_COM_TRIBUTACAO_DA_NOTA_DE_ORIGEM parameter is
 * on. Valida finds the single referenced access key and loads the purchase invoice for the note's
 * client and that key. It maps the return lines to purchase items through
 * NFeService.AssociaItensDaNotaOriginal and sums quantities per purchase item for this note and
 * for every other non-cancelled return that references the same key. It throws one exception
 * listing every excess. When the parameter is off, no single key exists or no purchase invoice is
 * found, it returns without checking.
 */
using Domain.Compras;
using Domain.interfaces;
using Domain.Vendas;
using Infra.TypeExtension;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldeVik.localServices
{
    public class SaldoDeDevolucaoValidator
    {
        private readonly IRepositorio repositorio;

        public SaldoDeDevolucaoValidator(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        public void Valida(NotaFiscalDeSaidaBO nota)
        {
            if (!repositorio.ParametrosDeSistema.ValorDeParametroAsBool("DEVOLUCAO_COM_TRIBUTACAO_DA_NOTA_DE_ORIGEM"))
            {
                return;
            }

            var chaveReferenciada = DescobreChaveReferenciada(nota);
            if (chaveReferenciada == null)
            {
                return;
            }

            var notaDeCompra = repositorio.NotasFiscaisDeCompra.ConsultaNota(nota.IdCliente, chaveReferenciada);
            if (notaDeCompra == null)
            {
                return;
            }

            var itensDaCompra = ListaItensDaCompra(notaDeCompra);
            var quantidadesDestaNota = CalculaQuantidadesPorItem(nota.Itens.ToList(), itensDaCompra);
            var quantidadesDasOutrasNotas = CalculaQuantidadesPorItensDeOutrasNotas(nota, chaveReferenciada, itensDaCompra);

            var excessos = ListaQuantidadesExcedidas(notaDeCompra, itensDaCompra, quantidadesDestaNota, quantidadesDasOutrasNotas);
            if (excessos.Any())
            {
                throw new Exception($"Quantidade devolvida maior que a da nota de compra {notaDeCompra.NumeroNotaFiscal}:\n{excessos.ToSeparatedString("\n")}");
            }
        }

        /// <summary>
        /// Returns null unless the note is a return and exactly one distinct trimmed, non-blank key
        /// is referenced. Repeats of one key count once, and two different keys skip the check.
        /// </summary>
        private string DescobreChaveReferenciada(NotaFiscalDeSaidaBO nota)
        {
            if (!nota.IsDevolucao)
            {
                return null;
            }

            var chaves = nota.NotasReferenciadas
                .Where(n => !string.IsNullOrWhiteSpace(n.ChaveDeAcesso))
                .Select(n => n.ChaveDeAcesso.Trim())
                .Distinct()
                .ToList();
            if (chaves.Count != 1)
            {
                return null;
            }

            return chaves[0];
        }

        /// <summary>
        /// Ordering by Id keeps each purchase item at the same position in every call. Those
        /// positions are read one-based through Key - 1 in ListaQuantidadesExcedidas.
        /// </summary>
        private List<(int? IdItem, decimal Quantidade, decimal ValorUnitario, string Especificacoes)> ListaItensDaCompra(NotaFiscalDeCompraBO notaDeCompra)
        {
            return notaDeCompra.Itens
                .OrderBy(i => i.Id)
                .Select(i => (i.IdItem, i.Quantidade, i.ValorUnitario, i.Especificacoes))
                .ToList();
        }

        private Dictionary<int, decimal> CalculaQuantidadesPorItem(
            IList<NotaFiscalDeSaidaBO.Item> itensDaDevolucao,
            List<(int? IdItem, decimal Quantidade, decimal ValorUnitario, string Especificacoes)> itensDaCompra)
        {
            // Sums returned quantity per associated purchase item; two return lines of 3 and 2
            // mapped to item 1 give {1: 5}.
            return NFeService.AssociaItensDaNotaOriginal(itensDaDevolucao, itensDaCompra)
                .GroupBy(a => a.Value)
                .Select(grupo => (DescricaoItemNaNotaDeCompra: grupo.Key, QtdDevolvida: grupo.Sum(a => a.Key.Quantidade)))
                .ToDictionary(q => q.DescricaoItemNaNotaDeCompra, q => q.QtdDevolvida);
        }

        private Dictionary<int, decimal> CalculaQuantidadesPorItensDeOutrasNotas(
            NotaFiscalDeSaidaBO nota,
            string chaveReferenciada,
            List<(int? IdItem, decimal Quantidade, decimal ValorUnitario, string Especificacoes)> itensDaCompra)
        {
            // Excludes the note being validated, by Id, along with non-return notes and those
            // whose NF-e status is "Cancelada".
            var notas = repositorio.NotasFiscaisDeSaida
                .ListaNotasQueReferenciam(chaveReferenciada)
                .Where(n => n.Id != nota.Id && n.IsDevolucao && n.SituacaoNFe != "Cancelada");

            var quantidadesPorItem = new Dictionary<int, decimal>();
            foreach (var n in notas)
            {
                var quantidadesPorItemDestaNota = CalculaQuantidadesPorItem(n.Itens.ToList(), itensDaCompra);
                foreach (var iq in quantidadesPorItemDestaNota)
                {
                    // A missing key leaves quantidade at 0, so the first note for an item just
                    // sets its total.
                    quantidadesPorItem.TryGetValue(iq.Key, out var quantidade);
                    quantidadesPorItem[iq.Key] = quantidade + iq.Value;
                }
            }

            return quantidadesPorItem;
        }

        private List<string> ListaQuantidadesExcedidas(
            NotaFiscalDeCompraBO notaDeCompra,
            List<(int? IdItem, decimal Quantidade, decimal ValorUnitario, string Especificacoes)> itensDaCompra,
            Dictionary<int, decimal> quantidadesDestaNota,
            Dictionary<int, decimal> quantidadesDasOutrasNotas)
        {
            var excessos = new List<string>();
            // Only items returned in this note are checked; an item returned only in other notes
            // is never reported.
            foreach (var i in quantidadesDestaNota)
            {
                var itemComprado = itensDaCompra[i.Key - 1];
                quantidadesDasOutrasNotas.TryGetValue(i.Key, out var quantidadeDevolvidaEmOutrasNotas);
                if (i.Value + quantidadeDevolvidaEmOutrasNotas <= itemComprado.Quantidade)
                {
                    continue;
                }
                // With 10 bought, 8 returned elsewhere and 4 in this note, 12 exceeds 10, so the
                // item is reported with saldo 2. The saldo never drops below zero.
                var saldo = Math.Max(itemComprado.Quantidade - quantidadeDevolvidaEmOutrasNotas, 0);
                // Quantities use group separators and up to four decimals.
                excessos.Add($"Item {i.Key} - {itemComprado.Especificacoes}: comprado {itemComprado.Quantidade:#,##0.####}, devolvido em outras notas {quantidadeDevolvidaEmOutrasNotas:#,##0.####}, saldo {saldo:#,##0.####}, nesta nota {i.Value:#,##0.####}");
            }

            return excessos;
        }
    }
}
