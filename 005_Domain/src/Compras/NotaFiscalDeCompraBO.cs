/*
 * Copies a purchase invoice DTO onto this business object, first the header fields and then three
 * child collections: items, tax retentions and referenced invoices. Each collection is reconciled
 * the same way. The existing children are indexed by key (item Id, tax name or note Id), the
 * collection is emptied through its Remove method, and it is rebuilt in DTO order, reusing a
 * matching instance or creating a new one. Children with no DTO counterpart are dropped. Each
 * item's IBS/CBS object is recreated by a local function that also moves the item's
 * PropertyChanged subscription to the new object, and a flag at the end records whether the set of
 * referenced outgoing invoice ids changed.
 */
using DataTransfer.DTO;
using Domain.Vendas;
using System;
using System.Linq;

namespace Domain.Compras
{
    public partial class NotaFiscalDeCompraBO : BasicBO
    {
        /// <summary>
        /// notaDTO, its Empresa, Itens, Retencoes and NotasReferenciadas are all dereferenced
        /// without checks, so any of them being null throws NullReferenceException.
        /// </summary>
        public void Atualiza(NotaFiscalDeCompraDTO notaDTO)
        {
            ChaveDeAcesso = notaDTO.ChaveDeAcesso;
            ClassificacaoContabilDoDesconto = notaDTO.ClassificacaoContabilDoDesconto;
            ClassificacaoContabilDoCredito = notaDTO.ClassificacaoContabilDoCredito;
            CodigoDocumentoFiscalIcms = notaDTO.CodigoDocumentoFiscalIcms;
            DataDeEmissao = notaDTO.DataDeEmissao;
            DataDeEntrada = notaDTO.DataDeEntrada;
            DataDeVencimento = notaDTO.DataDeVencimento;
            Id = notaDTO.Id;
            IdAnoAgricola = notaDTO.IdAnoAgricola;
            IdArquivoPdf = notaDTO.IdArquivoPdf;
            IdArquivoRSE = notaDTO.IdArquivoRSE;
            IdArquivoXml = notaDTO.IdArquivoXml;
            // Only the company's Id is kept, read through the nested Empresa object rather than a
            // flat id field.
            IdEmpresa = notaDTO.Empresa.Id;
            IdFornecedor = notaDTO.IdFornecedor;
            IdInscricaoEstadual = notaDTO.IdInscricaoEstadual;
            IdNotaDeDebito = notaDTO.IdNotaDeDebito;
            IdPesagem = notaDTO.IdPesagem;
            IdRemetente = notaDTO.IdRemetente;
            IdTipoDeEntrada = notaDTO.IdTipoDeEntrada;
            IdUnidadeDeNegocio = notaDTO.IdUnidadeDeNegocio;
            ModalidadeFrete = notaDTO.ModalidadeFrete;
            NaturezaDaOperacao = notaDTO.NaturezaDaOperacao;
            NumeroNotaFiscal = notaDTO.NumeroNotaFiscal;
            Observacao = notaDTO.Observacao;
            InformacoesComplementares = notaDTO.InformacoesComplementares;
            SerieNotaFiscal = notaDTO.SerieNotaFiscal;
            SiglaDoEstadoDeOrigem = notaDTO.SiglaDoEstadoDeOrigem;
            SiglaDoEstadoDeDestino = notaDTO.SiglaDoEstadoDeDestino;
            SituacaoDeCompraSemOrdem = notaDTO.SituacaoDeCompraSemOrdem;
            Tag1 = notaDTO.Tag1;
            TimeStamp = notaDTO.TimeStamp;
            TipoDeOperacao = notaDTO.TipoDeOperacao;
            ValorDoDesconto = notaDTO.ValorDoDesconto;
            ValorImpostosARecuperar = notaDTO.ValorImpostosARecuperar;
            ValorLiquido = notaDTO.ValorLiquido;
            ValorTotalDasRetencoesPersistidas = notaDTO.ValorTotalDasRetencoesPersistidas;
            ValorTotalDosProdutos = notaDTO.ValorTotalDosProdutos;

            // The index is taken before RemoveItens so the existing instances can still be looked
            // up afterwards; ToDictionary throws ArgumentException if two current items share an
            // Id.
            var itensPorId = this.Itens.ToDictionary(i => i.Id);
            RemoveItens();
            IsIbsCbsDosItensAtualizado = true;

            foreach (var itemDTO in notaDTO.Itens)
            {
                // A DTO item whose Id matches an existing item updates that same instance; any
                // other Id gets a new Item.
                var item = itensPorId.ContainsKey(itemDTO.Id) ? itensPorId[itemDTO.Id] : new Item();
                // The item is added before its fields are set, so every assignment below acts on
                // the instance already held by the collection.
                AdicionaItem(item);

                item.CfopEntrada = itemDTO.CfopEntrada;
                item.CfopSaida = itemDTO.CfopSaida;
                // The item stores the result of Clona rather than the DTO's own reference, and
                // gets null when the DTO has none.
                item.ClassificacaoContabil = itemDTO.ClassificacaoContabil?.Clona();
                // The fixed-asset fields read from ItemDeImobilizado become null when it is
                // absent, except LeituraHorimetro, which falls back to 0.0.
                item.CodigoDeFrota = itemDTO.ItemDeImobilizado?.CodigoDeFrota;
                item.CodigoDoProduto = itemDTO.CodigoDoProduto;
                item.DataDaNotaFiscal = itemDTO.DataDaNotaFiscal;
                item.DescricaoDeItemDeImobilizado = itemDTO.ItemDeImobilizado?.Descricao;
                item.Destino = itemDTO.Destino;
                item.Especialidade = itemDTO.ItemDeImobilizado?.Especialidade;
                item.Especificacoes = itemDTO.Especificacoes;
                item.GeraCreditoIcms = itemDTO.GeraCreditoIcms;
                item.GeraCreditoIcmsSt = itemDTO.GeraCreditoIcmsSt;
                item.GeraCreditoIpi = itemDTO.GeraCreditoIpi;
                item.Id = itemDTO.Id;
                item.IdClassificaoDeProduto = itemDTO.ClassificacaoDoProduto?.Id;
                item.IdCliente = itemDTO.IdCliente;
                item.IdItem = itemDTO.IdItem;
                item.IdItemDeImobilizado = itemDTO.ItemDeImobilizado?.Id;
                item.IdItemDeOrdemDeCompra = itemDTO.IdItemDeOrdemDeCompra;
                item.IdLocalDeArmazenagem = itemDTO.IdLocalDeArmazenagem;
                item.IdLocalDeArmazenagemDeOrigem = itemDTO.IdLocalDeArmazenagemDeOrigem;
                item.IdMoedaDaOrdemDeCompra = itemDTO.IdMoedaDaOrdemDeCompra;
                item.IdNota = itemDTO.IdNota;
                item.IdOrdemDeCompra = itemDTO.IdOrdemDeCompra;
                item.IdUnidade = itemDTO.IdUnidade;
                item.IdUnidadeDeMedidaDaOrdemDeCompra = itemDTO.IdUnidadeDeMedidaDaOrdemDeCompra;
                item.LeituraHorimetro = itemDTO.ItemDeImobilizado?.LeituraHorimetro ?? 0.0M;
                // A new MesDeReferenciaBO is built from Mes and Ano, so the item never holds the
                // DTO's object; a null month stays null.
                item.MesDeReferencia = itemDTO.MesDeReferencia == null ? null : new MesDeReferenciaBO
                {
                    Mes = itemDTO.MesDeReferencia.Mes,
                    Ano = itemDTO.MesDeReferencia.Ano
                };
                item.NomeDoLocalDeArmazenagem = itemDTO.NomeDoLocalDeArmazenagem;
                item.IdLote = itemDTO.Lote?.Id;
                item.NumeroDoPedido = itemDTO.NumeroDoPedido;
                item.NumeroESerieDaNotaFiscal = itemDTO.NumeroESerieDaNotaFiscal;
                item.Quantidade = itemDTO.Quantidade;
                item.QuantidadeDescontos = itemDTO.QuantidadeDescontos;
                item.QuantidadeLiquida = itemDTO.QuantidadeLiquida;
                item.TimeStamp = itemDTO.TimeStamp;
                item.Valor = itemDTO.Valor;
                item.ValorAcrescimosEDescontos = itemDTO.ValorAcrescimosEDescontos;
                item.ValorDesconto = itemDTO.ValorDesconto;
                item.ValorFinalLiquido = itemDTO.ValorFinalLiquido;
                item.ValorFrete = itemDTO.ValorFrete;
                item.ValorIcms = itemDTO.ValorIcms;
                item.ValorIcmsSt = itemDTO.ValorIcmsSt;
                item.ValorIpi = itemDTO.ValorIpi;
                item.ValorLiquido = itemDTO.ValorLiquido;
                item.ValorLiquidoEmMoedaEstrangeira = itemDTO.ValorLiquidoEmMoedaEstrangeira;
                item.ValorNaoReembolsavel = itemDTO.ValorNaoReembolsavel;
                item.ValorOutrasDespesas = itemDTO.ValorOutrasDespesas;
                item.ValorRateioFrete = itemDTO.ValorRateioFrete;
                item.ValorSeguro = itemDTO.ValorSeguro;
                item.ValorUnitario = itemDTO.ValorUnitario;
                item.ValorUnitarioMedioDaOrdemDeCompra = itemDTO.ValorUnitarioMedioDaOrdemDeCompra;
                item.ValorPis = itemDTO.ValorPis;
                item.ValorPisSt = itemDTO.ValorPisSt;
                item.ValorCofins = itemDTO.ValorCofins;
                item.ValorCofinsSt = itemDTO.ValorCofinsSt;

                item.CstIcmsOrigem = itemDTO.CstIcmsOrigem;
                item.CstIcmsDestino = itemDTO.CstIcmsDestino;
                item.CstPis = itemDTO.CstPis;
                item.CstCofins = itemDTO.CstCofins;

                item.ValorBcIcms = itemDTO.ValorBcIcms;
                item.ValorBcIcmsSt = itemDTO.ValorBcIcmsSt;
                item.ValorBcPis = itemDTO.ValorBcPis;
                item.ValorBcPisSt = itemDTO.ValorBcPisSt;
                item.ValorBcCofins = itemDTO.ValorBcCofins;
                item.ValorBcCofinsSt = itemDTO.ValorBcCofinsSt;

                item.AliquotaIcms = itemDTO.AliquotaIcms;
                item.AliquotaIcmsSt = itemDTO.AliquotaIcmsSt;
                item.AliquotaPis = itemDTO.AliquotaPis;
                item.AliquotaPisSt = itemDTO.AliquotaPisSt;
                item.AliquotaCofins = itemDTO.AliquotaCofins;
                item.AliquotaCofinsSt = itemDTO.AliquotaCofinsSt;

                // Runs after the tax fields are copied and before the stock product is touched,
                // once per DTO item.
                atualizaIbsCbs(item, itemDTO);

                // The product fields below are only touched when the item has a stock product.
                // Each one takes the DTO value only when that value is not blank, so a blank or
                // whitespace DTO field keeps the current value.
                if (item.ItemDeEstoque != null)
                {
                    item.ItemDeEstoque.CodigoExcecaoIpi = string.IsNullOrWhiteSpace(itemDTO.CodigoExcecaoIpiDoProduto) ? item.ItemDeEstoque.CodigoExcecaoIpi : itemDTO.CodigoExcecaoIpiDoProduto;
                    item.ItemDeEstoque.CodigoNcm = string.IsNullOrWhiteSpace(itemDTO.CodigoNcmDoProduto) ? item.ItemDeEstoque.CodigoNcm : itemDTO.CodigoNcmDoProduto;
                    // GTIN follows a stricter rule: it is filled only while the stock product has
                    // none, and only from a non-null DTO value that is not "SEM GTIN" in any
                    // letter case. For example, an empty GTIN with DTO "sem gtin" stays empty, and
                    // an existing GTIN is never replaced.
                    item.ItemDeEstoque.GTIN = string.IsNullOrWhiteSpace(item.ItemDeEstoque.GTIN) && itemDTO.GTINDoProduto != null && itemDTO.GTINDoProduto.ToUpper() != "SEM GTIN" ? itemDTO.GTINDoProduto : item.ItemDeEstoque.GTIN;
                    item.ItemDeEstoque.Cest = string.IsNullOrWhiteSpace(itemDTO.Cest) ? item.ItemDeEstoque.Cest : itemDTO.Cest;
                    item.ItemDeEstoque.OrigemMercadoria = string.IsNullOrWhiteSpace(itemDTO.OrigemMercadoria) ? item.ItemDeEstoque.OrigemMercadoria : itemDTO.OrigemMercadoria;
                }
            }

            // Retentions are matched by tax name, not Id; ToDictionary throws if two existing
            // retentions share a name.
            var retencoesPorNome = this.Retencoes.Itens.ToDictionary(r => r.NomeDoImposto);
            RemoveRetencoes();

            // The Retencoes container itself is kept and only its totals are overwritten from the
            // DTO.
            Retencoes.PercentagemTotal = notaDTO.Retencoes.PercentagemTotal;
            Retencoes.ValorDaBaseDeCalculo = notaDTO.Retencoes.ValorDaBaseDeCalculo;
            Retencoes.ValorTotal = notaDTO.Retencoes.ValorTotal;

            foreach (var retencaoDTO in notaDTO.Retencoes.Itens)
            {
                var retencao = retencoesPorNome.ContainsKey(retencaoDTO.NomeDoImposto) 
                    ? retencoesPorNome[retencaoDTO.NomeDoImposto] 
                    : new Retencao();
                retencao.Id = retencaoDTO.Id;
                retencao.IdNota = retencaoDTO.IdNota;
                retencao.NomeDoImposto = retencaoDTO.NomeDoImposto;
                retencao.Percentagem = retencaoDTO.Percentagem;
                retencao.TimeStamp = retencaoDTO.TimeStamp;
                retencao.Valor = retencaoDTO.Valor;

                // Unlike items, a retention is added only after all its fields are set.
                AdicionaRetencao(retencao);
            }

            // Rebuilds an item's IBS/CBS object. The old handler is unsubscribed first so the
            // replaced object stops receiving the item's PropertyChanged events; without this, the
            // old object would keep being notified. A null DTO value clears the object and leaves
            // no subscription. Otherwise a fresh IbsCbsBO is always created rather than updated in
            // place. It is tagged with a fixed origin label and the DTO item's Id, and is
            // subscribed only after it is fully populated.
            void atualizaIbsCbs(Item item, NotaFiscalDeCompraDTO.ItemDTO itemDTO)
            {
                if (item.IbsCbs != null)
                    item.PropertyChanged -= item.IbsCbs.OrigemChanged;

                if (itemDTO.IbsCbs == null)
                {
                    item.IbsCbs = null;
                    return;
                }

                item.IbsCbs = new IbsCbsBO();
                item.IbsCbs.Atualiza(itemDTO.IbsCbs);
                item.IbsCbs.Origem = "Item de NFe de entrada";
                item.IbsCbs.IdOrigem = itemDTO.Id;

                item.PropertyChanged += item.IbsCbs.OrigemChanged;
            }

            // The old id set is read before the referenced notes are removed, so it can be
            // compared with the rebuilt set at the end.
            var idsNotasDeSaidaReferenciadasAntigos = IdsNotasDeSaidaReferenciadas;
            var notasReferenciadasPorId = this.NotasReferenciadas.ToDictionary(n => n.Id);
            RemoveNotasReferenciadas();

            foreach (var notaReferenciadaDTO in notaDTO.NotasReferenciadas)
            {
                var notaReferenciada = notasReferenciadasPorId.ContainsKey(notaReferenciadaDTO.Id)
                    ? notasReferenciadasPorId[notaReferenciadaDTO.Id]
                    : new NotaReferenciada();
                // As with items, the note is added first and its two referenced ids are then set
                // on the instance already in the collection.
                AdicionaNotaReferenciada(notaReferenciada);

                notaReferenciada.IdNotaDeFornecedorReferenciada = notaReferenciadaDTO.IdNotaDeFornecedorReferenciada;
                notaReferenciada.IdNotaDeSaidaReferenciada = notaReferenciadaDTO.IdNotaDeSaidaReferenciada;
            }

            // SetEquals ignores order and duplicates. For example, old {5, 7} against new {7, 5}
            // gives false, while against {5} it gives true, which sets
            // isNotasDeSaidaReferenciadasAlteradas.
            isNotasDeSaidaReferenciadasAlteradas = !idsNotasDeSaidaReferenciadasAntigos.SetEquals(IdsNotasDeSaidaReferenciadas);
        }
    }
}
