/*
 * Adds lazily loaded collections, derived totals and flags, and methods for attaching child
 * records to an outgoing invoice business object. Invoices and stock movements are fetched from
 * `repositorio` on first read and cached in backing fields. Weight, tax and receivable figures are
 * computed fresh from `Itens`, `Volumes` and `Duplicatas` on every read. Each `Adiciona*` method
 * puts a child into its list, stamps it with the current `Id` and `repositorio`, and subscribes
 * its `NotaChanged` handler to `PropertyChanged`. The matching `Remove*` method takes the child
 * out of its list and drops one such subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Constants.VO;
using DataTransfer.DTO;
using Domain.Estoques;

namespace Domain.Vendas
{
    public partial class NotaFiscalDeSaidaBO : BasicBO
    {
        /// <summary>
        /// Loaded once and cached. Only a null field triggers a query, so an empty list is also
        /// kept and later repository changes are not seen.
        /// </summary>
        public List<FaturaBO> Faturas
        {
            get
            {
                if (faturas != null)
                    return faturas;
                faturas = repositorio.Faturas.ListaFaturasDeNotaFiscalDeSaida(Id);
                return faturas;
            }
        }

        public List<MovimentoDeEstoqueBO> MovimentosDeEstoque
        {
            get
            {
                if (movimentosDeEstoque != null)
                    return movimentosDeEstoque;
                // Movements are looked up by an origin label plus this note's `Id`. `Associa` runs
                // only on the read that fills the cache, after the field is already assigned.
                movimentosDeEstoque = repositorio.MovimentosDeEstoque.ListaMovimentos("Nota Fiscal de Saída", Id);
                repositorio.Associa(movimentosDeEstoque);
                return movimentosDeEstoque;
            }
        }

        public decimal ValorTotalDasDuplicatas
        {
            get
            {
                // Any exception while summing is swallowed and reported as zero, including a null
                // `Duplicatas` collection.
                try
                {
                    return Duplicatas.Select(d => d.ValorPrincipal).Sum();
                }
                catch
                {
                    return decimal.Zero;
                }
            }
        }

        /// <summary>
        /// Builds a new filtered list on each read, so adding to or removing from the result leaves
        /// `Itens` unchanged.
        /// </summary>
        public List<Item> ItensComIndicacaoDeLocalDeArmazenagem => 
            Itens.Where(i => i.IdLocalDeArmazenagem.HasValue).ToList();

        /// <summary>
        /// Items with a null lavoura list and items with an empty one are both left out.
        /// </summary>
        public List<Item> ItensComIndicacaoDeLavouraDeOrigem => 
            Itens.Where(i => i.LavourasDeOrigem != null && i.LavourasDeOrigem.Any()).ToList();

        public bool IsSaida => TipoDeNotaFiscal == TipoDeNotaFiscalVO.Saida.Id;

        public bool IsEntrada => TipoDeNotaFiscal == TipoDeNotaFiscalVO.Entrada.Id;

        public bool IsDevolucao => Finalidade == FinalidadeDeNFeVO.Devolucao.Codigo;

        public bool IsDevolucaoDeAtivoImobilizado
        {
            get
            {
                // True only for a devolução note where at least one item's output CFOP equals one
                // of these two codes. Items with no `CfopSaida` never match.
                List<int> cfops = new List<int>
                {
                    5555,
                    6555
                };
                return IsDevolucao && Itens.Any(i => i.CfopSaida.HasValue && cfops.Contains(i.CfopSaida.Value));
            }
        }

        public bool IsNotaFiscalFatura => IdTipo == TipoDeNotaFiscalDeSaidaVO.NotaFiscalFatura.Id;

        /// <summary>
        /// Zero or negative account ids are skipped. Repeated ids are not merged.
        /// </summary>
        public List<int> IdsContasAReceber =>
            Duplicatas.Where(d => d.IdContaAReceber > 0)
                      .Select(d => d.IdContaAReceber)
                      .ToList();

        /// <summary>
        /// Flattens every item's appropriations into contract ids and removes repeats. For example,
        /// two items both appropriated to contract 7 give a single 7.
        /// </summary>
        public List<int> IdsContratosDeVendaDeGraos =>
            Itens.SelectMany(i => i.ApropriacoesAContratos, (i, a) => a.IdContrato).Distinct().ToList();

        public PesoTransportadoDTO.Peso PesoTransportado
        {
            get
            {
                // A volume with a null weight counts as zero. The result is null only when there
                // are no volumes at all, and that null is what sends the code to the item-weight
                // fallback.
                decimal? calculaVolumeBruto() =>
                    Volumes != null && Volumes.Any()
                    ? Volumes.Sum(v => v.PesoBruto.GetValueOrDefault())
                    : null as decimal?;
                decimal? calculaVolumeLiquido() =>
                    Volumes != null && Volumes.Any()
                    ? Volumes.Sum(v => v.PesoLiquido.GetValueOrDefault())
                    : null as decimal?;
                decimal? calculaPesoEmKg() =>
                    Itens != null && Itens.Any()
                    ? Itens.Sum(i => i.PesoEmKg)
                    : default(decimal?);

                // Volume totals take precedence over the item weights, and the result is 0 when
                // neither has data. The cast truncates decimals. Example: gross 1501.3 becomes
                // 1501 and net 1400.9 becomes 1400, so `Tara` is 101. If volumes exist but all
                // their weights are null, the sum is 0 and the item weights are not used.
                var pesoBrutoOuPesoEmKg = (int)(calculaVolumeBruto() ?? calculaPesoEmKg()).GetValueOrDefault();
                var pesoLiquidoOuPesoEmKg = (int)(calculaVolumeLiquido() ?? calculaPesoEmKg()).GetValueOrDefault();

                return new PesoTransportadoDTO.Peso
                {
                    PesoBruto = pesoBrutoOuPesoEmKg,
                    Tara = pesoBrutoOuPesoEmKg - pesoLiquidoOuPesoEmKg,
                    PesoLiquido = pesoLiquidoOuPesoEmKg
                };
            }
        }

        /// <summary>
        /// Adds `ValorIcmsSt` only for items whose CST is the ST-10 code. The result is 0 when no
        /// item has that CST.
        /// </summary>
        public decimal ValorIcms10 =>
            Itens.Where(i => i.CstIcms == CstIcmsVO.SubstituicaoTributaria10.Codigo).Sum(i => i.ValorIcmsSt);

        /// <summary>
        /// Decides whether this note counts toward the given contract. A contract weighed at
        /// origin, or a note with `DispensaConfirmacao`, is judged only by the note's own item
        /// appropriations. A contract weighed at destination is judged through the delivery
        /// confirmation items.
        /// </summary>
        public bool IsRelacionadaAContratoDeVenda(int idContrato)
        {
            var contrato = repositorio.ContratosDeVendaDeGraos.Consulta(idContrato);

            if ((contrato.IsPesoEClassificacaoNaOrigem || DispensaConfirmacao) &&
                Itens.Any(i => i.ApropriacaoDoContrato(idContrato) != null))
            {
                return true;
            }
            // With confirmation waived and no matching item appropriation, the confirmation items
            // are never examined.
            if (DispensaConfirmacao)
            {
                return false;
            }
            if (contrato.IsPesoEClassificacaoNoDestino)
            {
                foreach (var item in Itens.Where(i => i.ItemDeConfirmacaoDeEntrega != null))
                {
                    // A match on the confirmation item's own appropriations decides the case at
                    // once.
                    if (item.ItemDeConfirmacaoDeEntrega.ApropriacoesAContratos.Any(a => a.IdContrato == idContrato))
                    {
                        return true;
                    }
                    // A confirmation item with no appropriations defers to the note item's
                    // appropriation for the same contract.
                    if ((item.ItemDeConfirmacaoDeEntrega.ApropriacoesAContratos?.Count ?? 0) == 0 && 
                        item.ApropriacaoDoContrato(idContrato) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsPossuiIbsCbs => 
            Itens.Any(i => i.IbsCbs != null);

        /// <summary>
        /// Created on first read with a reference back to this note, then reused on every later
        /// read.
        /// </summary>
        public IBSCBSTotBO IBSCBSTot => 
            ibsCbsTot ?? (ibsCbsTot = new IBSCBSTotBO(this));

        /// <summary>
        /// The item is wired back to this note: its id, its object reference and the shared
        /// repository are set, and it gets note change notifications. `IdNota` takes whatever `Id`
        /// holds at call time. Adding the same item twice puts it in the list twice and subscribes
        /// its handler twice.
        /// </summary>
        public void AdicionaItem(Item item)
        {
            Itens.Add(item);
            item.IdNota = Id;
            item.Nota = this;
            item.Repositorio = repositorio;
            // Credit and debit codifications receive the repository only when they are present.
            if (item.CodificacaoDoCredito != null)
            {
                item.CodificacaoDoCredito.Repositorio = repositorio;
            }
            if (item.CodificacaoDoDebito != null)
            {
                item.CodificacaoDoDebito.Repositorio = repositorio;
            }
            PropertyChanged += item.NotaChanged;
        }

        /// <summary>
        /// Each element goes through `AdicionaItem`, so every one gets the same wiring.
        /// </summary>
        public void AdicionaItens(IEnumerable<Item> itens)
        {
            foreach (var item in itens)
            {
                AdicionaItem(item);
            }
        }

        /// <summary>
        /// Wired like an item, except no object reference back to the note is set.
        /// </summary>
        public void AdicionaDuplicata(Duplicata duplicata)
        {
            Duplicatas.Add(duplicata);
            duplicata.IdNota = Id;
            duplicata.Repositorio = repositorio;
            PropertyChanged += duplicata.NotaChanged;
        }

        public void AdicionaDuplicatas(IEnumerable<Duplicata> duplicatas)
        {
            foreach (var duplicata in duplicatas)
            {
                AdicionaDuplicata(duplicata);
            }
        }

        /// <summary>
        /// Same pattern as duplicatas. Volume weights feed `PesoTransportado`.
        /// </summary>
        public void AdicionaVolume(Volume volume)
        {
            Volumes.Add(volume);
            volume.IdNota = Id;
            volume.Repositorio = repositorio;
            PropertyChanged += volume.NotaChanged;
        }

        public void AdicionaVolumes(IEnumerable<Volume> volumes)
        {
            foreach (var volume in volumes)
            {
                AdicionaVolume(volume);
            }
        }

        /// <summary>
        /// Same pattern as duplicatas, applied to `Eventos`.
        /// </summary>
        public void AdicionaEvento(Evento evento)
        {
            Eventos.Add(evento);
            evento.IdNota = Id;
            evento.Repositorio = repositorio;
            PropertyChanged += evento.NotaChanged;
        }

        public void AdicionaEventos(IEnumerable<Evento> eventos)
        {
            foreach (var evento in eventos)
            {
                AdicionaEvento(evento);
            }
        }

        /// <summary>
        /// Same pattern, applied to referenced notes.
        /// </summary>
        public void AdicionaNotaReferenciada(NotaReferenciada notaReferenciada)
        {
            NotasReferenciadas.Add(notaReferenciada);
            notaReferenciada.IdNota = Id;
            notaReferenciada.Repositorio = repositorio;
            PropertyChanged += notaReferenciada.NotaChanged;
        }

        public void AdicionaNotasReferenciadas(IEnumerable<NotaReferenciada> notasReferenciadas)
        {
            foreach (var notaReferenciada in notasReferenciadas)
            {
                AdicionaNotaReferenciada(notaReferenciada);
            }
        }

        /// <summary>
        /// Same pattern, applied to retenções.
        /// </summary>
        public void AdicionaRetencao(RetencaoBO retencao)
        {
            Retencoes.Add(retencao);
            retencao.IdNota = Id;
            retencao.Repositorio = repositorio;
            PropertyChanged += retencao.NotaChanged;
        }

        public void AdicionaRetencoes(IEnumerable<RetencaoBO> retencoes)
        {
            foreach (var retencao in retencoes)
            {
                AdicionaRetencao(retencao);
            }
        }

        /// <summary>
        /// `List.Remove` drops only the first occurrence and `-=` drops one subscription, so each
        /// call undoes exactly one `AdicionaItem`. `IdNota`, `Nota` and `Repositorio` on the
        /// removed item keep their values. If the item is not in the list, the unsubscribe still
        /// runs.
        /// </summary>
        public void RemoveItem(Item item)
        {
            Itens.Remove(item);
            PropertyChanged -= item.NotaChanged;
        }

        public void RemoveItens(IEnumerable<Item> itens)
        {
            foreach (var item in itens)
            {
                RemoveItem(item);
            }
        }

        /// <summary>
        /// Undoes one `AdicionaDuplicata`. `IdNota` and `Repositorio` stay set on the removed
        /// duplicata.
        /// </summary>
        public void RemoveDuplicata(Duplicata duplicata)
        {
            Duplicatas.Remove(duplicata);
            PropertyChanged -= duplicata.NotaChanged;
        }

        public void RemoveDuplicatas(IEnumerable<Duplicata> duplicatas)
        {
            foreach (var duplicata in duplicatas)
            {
                RemoveDuplicata(duplicata);
            }
        }

        /// <summary>
        /// Undoes one `AdicionaVolume`, which changes the weights that `PesoTransportado` will
        /// report.
        /// </summary>
        public void RemoveVolume(Volume volume)
        {
            Volumes.Remove(volume);
            PropertyChanged -= volume.NotaChanged;
        }

        public void RemoveVolumes(IEnumerable<Volume> volumes)
        {
            foreach (var volume in volumes)
            {
                RemoveVolume(volume);
            }
        }

        /// <summary>
        /// Undoes one `AdicionaEvento` by removing one list entry and one subscription.
        /// </summary>
        public void RemoveEvento(Evento evento)
        {
            Eventos.Remove(evento);
            PropertyChanged -= evento.NotaChanged;
        }

        public void RemoveEventos(IEnumerable<Evento> eventos)
        {
            foreach (var evento in eventos)
            {
                RemoveEvento(evento);
            }
        }

        /// <summary>
        /// Undoes one `AdicionaNotaReferenciada` in the same way.
        /// </summary>
        public void RemoveNotaReferenciada(NotaReferenciada notaReferenciada)
        {
            NotasReferenciadas.Remove(notaReferenciada);
            PropertyChanged -= notaReferenciada.NotaChanged;
        }

        public void RemoveNotasReferenciadas(IEnumerable<NotaReferenciada> notasReferenciadas)
        {
            foreach (var notaReferenciada in notasReferenciadas)
            {
                RemoveNotaReferenciada(notaReferenciada);
            }
        }

        /// <summary>
        /// Undoes one `AdicionaRetencao` in the same way.
        /// </summary>
        public void RemoveRetencao(RetencaoBO retencao)
        {
            Retencoes.Remove(retencao);
            PropertyChanged -= retencao.NotaChanged;
        }

        /// <summary>
        /// Each element goes through `RemoveRetencao`, one removal and one unsubscribe per element.
        /// </summary>
        public void RemoveRetencoes(IEnumerable<RetencaoBO> retencoes)
        {
            foreach (var retencao in retencoes)
            {
                RemoveRetencao(retencao);
            }
        }
    }
}
