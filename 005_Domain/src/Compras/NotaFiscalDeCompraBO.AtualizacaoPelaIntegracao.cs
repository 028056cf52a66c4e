/*
 * Rebuilds a purchase invoice business object from an integration request. Header fields are
 * copied over one by one. The item, withholding and referenced-note collections are cleared and
 * rebuilt from the request, not merged. Discount and bonus credits each become a one-entry
 * accounting classification. Each item gets its tax values, with missing tax groups set to zero,
 * and the linked stock item's master data is patched where the request has non-blank values.
 * Finally, the set of referenced outgoing-note ids is compared before and after the rebuild, and
 * isNotasDeSaidaReferenciadasAlteradas records whether it changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infra.EntityFramework;
using Infra.Helpers;
using Domain.Exceptions;
using Infra.ExtensionMethods;
using Infra.BindingComponents;

using DataTransfer.DTO;
using Domain.RepositorioPorInterfaces;

namespace Domain.Compras
{
    public partial class NotaFiscalDeCompraBO : BasicBO
    {
        /// <summary>
        /// Expects notaDTO and notaDTO.Itens to be non-null because Itens is enumerated directly.
        /// Each item's ProdutoOuServico must also be set, since most of its members are read
        /// without a null check.
        /// </summary>
        public void Atualiza(NotaFiscalDeEntradaIntegracaoRequestDTO notaDTO)
        {
            // The parameter is read once and only changes the discount classification's business
            // unit id. The bonus credit and the per-item debits copy their business unit ids
            // regardless of it.
            bool classificarTitulosPorUnidadeDeNegocio = repositorio.ParametrosDeSistema.ValorDeParametroAsBool("CLASSIFICAR_TITULOS_POR_UNIDADE_DE_NEGOCIO");

            ChaveDeAcesso = notaDTO.ChaveDeAcesso;

            // Without a discount credit the classification is set to null, so a classification
            // from an earlier state of the note does not survive the update.
            if (notaDTO.CreditoDoDesconto != null)
            {
                ClassificacaoContabilDoDesconto = new ClassificacaoContabilDTO()
                {
                    IdEmpresa = notaDTO.IdEmpresa,
                    Itens = new List<ClassificacaoContabilDTO.Item>()
                    {
                        new ClassificacaoContabilDTO.Item()
                        {
                            Valor = notaDTO.CreditoDoDesconto.Valor,
                            IdCentroDeCustos = notaDTO.CreditoDoDesconto.IdCentroDeCustos,
                            IdClienteFornecedor = notaDTO.CreditoDoDesconto.IdClienteFornecedor,
                            IdContaContabil = notaDTO.CreditoDoDesconto.IdContaContabil,
                            IdImovelRural = notaDTO.CreditoDoDesconto.IdImovelRural,
                            IdUnidadeDeNegocio = classificarTitulosPorUnidadeDeNegocio ? notaDTO.CreditoDoDesconto.IdUnidadeDeNegocio : null
                        }
                    }
                };
            }
            else
            {
                ClassificacaoContabilDoDesconto = null;
            }

            // Same shape as the discount classification, except IdUnidadeDeNegocio is copied as
            // is, whatever the system parameter says.
            if (notaDTO.CreditoDaBonificacao != null)
            {
                ClassificacaoContabilDoCredito = new ClassificacaoContabilDTO()
                {
                    IdEmpresa = notaDTO.IdEmpresa,
                    Itens = new List<ClassificacaoContabilDTO.Item>()
                    {
                        new ClassificacaoContabilDTO.Item()
                        {
                            Valor = notaDTO.CreditoDaBonificacao.Valor,
                            IdCentroDeCustos = notaDTO.CreditoDaBonificacao.IdCentroDeCustos,
                            IdClienteFornecedor = notaDTO.CreditoDaBonificacao.IdClienteFornecedor,
                            IdContaContabil = notaDTO.CreditoDaBonificacao.IdContaContabil,
                            IdImovelRural = notaDTO.CreditoDaBonificacao.IdImovelRural,
                            IdUnidadeDeNegocio = notaDTO.CreditoDaBonificacao.IdUnidadeDeNegocio
                        }
                    }
                };
            }
            else
            {
                ClassificacaoContabilDoCredito = null;
            }

            CodigoDocumentoFiscalIcms = notaDTO.CodigoDocumentoFiscalIcms;
            DataDeEmissao = notaDTO.DataDeEmissao;
            DataDeEntrada = notaDTO.DataDeEntrada;
            DataDeVencimento = notaDTO.DataDeVencimento;
            // The object takes its identity from notaDTO.IdNota; the items, withholdings and
            // references rebuilt below use that same IdNota.
            Id = notaDTO.IdNota;
            IdAnoAgricola = notaDTO.IdAnoAgricola;
            IdEmpresa = notaDTO.IdEmpresa;
            IdFornecedor = notaDTO.IdFornecedor;
            IdInscricaoEstadual = notaDTO.IdInscricaoEstadual;
            IdPesagem = notaDTO.IdPesagem;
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
            TimeStamp = notaDTO.Timestamp;
            TipoDeOperacao = notaDTO.TipoDeOperacao;
            ValorDoDesconto = notaDTO.ValorDoDesconto;
            ValorLiquido = notaDTO.ValorLiquido;
            ValorTotalDosProdutos = notaDTO.ValorTotalDosProdutos;

            // Existing items are dropped first so the item list ends up matching the request
            // exactly. Each item is recreated, and its Id comes from itemDTO.IdItem further down.
            RemoveItens();

            foreach (NotaFiscalDeEntradaIntegracaoRequestDTO.ItemDTO itemDTO in notaDTO.Itens)
            {
                Item novoItem = new Item();
                // The item is attached to the note before its fields are filled. Because the same
                // instance sits in the collection, every assignment that follows still applies to
                // it.
                AdicionaItem(novoItem);

                novoItem.CodigoDoProduto = itemDTO.ProdutoOuServico.CodigoDoProdutoDoFornecedor;

                novoItem.Especificacoes = itemDTO.ProdutoOuServico?.Discriminacao;

                novoItem.IdClassificaoDeProduto = itemDTO.ProdutoOuServico.IdLaudoDeQualidade;

                novoItem.IdItem = itemDTO.ProdutoOuServico.IdItemDeEstoque;

                novoItem.IdLote = itemDTO.ProdutoOuServico.IdLote;

                novoItem.IdUnidade = itemDTO.ProdutoOuServico.IdUnidade;

                // The reference month is copied into a new MesDeReferenciaBO; a null month stays
                // null.
                novoItem.MesDeReferencia = itemDTO.ProdutoOuServico.MesDeReferencia != null
                    ? new MesDeReferenciaBO() { Mes = itemDTO.ProdutoOuServico.MesDeReferencia.Mes, Ano = itemDTO.ProdutoOuServico.MesDeReferencia.Ano }
                    : null;

                novoItem.Quantidade = itemDTO.ProdutoOuServico.Quantidade;

                novoItem.QuantidadeDescontos = itemDTO.ProdutoOuServico.QuantidadeDescontos;

                novoItem.QuantidadeLiquida = itemDTO.ProdutoOuServico.QuantidadeLiquida;

                novoItem.Valor = itemDTO.ProdutoOuServico.Valor;

                novoItem.ValorAcrescimosEDescontos = itemDTO.ProdutoOuServico.ValorAcrescimosEDescontos;

                novoItem.ValorDesconto = itemDTO.ProdutoOuServico.ValorDesconto;

                novoItem.ValorFinalLiquido = itemDTO.ProdutoOuServico.ValorFinalLiquido;

                novoItem.ValorFrete = itemDTO.ProdutoOuServico.ValorFrete;

                novoItem.ValorLiquido = itemDTO.ProdutoOuServico.ValorLiquido;

                novoItem.ValorOutrasDespesas = itemDTO.ProdutoOuServico.ValorOutrasDespesas;

                novoItem.ValorRateioFrete = itemDTO.ProdutoOuServico.ValorRateioFrete;

                novoItem.ValorSeguro = itemDTO.ProdutoOuServico.ValorSeguro;

                novoItem.ValorUnitario = itemDTO.ProdutoOuServico.ValorUnitario;

                // Informações da ordem de compra
                novoItem.IdItemDeOrdemDeCompra = itemDTO.OrdemDeCompra?.IdItemDaOrdem;
                novoItem.IdMoedaDaOrdemDeCompra = itemDTO.OrdemDeCompra?.IdMoeda;
                novoItem.IdUnidadeDeMedidaDaOrdemDeCompra = itemDTO.OrdemDeCompra?.IdUnidadeDeMedida;
                novoItem.NumeroDoPedido = itemDTO.OrdemDeCompra?.NumeroDoPedido;
                // Without a purchase order, the order ids and order number become null and the
                // average unit value becomes 0.
                novoItem.ValorUnitarioMedioDaOrdemDeCompra = itemDTO.OrdemDeCompra?.ValorUnitarioMedio ?? 0M;

                // Icms
                novoItem.AliquotaIcms = itemDTO.Icms?.Aliquota ?? 0M;
                // Every tax group (Icms, Icms ST, Ipi, Pis, Pis ST, Cofins, Cofins ST) is
                // optional. For example, an item without Icms ends up with AliquotaIcms 0,
                // ValorBcIcms 0, ValorIcms 0 and CstIcmsOrigem null.
                novoItem.CstIcmsOrigem = itemDTO.Icms?.Cst;
                novoItem.ValorBcIcms = itemDTO.Icms?.ValorBaseDeCalculo ?? 0M;
                novoItem.ValorIcms = itemDTO.Icms?.ValorDoTributo ?? 0M;

                // Icms ST
                novoItem.AliquotaIcmsSt = itemDTO.IcmsSt?.Aliquota ?? 0M;
                novoItem.ValorBcIcmsSt = itemDTO.IcmsSt?.ValorBaseDeCalculo ?? 0M;
                novoItem.ValorIcmsSt = itemDTO.IcmsSt?.ValorDoTributo ?? 0M;

                // Ipi
                novoItem.ValorIpi = itemDTO.Ipi?.ValorDoTributo ?? 0M;

                // Pis
                novoItem.AliquotaPis = itemDTO.Pis?.Aliquota ?? 0M;
                novoItem.CstPis = itemDTO.Pis?.Cst;
                novoItem.ValorBcPis = itemDTO.Pis?.ValorBaseDeCalculo ?? 0M;
                novoItem.ValorPis = itemDTO.Pis?.ValorDoTributo ?? 0M;

                // Pis ST
                novoItem.AliquotaPisSt = itemDTO.PisSt?.Aliquota ?? 0M;
                novoItem.ValorBcPisSt = itemDTO.PisSt?.ValorBaseDeCalculo ?? 0M;
                novoItem.ValorPisSt = itemDTO.PisSt?.ValorDoTributo ?? 0M;

                // Cofins
                novoItem.AliquotaCofins = itemDTO.Cofins?.Aliquota ?? 0M;
                novoItem.CstCofins = itemDTO.Cofins?.Cst;
                novoItem.ValorBcCofins = itemDTO.Cofins?.ValorBaseDeCalculo ?? 0M;
                novoItem.ValorCofins = itemDTO.Cofins?.ValorDoTributo ?? 0M;

                // Cofins ST
                novoItem.AliquotaCofinsSt = itemDTO.CofinsSt?.Aliquota ?? 0M;
                novoItem.ValorCofinsSt = itemDTO.CofinsSt?.ValorDoTributo ?? 0M;
                novoItem.ValorBcCofinsSt = itemDTO.CofinsSt?.ValorBaseDeCalculo ?? 0M;

                // Creditos fiscais
                novoItem.GeraCreditoIcms = itemDTO.CreditosFiscais?.GeraCreditoIcms ?? false;
                // If CreditosFiscais is absent, all three credit flags default to false, so the
                // item generates no ICMS, ICMS ST or IPI credit.
                novoItem.GeraCreditoIcmsSt = itemDTO.CreditosFiscais?.GeraCreditoIcmsSt ?? false;
                novoItem.GeraCreditoIpi = itemDTO.CreditosFiscais?.GeraCreditoIpi ?? false;

                // Classificacao fiscal de entrada
                novoItem.CfopEntrada = itemDTO.ClassificacaoFiscalDeEntrada?.Cfop;
                novoItem.CstIcmsDestino = itemDTO.ClassificacaoFiscalDeEntrada?.CstIcms;

                // The fixed-asset item id and the maintenance fields below come from the same
                // optional group; without it, the ids and Especialidade are null and
                // LeituraHorimetro is 0.
                novoItem.IdItemDeImobilizado = itemDTO.ManutencaoDeImobilizado?.IdItemDeImobilizado;

                // Serviço de manutenção de imobilizado
                novoItem.Especialidade = itemDTO.ManutencaoDeImobilizado?.Especialidade;
                novoItem.LeituraHorimetro = itemDTO.ManutencaoDeImobilizado?.LeituraHorimetro ?? 0M;

                novoItem.Destino = itemDTO.Destino;

                novoItem.Id = itemDTO.IdItem;
                novoItem.IdLocalDeArmazenagem = itemDTO.IdLocalDeArmazenagem;

                // Ties the item to the note id from the request, the same value assigned to the
                // note's Id above.
                novoItem.IdNota = notaDTO.IdNota;

                // Altera as informações do item de Estoque que estão diferentes do XML
                if (novoItem.ItemDeEstoque != null)
                {
                    // For the IPI exception code, NCM, CEST and merchandise origin, a non-blank
                    // value from the request overwrites the stock item's value. A null, empty or
                    // whitespace value keeps what the stock item already has.
                    novoItem.ItemDeEstoque.CodigoExcecaoIpi = String.IsNullOrWhiteSpace(itemDTO.ProdutoOuServico?.CodigoExcecaoIpiDoProduto) ? novoItem.ItemDeEstoque.CodigoExcecaoIpi : itemDTO.ProdutoOuServico.CodigoExcecaoIpiDoProduto;
                    novoItem.ItemDeEstoque.CodigoNcm = String.IsNullOrWhiteSpace(itemDTO.ProdutoOuServico?.CodigoNcmDoProduto) ? novoItem.ItemDeEstoque.CodigoNcm : itemDTO.ProdutoOuServico.CodigoNcmDoProduto;
                    // GTIN follows a different rule: it is filled only when the stock item has
                    // none, so an existing GTIN is never replaced. A request value of "SEM GTIN",
                    // compared case-insensitively via ToUpper, is ignored. So a stock item with an
                    // empty GTIN stays empty when the request says "sem gtin".
                    novoItem.ItemDeEstoque.GTIN = String.IsNullOrWhiteSpace(novoItem.ItemDeEstoque.GTIN) && itemDTO.ProdutoOuServico?.GTINDoProduto != null && itemDTO.ProdutoOuServico.GTINDoProduto.ToUpper() != "SEM GTIN" ? itemDTO.ProdutoOuServico.GTINDoProduto : novoItem.ItemDeEstoque.GTIN;
                    novoItem.ItemDeEstoque.Cest = String.IsNullOrWhiteSpace(itemDTO.ProdutoOuServico?.Cest) ? novoItem.ItemDeEstoque.Cest : itemDTO.ProdutoOuServico.Cest;
                    novoItem.ItemDeEstoque.OrigemMercadoria = String.IsNullOrWhiteSpace(itemDTO.ProdutoOuServico?.OrigemMercadoria) ? novoItem.ItemDeEstoque.OrigemMercadoria : itemDTO.ProdutoOuServico.OrigemMercadoria;
                }

                // Debit entries become the item's accounting classification, one classification
                // entry per debit. When Debitos is null or empty, ClassificacaoContabil is not
                // assigned here.
                if (itemDTO.Debitos != null && itemDTO.Debitos.Any())
                {
                    novoItem.ClassificacaoContabil = new ClassificacaoContabilDTO()
                    {
                        IdEmpresa = notaDTO.IdEmpresa,
                        Itens = new List<ClassificacaoContabilDTO.Item>()
                    };

                    foreach (var partidaDTO in itemDTO.Debitos)
                    {
                        // A missing client/supplier id on a debit becomes 0, while the other ids
                        // are passed through as they are.
                        ClassificacaoContabilDTO.Item itemClassificacao =
                        new ClassificacaoContabilDTO.Item
                        {
                            Valor = partidaDTO.Valor,
                            IdCentroDeCustos = partidaDTO.IdCentroDeCustos,
                            IdClienteFornecedor = partidaDTO.IdClienteFornecedor ?? 0,
                            IdContaContabil = partidaDTO.IdContaContabil,
                            IdImovelRural = partidaDTO.IdImovelRural,
                            IdUnidadeDeNegocio = partidaDTO.IdUnidadeDeNegocio
                        };

                        novoItem.ClassificacaoContabil.Itens.Add(itemClassificacao);
                    }
                }
            }

            // Withholdings are cleared and rebuilt the same way as the items.
            RemoveRetencoes();
            if (notaDTO.Retencoes != null && notaDTO.Retencoes.Any())
            {
                // Totals are aggregated from all withholdings, except the calculation base, which
                // comes from the first one only. For example, withholdings of 1.5% / 15 and 3% /
                // 30 give PercentagemTotal 4.5 and ValorTotal 45. When the request has no
                // withholdings, these totals are not assigned here.
                Retencoes.PercentagemTotal = notaDTO.Retencoes.Sum(r => r.Percentagem);
                Retencoes.ValorDaBaseDeCalculo = notaDTO.Retencoes.FirstOrDefault()?.ValorDaBaseDeCalculo ?? 0M;
                Retencoes.ValorTotal = notaDTO.Retencoes.Sum(r => r.ValorDaRetencao);
                foreach (NotaFiscalDeEntradaIntegracaoRequestDTO.RetencaoDTO retencao in notaDTO.Retencoes)
                {
                    Retencao novaRetencao = new Retencao()
                    {
                        IdNota = notaDTO.IdNota,
                        NomeDoImposto = retencao.NomeDoImposto,
                        Percentagem = retencao.Percentagem,
                        Valor = retencao.ValorDaRetencao
                    };

                    AdicionaRetencao(novaRetencao);
                }
            }

            /*Verifica alterações nas referências das notas de saída*/
            var idsNotasDeSaidaAnterioresReferenciadas = IdsNotasDeSaidaReferenciadas;

            // The previous ids were captured on the line above, before this removal.
            // IdsNotasDeSaidaReferenciadas builds a new HashSet on every read, so that captured
            // set is a snapshot that the removal and re-adding do not change.
            RemoveNotasReferenciadas();
            if (notaDTO.NotasReferenciadas != null && notaDTO.NotasReferenciadas.Any())
            {
                foreach (NotaFiscalDeEntradaIntegracaoRequestDTO.NotaReferenciadaDTO referenciadaDTO in notaDTO.NotasReferenciadas)
                {
                    var notaReferenciada = new NotaReferenciada()
                    {
                        IdNotaDeFornecedorReferenciada = referenciadaDTO.IdNotaDeFornecedorReferenciada,
                        IdNotaDeSaidaReferenciada = referenciadaDTO.IdNotaDeSaidaReferenciada
                    };
                    AdicionaNotaReferenciada(notaReferenciada);
                }
            }
            // SetEquals ignores order and duplicates. Before {10, 20} and after {20, 10} counts as
            // unchanged, while after {10} counts as changed. Only outgoing-note ids take part, so
            // a change limited to IdNotaDeFornecedorReferenciada leaves the flag false.
            isNotasDeSaidaReferenciadasAlteradas = !idsNotasDeSaidaAnterioresReferenciadas.SetEquals(IdsNotasDeSaidaReferenciadas);
        }

        /// <summary>
        /// Computed on each access from the current NotasReferenciadas. References without an
        /// outgoing-note id are skipped, and repeated ids collapse into one entry.
        /// </summary>
        private HashSet<int> IdsNotasDeSaidaReferenciadas => new HashSet<int>(NotasReferenciadas.Where(n => n.IdNotaDeSaidaReferenciada.HasValue).Select(n => n.IdNotaDeSaidaReferenciada.Value));
    }
}
