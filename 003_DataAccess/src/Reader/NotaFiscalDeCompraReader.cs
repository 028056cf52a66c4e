/*
 * Reads supplier purchase invoices and their linked records from the database and returns them as
 * DTOs. Each public lookup loads the invoice object through the shared repository field, passes it
 * to adapta for field-by-field mapping, and then fills transport documents, product
 * classifications, referenced notes and integrations from separate readers and queries. adapta
 * also derives accounting classifications for the discount, the credit and each item, by matching
 * ledger entries from the invoice's accounting posting against item and invoice amounts. The two
 * single-invoice lookups additionally fill covered fiscal coupons and the approval of a purchase
 * made without an order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Compras;
using DataTransfer.DTO;
using static DataTransfer.DTO.NotaFiscalDeCompraDTO;
using Domain.entity;
using DataTransfer.Factory;
using DataAccess.Entity;
namespace DataAccess.Reader
{
    public partial class NotaFiscalDeCompraReader :  BasicReader
    {
        /// <summary>
        /// One repository instance per reader, reused by every lookup. Loaded invoices are tied
        /// back to it, through the Repositorio property or Associa, so their later lookups go
        /// through this same instance.
        /// </summary>
        private readonly DataAccess.Context.Repositorio repositorio = new DataAccess.Context.Repositorio();

        /// <summary>
        /// Returns an unfiltered, deferred projection of all integration rows. Callers add a Where
        /// on IdNota before ToList, so the filter becomes part of the database query.
        /// </summary>
        public IQueryable<IntegracaoDTO> QueryIntegracoes
        {
            get
            {
                var query = Db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>().Select
                (
                    integracao => new IntegracaoDTO()
                    {
                        Id = integracao.Id,
                        IdNota = integracao.IdNotaFiscal,
                        IdObjeto = integracao.IdObjeto,
                        TipoDeIntegracao = integracao.TipoDeIntegracao,
                        Valor = integracao.Valor,
                    }
                );
                return query;
            }
        }

        /// <summary>
        /// Only invoices of the entry type CompraComCFePosteriorEmissaoDeNF that point to a parent
        /// invoice count as covered coupons. The IdNotaMae != null condition is what makes the
        /// later IdNotaMae.Value safe.
        /// </summary>
        public IQueryable<CupomFiscalAcobertadoDTO> QueryCuponsFiscaisAcobertados
        {
            get
            {
                var query = from cupom in Db.GetTable<NotaFiscalDeFornecedorEntity>()
                            where cupom.IdTipoDeEntrada == Constants.VO.TipoDeEntradaVO.CompraComCFePosteriorEmissaoDeNF.Id && cupom.IdNotaMae != null
                            select new CupomFiscalAcobertadoDTO()
                            {
                                // IdNotaMae is the link callers filter on to find the coupons
                                // covered by a given parent invoice.
                                Id = cupom.Id,
                                IdNotaMae = cupom.IdNotaMae.Value,
                                Numero = cupom.NumeroNotaFiscal,
                                Valor = cupom.ValorLiquido
                            };
                return query;
            }
        }


        /// <summary>
        /// Returns null when no invoice has this id. Otherwise it returns the mapped DTO with all
        /// related data attached.
        /// </summary>
        public NotaFiscalDeCompraDTO ConsultaNota(int idNota)
        {
            var nota = repositorio.NotasFiscaisDeCompra.ConsultaNota(idNota, repositorio);
            if (nota == null)
            {
                return null;
            }
            // The repository is attached before adapta runs, because the mapping reads navigation
            // properties such as Fornecedor, Itens and LancamentoContabil.
            nota.Repositorio = repositorio;
            var notaDTO = adapta(nota);
            notaDTO.ConhecimentoDeTransporte = new ConhecimentoDeTransporteReader().ConsultaConhecimento("Nota Fiscal de Fornecedor", nota.Id);

            // Deferred query, evaluated once by Any and again inside Lista. Items that share a
            // classification produce repeated ids, and these are passed on as they are.
            var idsClasificacoes = notaDTO.Itens.Where(i => i.IdClassificacaoDeProduto.HasValue).Select(i => i.IdClassificacaoDeProduto.Value);
            if (idsClasificacoes.Any())
            {
                var classificacoes = new ClassificacoesDeProdutosReader().Lista(idsClasificacoes);
                // Runs only when at least one item has a classification id, so the classification
                // reader is skipped for invoices without any.
                carregaClassificacoesDeProdutos(notaDTO, classificacoes);
            }

            notaDTO.NotasReferenciadas = QueryNotasReferenciadas.Where(n => n.IdNota == idNota).ToList();
            notaDTO.Integracoes = QueryIntegracoes.Where(i => i.IdNota == idNota).ToList();
            // Covered coupons apply only to AcobertamentoDeCF invoices. For every other entry type
            // the list is left null rather than empty.
            notaDTO.CuponsFiscaisAcobertados = nota.IdTipoDeEntrada == Constants.VO.TipoDeEntradaVO.AcobertamentoDeCF.Id ? QueryCuponsFiscaisAcobertados.Where(c => c.IdNotaMae == idNota).ToList() : null;
            // The approval is looked up only when the invoice has a purchase-without-order status.
            // The most recent approval is used, and a cancelled one is ignored, which leaves
            // AprovacaoDeCompraSemOrdem unset.
            if (nota.SituacaoDeCompraSemOrdem.HasValue)
            {
                // UsuarioAvaliador is read with ?. because an approval may not have been evaluated
                // yet. UsuarioSolicitante is read directly, so it must be present.
                var aprovacao = new AprovacaoReader().ConsultaUltimaAprovacao(Constants.VO.OperacaoAAprovarVO.CompraSemOrdem.Codigo, nota.Id);
                if(!(aprovacao is null) && !aprovacao.IsCancelada)
                    notaDTO.AprovacaoDeCompraSemOrdem = new AprovacaoDeCompraSemOrdemDTO()
                    {
                        DataDaAvaliacao = aprovacao.DataDaAvaliacao,
                        DataDaSolicitacao= aprovacao.DataDaSolicitacao,
                        IsAprovada= aprovacao.IsAprovada,
                        IsIndeferida= aprovacao.IsIndeferida,
                        IsPendente = aprovacao.IsPendente,
                        NomeDoUsuarioAvaliador = aprovacao.UsuarioAvaliador?.Nome,
                        NomeDoUsuarioSolicitante = aprovacao.UsuarioSolicitante.Nome
                    };
            }
            return notaDTO;
        }

        /// <summary>
        /// Lookup by access key, supplier, number and series, with the same enrichment as the id
        /// overload. Because the caller has no id here, every filter below uses nota.Id from the
        /// loaded invoice.
        /// </summary>
        public NotaFiscalDeCompraDTO ConsultaNota(string chaveDeAcesso, int idFornecedor, int numeroDaNota, string serieDaNota)
        {
            var nota = repositorio.NotasFiscaisDeCompra.ConsultaNota(chaveDeAcesso, idFornecedor, numeroDaNota, serieDaNota);
            if (nota == null)
            {
                return null;
            }
            nota.Repositorio = repositorio;
            var notaDTO = adapta(nota);
            notaDTO.ConhecimentoDeTransporte = new ConhecimentoDeTransporteReader().ConsultaConhecimento("Nota Fiscal de Fornecedor", nota.Id);

            var idsClasificacoes = notaDTO.Itens.Where(i => i.IdClassificacaoDeProduto.HasValue).Select(i => i.IdClassificacaoDeProduto.Value);
            if (idsClasificacoes.Any())
            {
                var classificacoes = new ClassificacoesDeProdutosReader().Lista(idsClasificacoes);
                carregaClassificacoesDeProdutos(notaDTO, classificacoes);
            }

            notaDTO.NotasReferenciadas = QueryNotasReferenciadas.Where(n => n.IdNota == nota.Id).ToList();
            notaDTO.Integracoes = QueryIntegracoes.Where(i => i.IdNota == nota.Id).ToList();
            notaDTO.CuponsFiscaisAcobertados = nota.IdTipoDeEntrada == Constants.VO.TipoDeEntradaVO.AcobertamentoDeCF.Id ? QueryCuponsFiscaisAcobertados.Where(c => c.IdNotaMae == nota.Id).ToList() : null;
            if (nota.SituacaoDeCompraSemOrdem.HasValue)
            {
                var aprovacao = new AprovacaoReader().ConsultaUltimaAprovacao(Constants.VO.OperacaoAAprovarVO.CompraSemOrdem.Codigo, nota.Id);
                if (!(aprovacao is null) && !aprovacao.IsCancelada)
                    notaDTO.AprovacaoDeCompraSemOrdem = new AprovacaoDeCompraSemOrdemDTO()
                    {
                        DataDaAvaliacao = aprovacao.DataDaAvaliacao,
                        DataDaSolicitacao = aprovacao.DataDaSolicitacao,
                        IsAprovada = aprovacao.IsAprovada,
                        IsIndeferida = aprovacao.IsIndeferida,
                        IsPendente = aprovacao.IsPendente,
                        NomeDoUsuarioAvaliador = aprovacao.UsuarioAvaliador?.Nome,
                        NomeDoUsuarioSolicitante = aprovacao.UsuarioSolicitante.Nome
                    };
            }
            return notaDTO;
        }

        /// <summary>
        /// Batch version without covered coupons or approval data. Associa links the whole list to
        /// the repository in one call, instead of setting Repositorio on each invoice.
        /// </summary>
        public List<NotaFiscalDeCompraDTO> ListaNotas(IEnumerable<int> idsNotas)
        {
            var notas = repositorio.NotasFiscaisDeCompra.ListaNotas(idsNotas);
            repositorio.Associa(notas);
            var notasDTO = new List<NotaFiscalDeCompraDTO>();
            // Transport documents, classifications, referenced notes and integrations are queried
            // once per invoice. The number of database round trips therefore grows with the number
            // of ids.
            foreach (var nota in notas)
            {
                var notaDTO = adapta(nota);
                notasDTO.Add(notaDTO);
                notaDTO.ConhecimentoDeTransporte = new ConhecimentoDeTransporteReader().ConsultaConhecimento("Nota Fiscal de Fornecedor", nota.Id);
                var idsClasificacoes = notaDTO.Itens.Where(i => i.IdClassificacaoDeProduto.HasValue).Select(i => i.IdClassificacaoDeProduto.Value);
                if (idsClasificacoes.Any())
                {
                    var classificacoes = new ClassificacoesDeProdutosReader().Lista(idsClasificacoes);
                    carregaClassificacoesDeProdutos(notaDTO, classificacoes);
                }

                notaDTO.NotasReferenciadas = QueryNotasReferenciadas.Where(n => n.IdNota == nota.Id).ToList();
                notaDTO.Integracoes = QueryIntegracoes.Where(i => i.IdNota == nota.Id).ToList();
            }
            return notasDTO;
        }

        /// <summary>
        /// Same per-invoice enrichment as ListaNotas, for the invoices the repository links to the
        /// given fleet service orders. Covered coupons and approval are not filled here either.
        /// </summary>
        public List<NotaFiscalDeCompraDTO> ListaNotasRelacionadasAOrdensDeServicosFrotas(IEnumerable<int> idsOrdens)
        {
            var notas = repositorio.NotasFiscaisDeCompra.ListaNotasRelacionadasAOrdensDeServicosFrotas(idsOrdens);
            repositorio.Associa(notas);
            var notasDTO = new List<NotaFiscalDeCompraDTO>();
            foreach (var nota in notas)
            {
                var notaDTO = adapta(nota);
                notasDTO.Add(notaDTO);
                notaDTO.ConhecimentoDeTransporte = new ConhecimentoDeTransporteReader().ConsultaConhecimento("Nota Fiscal de Fornecedor", nota.Id);
                var idsClasificacoes = notaDTO.Itens.Where(i => i.IdClassificacaoDeProduto.HasValue).Select(i => i.IdClassificacaoDeProduto.Value);
                if (idsClasificacoes.Any())
                {
                    var classificacoes = new ClassificacoesDeProdutosReader().Lista(idsClasificacoes);
                    carregaClassificacoesDeProdutos(notaDTO, classificacoes);
                }

                notaDTO.NotasReferenciadas = QueryNotasReferenciadas.Where(n => n.IdNota == nota.Id).ToList();
                notaDTO.Integracoes = QueryIntegracoes.Where(i => i.IdNota == nota.Id).ToList();
            }
            return notasDTO;
        }

        /// <summary>
        /// Attaches IBS/CBS tax data to each item. Only items with Id &gt; 0 are queried, and the
        /// method returns early when there are none.
        /// </summary>
        private void carregaIbsCbs(NotaFiscalDeCompraDTO notaDTO)
        {
            var idsItens = notaDTO.Itens.Where(i => i.Id > 0).Select(i => i.Id).ToList();
            if (!idsItens.Any())
                return;

            // ToDictionary throws if the reader returns two records with the same IdOrigem.
            var ibsCbs = new IbsCbsReader()
                .Lista("Item de NFe de entrada", idsItens)
                .ToDictionary(i => i.IdOrigem);

            // Every item is overwritten. Items with no matching record, including those with Id <=
            // 0, get null.
            foreach (var item in notaDTO.Itens)
                item.IbsCbs = ibsCbs.ContainsKey(item.Id)
                                ? ibsCbs[item.Id]
                                : null;
        }

        /// <summary>
        /// Builds the DTO from the business object: header fields, items, IBS/CBS, retentions, and
        /// then the derived accounting classifications. Fornecedor must be loaded, because CnpjCpf
        /// is read from it without ?.
        /// </summary>
        private NotaFiscalDeCompraDTO adapta(NotaFiscalDeCompraBO notaBO)
        {
            // Contabilizada is "Sim" when an accounting posting exists and "Não" otherwise.
            // IdAnoAgricola falls back to 0 when there is no posting or it has no agricultural
            // year.
            var nota = new NotaFiscalDeCompraDTO()
            {
                ChaveDeAcesso = notaBO.ChaveDeAcesso,
                CnpjCpfDoFornecedor = notaBO.Fornecedor.CnpjCpf,
                CnpjRemetente = notaBO.Remetente?.Cnpj,
                CpfRemetente = notaBO.Remetente?.Cpf,
                CodigoDocumentoFiscalIcms = notaBO.CodigoDocumentoFiscalIcms,
                Contabilizada = notaBO.LancamentoContabil == null ? "Não" : "Sim",
                DataDeEmissao = notaBO.DataDeEmissao,
                DataDeEntrada = notaBO.DataDeEntrada,
                DataDeVencimento = notaBO.DataDeVencimento,
                DescricaoDaNotaDeDebito = notaBO.NotaDeDebito == null ? null : $"{notaBO.NotaDeDebito.Id} - {notaBO.NotaDeDebito.Cliente.Nome}",
                DescricaoDaPesagem = notaBO.Pesagem?.Descricao,
                Empresa = notaBO.Empresa == null ? null : new NotaFiscalDeCompraDTO.EmpresaDTO
                {
                    CnpjCpf = notaBO.Empresa.CnpjCpf,
                    Id = notaBO.Empresa.Id,
                    NomeFantasia = notaBO.Empresa.Nome,
                    RazaoSocial = notaBO.Empresa.RazaoSocial,
                },
                Id = notaBO.Id,
                IdAnoAgricola = notaBO.LancamentoContabil?.IdAnoAgricola ?? 0,
                IdArquivoPdf = notaBO.IdArquivoPdf,
                IdArquivoRSE = notaBO.IdArquivoRSE,
                IdArquivoXml = notaBO.IdArquivoXml,
                IdFornecedor = notaBO.IdFornecedor,
                IdInscricaoEstadual = notaBO.IdInscricaoEstadual,
                IdNotaDeDebito = notaBO.IdNotaDeDebito,
                IdPesagem = notaBO.IdPesagem,
                IdRemetente = notaBO.IdRemetente,
                IdTipoDeEntrada = notaBO.IdTipoDeEntrada,
                IdUnidadeDeNegocio = notaBO.IdUnidadeDeNegocio,
                InscricaoEstadualDoFornecedor = notaBO.Fornecedor?.InscricaoEstadual,
                InscricaoEstadualRemetente = notaBO.Remetente?.InscricaoEstadual,
                LancamentoContabil = notaBO.LancamentoContabil?.AsLancamentoContabilDTO,
                ModalidadeFrete = notaBO.ModalidadeFrete,
                NaturezaDaOperacao = notaBO.NaturezaDaOperacao,
                NumeroDaInscricaoEstadual = notaBO.InscricaoEstadual?.Numero,
                NomeDaUnidadeDeNegocio = notaBO.UnidadeDeNegocio?.Nome,
                NomeDoAnoAgricola = notaBO.LancamentoContabil?.AnoAgricola?.AnoFormatado,
                NomeDoFornecedor = notaBO.Fornecedor?.Nome,
                NomeFantasiaDoFornecedor = notaBO.Fornecedor?.NomeFantasia,
                NomeRemetente = notaBO.Remetente?.Nome,
                NumeroNotaFiscal = notaBO.NumeroNotaFiscal,
                Observacao = notaBO.Observacao,
                InformacoesComplementares = notaBO.InformacoesComplementares,
                SerieNotaFiscal = notaBO.SerieNotaFiscal,
                SiglaDoEstadoDeDestino = notaBO.SiglaDoEstadoDeDestino,
                SituacaoDeCompraSemOrdem = notaBO.SituacaoDeCompraSemOrdem,
                Tag1 = notaBO.Tag1,
                TimeStamp = notaBO.TimeStamp,
                TipoDeOperacao = notaBO.TipoDeOperacao,
                ValorDoDesconto = notaBO.ValorDoDesconto,
                ValorImpostosARecuperar = notaBO.ValorImpostosARecuperar,
                ValorIntegrado = notaBO.ValorIntegrado,
                ValorLiquido = notaBO.ValorLiquido,
                ValorLiquidoDosItens = notaBO.ValorLiquidoDosItens,
                ValorTotalDasRetencoesPersistidas = notaBO.ValorTotalDasRetencoesPersistidas,
                ValorTotalDosProdutos = notaBO.ValorTotalDosProdutos,
                Itens = new Infra.Type.ExtendedBindingList<NotaFiscalDeCompraDTO.ItemDTO>()
            };

            // Each business item becomes one ItemDTO. ItemDeImobilizado is built only when
            // IdItemDeImobilizado has a value. IdContaEstoque and IdContaCustoDespesa read
            // GrupoDeEstoque without ?., so a loaded ItemDeEstoque must have one.
            foreach (var item in notaBO.Itens)
            {
                var itemDto = new NotaFiscalDeCompraDTO.ItemDTO()
                {
                    CfopEntrada = item.CfopEntrada,
                    CfopSaida = item.CfopSaida,
                    ClassificacaoContabil = item.ClassificacaoContabil?.Clona(),
                    CodigoDoProduto = item.CodigoDoProduto,
                    CodigoExcecaoIpiDoProduto = item.ItemDeEstoque?.CodigoExcecaoIpi,
                    CodigoNcmDoProduto = item.ItemDeEstoque?.CodigoNcm,
                    DataDaNotaFiscal = item.DataDaNotaFiscal,
                    DescricaoCfopEntrada = item.CfopEntradaBO?.Nome,
                    Destino = item.Destino,
                    Especificacoes = item.Especificacoes,                    
                    GeraCreditoIcms = item.GeraCreditoIcms,
                    GeraCreditoIcmsSt = item.GeraCreditoIcmsSt,
                    GeraCreditoIpi = item.GeraCreditoIpi,
                    GTINDoProduto = item.ItemDeEstoque?.GTIN,
                    Cest = item.ItemDeEstoque?.Cest,
                    OrigemMercadoria=item.ItemDeEstoque?.OrigemMercadoria,
                    Id = item.Id,
                    IdClassificacaoDeProduto = item.IdClassificaoDeProduto,
                    IdCliente = item.IdCliente,
                    IdItem = item.IdItem,
                    IdItemDeOrdemDeCompra = item.IdItemDeOrdemDeCompra,
                    IdLocalDeArmazenagem = item.IdLocalDeArmazenagem,
                    IdLocalDeArmazenagemDeOrigem = item.IdLocalDeArmazenagemDeOrigem,
                    IdMoedaDaOrdemDeCompra = item.IdMoedaDaOrdemDeCompra,
                    IdNota = item.IdNota,
                    IdOrdemDeCompra = item.IdOrdemDeCompra,
                    IdUnidade = item.IdUnidade,
                    IdUnidadeDeMedidaDaOrdemDeCompra = item.IdUnidadeDeMedidaDaOrdemDeCompra,
                    IdContaEstoque = item.ItemDeEstoque?.GrupoDeEstoque.IdContaContabil,
                    IdContaCustoDespesa = item.ItemDeEstoque?.GrupoDeEstoque.IdCustoDespesa,
                    Lote = item.Lote == null ? null : new NotaFiscalDeCompraDTO.LoteDTO()
                    {
                        DataDeValidade = item.Lote.DataDeValidade,
                        Id = item.Lote.Id,
                        Numero = item.Lote.Numero,
                        TimeStamp = item.Lote.TimeStamp
                    },
                    MesDeReferencia = item.MesDeReferencia == null ? null : new NotaFiscalDeCompraDTO.MesDeReferenciaDTO()
                    {
                        Mes = item.MesDeReferencia.Mes,
                        Ano = item.MesDeReferencia.Ano
                    },
                    NomeDoItemDeEstoque = item.ItemDeEstoque?.Nome,
                    NomeDoLocalDeArmazenagem = item.NomeDoLocalDeArmazenagem,
                    NomeDoLocalDeArmazenagemDeOrigem = item.NomeDoLocalDeArmazenagemDeOrigem,
                    NumeroDoPedido = item.NumeroDoPedido,
                    NumeroESerieDaNotaFiscal = item.NumeroESerieDaNotaFiscal,
                    Quantidade = item.Quantidade,
                    QuantidadeDescontos = item.QuantidadeDescontos,
                    QuantidadeLiquida = item.QuantidadeLiquida,
                    TimeStamp = item.TimeStamp,
                    AbreviaturaDaUnidade = item.UnidadeDeMedida?.Abreviatura,
                    FatorDeConversaoParaKg = item.UnidadeDeMedida?.FatorDeConversaoParaKg,
                    Valor = item.Valor,
                    ValorAcrescimosEDescontos = item.ValorAcrescimosEDescontos,
                    ValorDesconto = item.ValorDesconto,
                    ValorFinalLiquido = item.ValorFinalLiquido,
                    ValorFrete = item.ValorFrete,
                    ValorIcms = item.ValorIcms,
                    ValorIcmsSt = item.ValorIcmsSt,
                    ValorIpi = item.ValorIpi,
                    ValorLiquido = item.ValorLiquido,
                    ValorLiquidoEmMoedaEstrangeira = item.ValorLiquidoEmMoedaEstrangeira,
                    ValorNaoReembolsavel = item.ValorNaoReembolsavel,
                    ValorOutrasDespesas = item.ValorOutrasDespesas,
                    ValorRateioFrete = item.ValorRateioFrete,
                    ValorSeguro = item.ValorSeguro,
                    ValorUnitario = item.ValorUnitario,
                    ValorUnitarioMedioDaOrdemDeCompra = item.ValorUnitarioMedioDaOrdemDeCompra,
                    ValorPis = item.ValorPis,
                    ValorPisSt = item.ValorPisSt,
                    ValorCofins = item.ValorCofins,
                    ValorCofinsSt = item.ValorCofinsSt,
                    CstIcmsOrigem = item.CstIcmsOrigem,
                    CstIcmsDestino = item.CstIcmsDestino,
                    CstPis = item.CstPis,
                    CstCofins = item.CstCofins,
                    ValorBcIcms = item.ValorBcIcms,
                    ValorBcIcmsSt = item.ValorBcIcmsSt,
                    ValorBcPis = item.ValorBcPis,
                    ValorBcPisSt = item.ValorBcPisSt,
                    ValorBcCofins = item.ValorBcCofins,
                    ValorBcCofinsSt = item.ValorBcCofinsSt,
                    AliquotaIcms = item.AliquotaIcms,
                    AliquotaIcmsSt = item.AliquotaIcmsSt,
                    AliquotaPis = item.AliquotaPis,
                    AliquotaPisSt = item.AliquotaPisSt,
                    AliquotaCofins = item.AliquotaCofins,
                    AliquotaCofinsSt = item.AliquotaCofinsSt,
                    ItemDeImobilizado = !item.IdItemDeImobilizado.HasValue ? null : new NotaFiscalDeCompraDTO.ItemDeImobilizadoDTO()
                    {
                        CodigoDeFrota = item.CodigoDeFrota,
                        Descricao = item.DescricaoDeItemDeImobilizado,
                        Especialidade = item.Especialidade,
                        Id = item.IdItemDeImobilizado.Value,
                        LeituraHorimetro = item.LeituraHorimetro
                    }
                };
                nota.Itens.Add(itemDto);
            }


            // Must run after all items are added, because it reads their ids.
            carregaIbsCbs(nota);


            // Retentions are copied into new DTO objects. notaBO.Retencoes itself must not be
            // null.
            nota.Retencoes = new NotaFiscalDeCompraDTO.RetencoesDeImpostosDTO();
            nota.Retencoes.PercentagemTotal = notaBO.Retencoes.PercentagemTotal;
            nota.Retencoes.ValorDaBaseDeCalculo = notaBO.Retencoes.ValorDaBaseDeCalculo;
            nota.Retencoes.ValorTotal = notaBO.Retencoes.ValorTotal;
            nota.Retencoes.Itens = new List<NotaFiscalDeCompraDTO.RetencaoDTO>();
            foreach (var retencao in notaBO.Retencoes.Itens)
            {
                var retencaoDTO = new NotaFiscalDeCompraDTO.RetencaoDTO()
                {
                    Id = retencao.Id,
                    IdNota = retencao.IdNota,
                    NomeDoImposto = retencao.NomeDoImposto,
                    Percentagem = retencao.Percentagem,
                    TimeStamp = retencao.TimeStamp,
                    Valor = retencao.Valor
                };
                nota.Retencoes.Itens.Add(retencaoDTO);
            }
            // A discount classification is looked for only when the invoice has a nonzero
            // discount.
            if (notaBO.ValorDoDesconto != 0)
            {
                carregaClassificacaoContabilDoDesconto(notaBO, nota);
            }
            // The credit classification applies only to bonus (Bonificacao) entries.
            if (notaBO.TipoDeEntrada == Constants.VO.TipoDeEntradaVO.Bonificacao)
                carregaClassificacaoContabilDoCredito(notaBO, nota);

            // Runs last, after the items are mapped. It may replace the ClassificacaoContabil
            // copied from each business item, and items it leaves untouched keep the copied value.
            carregaClassificacoesContabeisDosDebitos(notaBO, nota);
            return nota;
        }

        /// <summary>
        /// Finds the posting credits that account for the invoice discount, and does nothing when
        /// there is no posting. An exact single match wins. Otherwise all credits strictly below
        /// the discount are used, but only if together they add up to it exactly.
        /// </summary>
        private void carregaClassificacaoContabilDoDesconto(NotaFiscalDeCompraBO notaBO, NotaFiscalDeCompraDTO notaDTO)
        {
            if (notaBO.LancamentoContabil == null) return;

            var debitoDeIgualValorDoDesconto = notaBO.LancamentoContabil.AsLancamentoContabilDTO.Creditos
                .FirstOrDefault(c => c.ValorCredito == notaBO.ValorDoDesconto);

            if (debitoDeIgualValorDoDesconto != null)
            {
                notaDTO.ClassificacaoContabilDoDesconto = new ClassificacaoContabilFactory().Cria(notaBO.IdEmpresa.GetValueOrDefault(), debitoDeIgualValorDoDesconto);
                return;
            }

            // Example: discount 100, credits 60, 40 and 250. There is no exact match, and 60 + 40
            // = 100, so both are used. With credits 60, 30 and 250 the sum is 90, and no
            // classification is set. Credits with a null ValorCredito fail the < test, so Value is
            // never read on them.
            var debitosMenoresQueOValorDoDesconto = notaBO.LancamentoContabil.AsLancamentoContabilDTO.Creditos.Where(c => c.ValorCredito < notaBO.ValorDoDesconto).ToList();
            if (debitosMenoresQueOValorDoDesconto.Sum(c => c.ValorCredito.Value) != notaBO.ValorDoDesconto)
                return;
            notaDTO.ClassificacaoContabilDoDesconto = new ClassificacaoContabilFactory().Cria(notaBO.IdEmpresa.GetValueOrDefault(), debitosMenoresQueOValorDoDesconto);

        }

        /// <summary>
        /// Same matching as the discount method, but against the invoice net value ValorLiquido,
        /// and the result goes to ClassificacaoContabilDoCredito.
        /// </summary>
        private void carregaClassificacaoContabilDoCredito(NotaFiscalDeCompraBO notaBO, NotaFiscalDeCompraDTO notaDTO)
        {
            if (notaBO.LancamentoContabil == null) return;

            var debitoDeIgualValorDoCredito = notaBO.LancamentoContabil.AsLancamentoContabilDTO.Creditos
                .FirstOrDefault(c => c.ValorCredito == notaBO.ValorLiquido);

            if (debitoDeIgualValorDoCredito != null)
            {
                notaDTO.ClassificacaoContabilDoCredito = new ClassificacaoContabilFactory().Cria(notaBO.IdEmpresa.GetValueOrDefault(), debitoDeIgualValorDoCredito);
                return;
            }

            var debitosMenoresQueOValorDoCredito = notaBO.LancamentoContabil.AsLancamentoContabilDTO.Creditos.Where(c => c.ValorCredito < notaBO.ValorLiquido).ToList();
            if (debitosMenoresQueOValorDoCredito.Sum(c => c.ValorCredito.Value) != notaBO.ValorLiquido)
                return;
            notaDTO.ClassificacaoContabilDoCredito = new ClassificacaoContabilFactory().Cria(notaBO.IdEmpresa.GetValueOrDefault(), debitosMenoresQueOValorDoCredito);

        }

        /// <summary>
        /// Assigns each item an accounting classification from the debit entries of the posting.
        /// Entry types flagged IsDebitoAutomatico are skipped entirely.
        /// </summary>
        private void carregaClassificacoesContabeisDosDebitos(NotaFiscalDeCompraBO notaBO, NotaFiscalDeCompraDTO notaDTO)
        {
            if (notaBO.TipoDeEntrada.IsDebitoAutomatico)
                return;

            var factory = new ClassificacaoContabilFactory();

            // Without a posting, each item gets a classification built from its own net value
            // only.
            if (notaBO.LancamentoContabil == null)
            {
                foreach (var item in notaDTO.Itens)
                    item.ClassificacaoContabil = factory.Cria(item.ValorLiquido);
                return;
            }

            // Debits tied to a specific item are grouped by the item id in IdVinculo. Debits that
            // have an IdVinculo but a different TipoDeVinculo fall into neither this group nor the
            // unlinked list.
            ILookup<int?, LancamentoContabilDTO.Partida> debitosComItemVinculado = notaBO.LancamentoContabil.AsLancamentoContabilDTO.Partidas
                .Where(p => p.ValorDebito.HasValue && p.TipoDeVinculo == "Item NF Fornecedor" && p.IdVinculo.HasValue).ToLookup(p => p.IdVinculo);

            // Unlinked debits form a pool that the loop below consumes by removing or clearing
            // entries, so no debit is used for two items.
            var debitosSemItemVinculado = notaBO.LancamentoContabil.AsLancamentoContabilDTO.Partidas.Where(p => p.ValorDebito.HasValue && !p.IdVinculo.HasValue).ToList();


            // Three attempts per item, in order: first its linked debits; then the first unlinked
            // debit equal to the item's net value or its Valor; then the whole remaining pool if
            // the pool adds up to the net value. Example: items with net values 50 and 70, pool
            // 50, 30 and 40. The first item takes the 50, and the second takes 30 + 40.
            foreach (var item in notaDTO.Itens)
            {
                if (debitosComItemVinculado.Contains(item.Id))
                {
                    var debitos = debitosComItemVinculado[item.Id];
                    item.ClassificacaoContabil = factory.Cria(notaBO.IdEmpresa.GetValueOrDefault(), debitos);
                    continue;
                }

                var debito = debitosSemItemVinculado.FirstOrDefault(d => d.ValorDebito.Value == item.ValorLiquido || d.ValorDebito.Value == item.Valor);
                if (debito != null)
                {
                    item.ClassificacaoContabil = factory.Cria(notaBO.IdEmpresa.GetValueOrDefault(), debito);
                    debitosSemItemVinculado.Remove(debito);
                    continue;
                }

                if (debitosSemItemVinculado.Sum(d => d.ValorDebito.Value) == item.ValorLiquido)
                {
                    item.ClassificacaoContabil = factory.Cria(notaBO.IdEmpresa.GetValueOrDefault(), debitosSemItemVinculado);
                    debitosSemItemVinculado.Clear();
                    continue;
                }
            }

            // Final fallback for items left without a classification, including any that got none
            // from the business object. It applies only when exactly one unlinked debit remains
            // and it equals the sum of their net values.
            var itensSemClassificacao = notaDTO.Itens.Where(i => i.ClassificacaoContabil == null).ToList();
            if (!itensSemClassificacao.Any())
                return;
            if (!debitosSemItemVinculado.Any())
                return;
            if (debitosSemItemVinculado.Count > 1)
                return;
            if (debitosSemItemVinculado.First().ValorDebito.Value != itensSemClassificacao.Sum(i => i.ValorLiquido))
                return;

            // "Estoque" items count toward the sum but get no classification. Example: a leftover
            // debit of 120 with unclassified items of 80 and 40 (Estoque). The sums match, and
            // only the 80 item is classified, using its own value of 80.
            foreach (var item in itensSemClassificacao)
            {
                if (item.Destino == "Estoque")
                    continue;
                item.ClassificacaoContabil = factory.Cria(notaBO.IdEmpresa.GetValueOrDefault(), debitosSemItemVinculado.First(), item.ValorLiquido);
            }
        }


        /// <summary>
        /// ToDictionary throws on repeated classification ids in the input. Items whose id has no
        /// match keep their current ClassificacaoDoProduto, which adapta does not set.
        /// </summary>
        private void carregaClassificacoesDeProdutos(NotaFiscalDeCompraDTO nota, IEnumerable<ClassificacaoDeProdutoDTO> classificacoes)
        {
            var classificacoesPorId = classificacoes.ToDictionary(c => c.Id);

            foreach (var item in nota.Itens)
            {
                if (item.IdClassificacaoDeProduto.HasValue)
                {
                    if (classificacoesPorId.ContainsKey(item.IdClassificacaoDeProduto.Value))
                    {
                        item.ClassificacaoDoProduto = classificacoesPorId[item.IdClassificacaoDeProduto.Value];
                    }
                }
            }
        }
    }
}
