/*
 * Builds a FIFO (PEPS) stock movement report for a filter period, passing data between steps
 * through instance fields. Consulta stores the filter and calls recuperaMovimentos. Then
 * carregaMovimentos gives each item with movements from the start date running quantity and value
 * balances opened from earlier movements. carregaSuprimentos matches earlier exits against entries
 * oldest first and keeps per-item queues of what remains. atribuiSuprimentos labels each period
 * exit with the entries that supply it, splitting an exit that spans several. Each step reads what
 * the previous one filled, and relatorio and suprimentosDic are never cleared, so a second
 * Consulta on one instance would Add item keys already present.
 */
using System;
using System.Collections.Generic;
using Domain.Estoques;
using Domain.interfaces;
using System.Linq;
using DataAccess.Context;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class RelatorioDeMovimentacaoDeEstoquePepsReader : BasicReader
    {

        private readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// Set by Consulta; the steps read its DataInicial to split earlier movements from period
        /// ones.
        /// </summary>
        private FiltroDoRelatorioDeMovimentacaoDeEstoquePepsDTO filtro;

        /// <summary>
        /// The item list starts empty so carregaMovimentos can add to it.
        /// </summary>
        private readonly RelatorioDeMovimentacaoDeEstoquePepsDTO relatorio = new RelatorioDeMovimentacaoDeEstoquePepsDTO { ItensDeEstoque = new List<RelatorioDeMovimentacaoDeEstoquePepsDTO.ItemDeEstoque>() };

        /// <summary>
        /// Read as holding movements from both before and after the start date, grouped by item in
        /// both carregaMovimentos and carregaSuprimentos.
        /// </summary>
        private List<RelatorioDeMovimentacaoDeEstoquePepsDTO.Movimento> movimentos;

        /// <summary>
        /// Per item id, the entries still able to supply stock, oldest first; atribuiSuprimentos
        /// consumes from these queues.
        /// </summary>
        private readonly Dictionary<int, Queue<Movimento>> suprimentosDic = new Dictionary<int, Queue<Movimento>>();

        public RelatorioDeMovimentacaoDeEstoquePepsDTO Consulta(FiltroDoRelatorioDeMovimentacaoDeEstoquePepsDTO filtro)
        {
            this.filtro = filtro;
            recuperaMovimentos();
            carregaMovimentos();
            carregaSuprimentos();
            atribuiSuprimentos();
            relatorio.ItensDeEstoque = relatorio.ItensDeEstoque.OrderBy(i => i.NomeDoGrupo).ThenBy(i => i.Nome).ToList();
            return relatorio;
        }

        private void carregaMovimentos()
        {
            foreach (var grupo in movimentos.ToLookup(i => i.IdItemDeEstoque))
            {
                // Ordered by date and then Id so the running balance follows posting order.
                var movimentosHistoricos = grupo.Where(i => i.DataReferencia >= filtro.DataInicial).OrderBy(i => i.DataReferencia).ThenBy(i => i.Id);
                // An item with only earlier movements gets no report line.
                if (movimentosHistoricos.Any())
                {
                    var itemDeEstoqueBo = repositorio.ItensDeEstoque.Consulta(grupo.Key);
                    if (itemDeEstoqueBo == null)
                        throw new Exception($"Item de estoque {grupo.Key} não encontrado!");
                    itemDeEstoqueBo.Repositorio = itemDeEstoqueBo.Repositorio ?? repositorio;
                    var itemDeEstoque = new RelatorioDeMovimentacaoDeEstoquePepsDTO.ItemDeEstoque
                        {
                            AbreviaturaDaUnidade = itemDeEstoqueBo.Unidade.Abreviatura,
                            Id = grupo.Key,
                            Movimentos = new List<RelatorioDeMovimentacaoDeEstoquePepsDTO.Movimento>(),
                            Nome = itemDeEstoqueBo.Nome,
                            NomeDoGrupo = itemDeEstoqueBo.GrupoDeEstoque.Nome
                        };
                    relatorio.ItensDeEstoque.Add(itemDeEstoque);

                    var historico = grupo.Where(i => i.DataReferencia < filtro.DataInicial);
                    // Opening balance: entries add and any other nature subtracts; e.g. entries of
                    // 10 and 5 and an exit of 3 before the start give 12.
                    var quantidadeSaldo = historico.Any() ? historico.Sum(i => i.Natureza == "ENTRADA" ? i.QuantidadeDaMovimentacao : -i.QuantidadeDaMovimentacao) : 0;
                    var valorSaldo = historico.Any() ? historico.Sum(i => i.Natureza == "ENTRADA" ? i.ValorTotalDaMovimentacao : -i.ValorTotalDaMovimentacao) : 0;

                    foreach (var movimento in movimentosHistoricos)
                    {
                        // Each row's balance is the previous balance plus its own signed amount;
                        // e.g. an opening 12 followed by an exit of 4 shows 8.
                        movimento.QuantidadeSaldo = quantidadeSaldo + (movimento.Natureza == "ENTRADA" ? movimento.QuantidadeDaMovimentacao : -movimento.QuantidadeDaMovimentacao);
                        movimento.ValorSaldo = valorSaldo + (movimento.Natureza == "ENTRADA" ? movimento.ValorTotalDaMovimentacao : -movimento.ValorTotalDaMovimentacao);
                        quantidadeSaldo = movimento.QuantidadeSaldo;
                        valorSaldo = movimento.ValorSaldo;

                        itemDeEstoque.Movimentos.Add(movimento);
                    }
                }
            }
        }

        private void carregaSuprimentos()
        {
            // Working copies for matching: QuantidadeSaldo starts at the full quantity and tracks
            // what is left of an entry; DataReferencia.Value throws if a movement has no date.
            var lstMovimentos = movimentos.Select(movimento => new Movimento
            {
                DataReferencia = movimento.DataReferencia.Value,
                IdItemDeEstoque = movimento.IdItemDeEstoque,
                IdMovimento = movimento.Id,
                Natureza = movimento.Natureza,
                NumeroDocumento = movimento.NumeroDocumento,
                Origem = movimento.Origem,
                Quantidade = movimento.QuantidadeDaMovimentacao,
                QuantidadeSaldo = movimento.QuantidadeDaMovimentacao,
                Valor = movimento.ValorTotalDaMovimentacao
            }).ToLookup(m => m.IdItemDeEstoque).ToList();

            foreach (var grupo in lstMovimentos)
            {
                // Entries of every date are queued, but only earlier exits are matched here; exits
                // of the period are matched in atribuiSuprimentos.
                var entradas = new Queue<Movimento>(grupo.Where(m => m.Natureza == "ENTRADA").OrderBy(e => e.DataReferencia).ThenBy(e => e.IdMovimento));
                var saidas = new Queue<Movimento>(grupo.Where(m => m.Natureza == "SAIDA" && m.DataReferencia < filtro.DataInicial).OrderBy(e => e.DataReferencia).ThenBy(e => e.IdMovimento));

                // Example: entries of 10 and 5 against an earlier exit of 12; the exit is cut to 2
                // and the first entry dropped, then the second entry keeps 3. Exits left over once
                // the entries run out are dropped.
                while (entradas.Any() && saidas.Any())
                {
                    var entrada = entradas.Peek();
                    var saida = saidas.Peek();

                    if (entrada.QuantidadeSaldo == saida.Quantidade)
                    {
                        entradas.Dequeue();
                        saidas.Dequeue();
                    }
                    else if (entrada.QuantidadeSaldo > saida.Quantidade)
                    {
                        entrada.QuantidadeSaldo -= saida.Quantidade;
                        saidas.Dequeue();
                    }
                    else if (entrada.QuantidadeSaldo < saida.Quantidade)
                    {
                        saida.Quantidade -= entrada.QuantidadeSaldo;
                        entradas.Dequeue();
                    }
                }
                // An entry partly consumed before the period offers only what is left of it (and
                // the same share of its value) to the exits of the period.
                foreach (var entrada in entradas.Where(e => e.QuantidadeSaldo != e.Quantidade))
                {
                    // Continuing the example, the entry of 5 worth 50 with 3 left becomes 3 worth
                    // 50 * 3 / 5 = 30, rounded to two decimals.
                    entrada.Valor = Math.Round(entrada.Valor * entrada.QuantidadeSaldo / entrada.Quantidade, 2);
                    entrada.Quantidade = entrada.QuantidadeSaldo;
                }
                suprimentosDic.Add(grupo.Key, entradas);
            }
        }

        private void atribuiSuprimentos()
        {
            foreach (var itemDeEstoque in relatorio.ItensDeEstoque)
            {
                // The list is rebuilt because one exit may become several rows, one per entry it
                // draws on.
                var movimentosHistoricos = itemDeEstoque.Movimentos.ToList();
                itemDeEstoque.Movimentos = new List<RelatorioDeMovimentacaoDeEstoquePepsDTO.Movimento>();

                foreach (var movimento in movimentosHistoricos)
                {
                    // Anything not marked ENTRADA is handled as an exit.
                    if (movimento.Natureza == "ENTRADA")
                    {
                        itemDeEstoque.Movimentos.Add(movimento);
                        continue;
                    }

                    if (!suprimentosDic.ContainsKey(itemDeEstoque.Id))
                    {
                        movimento.DescricaoDoSuprimento = "SEM SUPRIMENTO";
                        itemDeEstoque.Movimentos.Add(movimento);
                        continue;
                    }

                    var suprimentos = suprimentosDic[itemDeEstoque.Id];
                    // Example: an exit of 8 worth 80 against remaining entries of 3 worth 30 and
                    // of 10. A row of 3 worth 30 is labelled with the first entry and that entry
                    // leaves the queue. The exit keeps 5 worth 50, and the second entry drops to
                    // 5.
                    while (true)
                    {
                        // The part of an exit that no entry covers keeps this label.
                        if (!suprimentos.Any())
                        {
                            movimento.DescricaoDoSuprimento = "SEM SUPRIMENTO";
                            itemDeEstoque.Movimentos.Add(movimento);
                            break;
                        }

                        var suprimento = suprimentos.Peek();

                        if (suprimento.Quantidade == movimento.QuantidadeDaMovimentacao)
                        {
                            // The label is the entry's date as dd/MM/yy plus its document number,
                            // or its origin when the number is blank.
                            movimento.DescricaoDoSuprimento = string.IsNullOrWhiteSpace(suprimento.NumeroDocumento) ? $"{suprimento.DataReferencia:dd/MM/yy} - {suprimento.Origem}" : $"{suprimento.DataReferencia:dd/MM/yy} - {suprimento.NumeroDocumento}";
                            itemDeEstoque.Movimentos.Add(movimento);
                            suprimentos.Dequeue();
                            break;
                        }

                        if (suprimento.Quantidade > movimento.QuantidadeDaMovimentacao)
                        {
                            movimento.DescricaoDoSuprimento = string.IsNullOrWhiteSpace(suprimento.NumeroDocumento) ? $"{suprimento.DataReferencia:dd/MM/yy} - {suprimento.Origem}" : $"{suprimento.DataReferencia:dd/MM/yy} - {suprimento.NumeroDocumento}";
                            suprimento.Quantidade -= movimento.QuantidadeDaMovimentacao;
                            // The entry loses the exit's own value, not a share of the entry's
                            // value.
                            suprimento.Valor -= movimento.ValorTotalDaMovimentacao;
                            itemDeEstoque.Movimentos.Add(movimento);
                            break;
                        }

                        if (suprimento.Quantidade < movimento.QuantidadeDaMovimentacao)
                        {
                            // The clone takes the entry's whole remaining quantity and value; the
                            // original keeps the rest and the loop goes on with the next entry.
                            var movimentoClonado = movimento.Clona();
                            movimentoClonado.DescricaoDoSuprimento = string.IsNullOrWhiteSpace(suprimento.NumeroDocumento) ? $"{suprimento.DataReferencia:dd/MM/yy} - {suprimento.Origem}" : $"{suprimento.DataReferencia:dd/MM/yy} - {suprimento.NumeroDocumento}";
                            movimentoClonado.QuantidadeDaMovimentacao = suprimento.Quantidade;
                            movimentoClonado.ValorTotalDaMovimentacao = suprimento.Valor;
                            movimento.QuantidadeDaMovimentacao -= suprimento.Quantidade;
                            movimento.ValorTotalDaMovimentacao -= suprimento.Valor;
                            itemDeEstoque.Movimentos.Add(movimentoClonado);
                            suprimentos.Dequeue();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Working copy of an entry or exit for matching: Quantidade and Valor shrink as stock is
        /// consumed, and QuantidadeSaldo is an entry's remainder during the matching of earlier
        /// exits.
        /// </summary>
        private class Movimento
        {
            public int IdMovimento { get; set; }
            public DateTime DataReferencia { get; set; }
            public int IdItemDeEstoque { get; set; }
            public string Origem { get; set; }
            public string NumeroDocumento { get; set; }
            public string Natureza { get; set; }
            public decimal Quantidade { get; set; }
            public decimal Valor { get; set; }
            public decimal QuantidadeSaldo { get; set; }
        }
    }
}
