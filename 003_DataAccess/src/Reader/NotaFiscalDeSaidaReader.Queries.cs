/*
 * Holds four composable queries over outgoing invoices. The headers are keyed by Id, and the
 * items, the items' fields of origin and the installments each carry IdNota. Loading an invoice
 * therefore means filtering the header query by Id and the other three by the same value. Each
 * property builds a new query on every get, and nothing runs until it is enumerated. Reference
 * data comes in thin form, an id with at most a name or a number.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using static DataTransfer.DTO.NotaFiscalDeSaidaDTO;

namespace DataAccess.Reader
{
    public partial class NotaFiscalDeSaidaReader
    {
        /// <summary>
        /// The invoice headers; the agricultural data comes as its stored JSON and the child lists
        /// are filled by the callers.
        /// </summary>
        private IQueryable<NotaFiscalDeSaidaDTO> QueryNotas
        {
            get
            {
                // There are no joins, so each invoice row gives exactly one DTO. None is lost for
                // a missing client, carrier or nature of operation, because those stay as ids.
                return from nota in Db.GetTable<NotaFiscalDeSaidaEntity>()
                       select new NotaFiscalDeSaidaDTO
                       {
                           // Tipo is built with only its Id; every other member of that TipoDTO
                           // keeps its default. Monetary totals are copied as stored and are not
                           // recomputed from the items.
                           Id = nota.Id,
                           TimeStamp = nota.TimeStamp,
                           Tipo = new TipoDTO { Id = nota.IdTipo },
                           IdEmpresa = nota.IdEmpresa,
                           TipoDeNotaFiscal = nota.TipoDeNotaFiscal,
                           IdNaturezaDeOperacao = nota.IdNaturezaDeOperacao,
                           IdCliente = nota.IdCliente,
                           IdAnoAgricola = nota.IdAnoAgricola,
                           IdInscricaoEstadual = nota.IdInscricaoEstadual,
                           IdPedido = nota.IdPedido,
                           IdPesagem = nota.IdPesagem,
                           IdLocalDeEntrega = nota.IdLocalDeEntrega,
                           IdTransportadora = nota.IdTransportadora,
                           IdUnidadeDaFederacaoDoVeiculo = nota.IdUnidadeDaFederacaoDoVeiculo,
                           IdUnidadeDaFederacaoDoReboque = nota.IdUnidadeDaFederacaoDoReboque,
                           PlacaDoVeiculo = nota.PlacaDoVeiculo,
                           PlacaDoReboque = nota.PlacaDoReboque,
                           ModalidadeFrete = nota.ModalidadeFrete,
                           DataDeEmissao = nota.DataDeEmissao,
                           DataDeSaida = nota.DataDeSaida,
                           DataDeCarregamento = nota.DataDeCarregamento,
                           DataPrevistaDeEntrega = nota.DataPrevistaDeEntrega,
                           NumeroNotaFiscal = nota.NumeroNotaFiscal,
                           SerieNotaFiscal = nota.SerieNotaFiscal,
                           Finalidade = nota.Finalidade,
                           IsConsumidorFinal = nota.IsConsumidorFinal,
                           DispensaConfirmacao = nota.DispensaConfirmacao,
                           ChaveDeAcesso = nota.ChaveDeAcesso,
                           SituacaoNFe = nota.SituacaoNFe,
                           NumeroReciboSefaz = nota.NumeroReciboSefaz,
                           CodigoSituacaoSefaz = nota.CodigoSituacaoSefaz,
                           MotivoRejeicaoSefaz = nota.MotivoRejeicaoSefaz,
                           InformacoesAdicionaisFisco = nota.InformacoesAdicionaisFisco,
                           InformacoesComplementares = nota.InformacoesComplementares,
                           Observacoes = nota.Observacoes,
                           ValorTotalDosProdutos = nota.ValorTotalDosProdutos,
                           ValorAcrescimosEDescontos = nota.ValorAcrescimosEDescontos,
                           ValorLiquido = nota.ValorLiquido,
                           ValorTotalDasRetencoes = nota.ValorTotalDasRetencoes,
                           ValorTotalParaRecebimento = nota.ValorTotalParaRecebimento,
                           DadosAgropecuariosSerializados = nota.DadosAgropecuarios
                       };
            }
        }

        /// <summary>
        /// The items with their stock item and lot (when set) and the accounts they are credited
        /// and debited to (when set).
        /// </summary>
        private IQueryable<ItemDTO> QueryItens
        {
            get
            {
                // Left joins through into and DefaultIfEmpty keep every item. The (int?) casts
                // make the entity keys match the nullable IdItem and IdLote. An item with no stock
                // item or lot, or with an id that has no row, still appears, with null in that
                // place.
                return from item in Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>()
                       join i in Db.GetTable<ItemDeEstoqueEntity>() on item.IdItem equals (int?)i.Id into itensDeEstoque
                       from itemDeEstoque in itensDeEstoque.DefaultIfEmpty()
                       join l in Db.GetTable<LoteDeEstoqueEntity>() on item.IdLote equals (int?)l.Id into lotes
                       from lote in lotes.DefaultIfEmpty()
                       select new ItemDTO
                       {
                           // The nested DTOs are built only when their source exists. A credit
                           // coding needs IdContaDeReceita and pairs it with IdCentroDeCusto and
                           // IdUnidadeDeNegocio. A debit coding needs IdContaDebito and pairs it
                           // with the cost centre and business unit that end in Debito. With
                           // IdContaDeReceita null and IdContaDebito 42, CodificacaoDoCredito is
                           // null and CodificacaoDoDebito has IdContaContabil 42. A cost centre
                           // stored without its account is then not returned. The tax fields below
                           // are copied one to one, with nothing computed.
                           Id = item.Id,
                           TimeStamp = item.TimeStamp,
                           IdNota = item.IdNota,
                           ItemDeEstoque = itemDeEstoque == null ? null : new ItemDeEstoqueDTO { Id = itemDeEstoque.Id, Nome = itemDeEstoque.Nome },
                           Lote = lote == null ? null : new LoteDTO { Id = lote.Id, Numero = lote.Numero },
                           CodificacaoDoCredito = item.IdContaDeReceita == null ? null : new CodificacaoContabilDTO { IdContaContabil = item.IdContaDeReceita.Value, IdCentroDeCusto = item.IdCentroDeCusto, IdUnidadeDeNegocio = item.IdUnidadeDeNegocio },
                           CodificacaoDoDebito = item.IdContaDebito == null ? null : new CodificacaoContabilDTO { IdContaContabil = item.IdContaDebito.Value, IdCentroDeCusto = item.IdCentroDeCustoDebito, IdUnidadeDeNegocio = item.IdUnidadeDeNegocioDebito },
                           IdUnidadeDeMedida = item.IdUnidadeDeMedida,
                           IdLocalDeArmazenagem = item.IdLocalDeArmazenagem,
                           IdRomaneio = item.IdRomaneio,
                           IdImovelRural = item.IdImovelRural,
                           IdContratoDeServicos = item.IdContratoDeServicos,
                           CfopSaida = item.CfopSaida,
                           Quantidade = item.Quantidade,
                           IsIsentoDeRetencoes = item.IsIsentoDeRetencoes,
                           CodigoBeneficioFiscalUF = item.CodigoBeneficioFiscalUF,
                           Especificacoes = item.Especificacoes,
                           InformacoesAdicionais = item.InformacoesAdicionais,
                           CstIcms = item.CstIcms,
                           CstPis = item.CstPis,
                           CstCofins = item.CstCofins,
                           CstIpi = item.CstIpi,
                           Csosn = item.Csosn,
                           CEnqIpi = item.CEnqIpi,
                           ModalidadeBcIcms = item.ModalidadeBcIcms,
                           ModalidadeBcIcmsSt = item.ModalidadeBcIcmsSt,
                           MotivoDesoneracaoIcms = item.MotivoDesoneracaoIcms,
                           ValorUnitario = item.ValorUnitario,
                           ValorTotal = item.ValorTotal,
                           ValorDesconto = item.ValorDesconto,
                           ValorFrete = item.ValorFrete,
                           ValorSeguro = item.ValorSeguro,
                           ValorOutrasDespesas = item.ValorOutrasDespesas,
                           ValorAcrescimosEDescontos = item.ValorAcrescimosEDescontos,
                           ValorLiquido = item.ValorLiquido,
                           PercReducaoBcIcms = item.PercReducaoBcIcms,
                           PercDiferimentoIcms = item.PercDiferimentoIcms,
                           ValorBcIcms = item.ValorBcIcms,
                           ValorBcIcmsSt = item.ValorBcIcmsSt,
                           ValorBcIcmsUfDestino = item.ValorBcIcmsUfDestino,
                           ValorBcIcmsDesonerado = item.ValorBcIcmsDesonerado,
                           ValorBcPis = item.ValorBcPis,
                           ValorBcPisSt = item.ValorBcPisSt,
                           ValorBcCofins = item.ValorBcCofins,
                           ValorBcCofinsSt = item.ValorBcCofinsSt,
                           AliquotaIcms = item.AliquotaIcms,
                           AliquotaIcmsSt = item.AliquotaIcmsSt,
                           AliquotaIcmsUfDestino = item.AliquotaIcmsUfDestino,
                           AliquotaIcmsInterestadual = item.AliquotaIcmsInterestadual,
                           AliquotaIcmsDesonerado = item.AliquotaIcmsDesonerado,
                           AliquotaPis = item.AliquotaPis,
                           AliquotaPisSt = item.AliquotaPisSt,
                           AliquotaCofins = item.AliquotaCofins,
                           AliquotaCofinsSt = item.AliquotaCofinsSt,
                           AliquotaIpi = item.AliquotaIpi,
                           ValorIcms = item.ValorIcms,
                           ValorIcmsSt = item.ValorIcmsSt,
                           ValorIcmsUfDestino = item.ValorIcmsUfDestino,
                           ValorIcmsDesonerado = item.ValorIcmsDesonerado,
                           ValorIpi = item.ValorIpi,
                           ValorPis = item.ValorPis,
                           ValorPisSt = item.ValorPisSt,
                           ValorCofins = item.ValorCofins,
                           ValorCofinsSt = item.ValorCofinsSt
                       };
            }
        }

        /// <summary>
        /// The fields of origin of the items, with the invoice each item belongs to.
        /// </summary>
        private IQueryable<LavouraDeOrigemDTO> QueryLavourasDeOrigem
        {
            get
            {
                // The inner join to the item brings in the item's IdNota, so callers can filter
                // fields by invoice. A field row whose item is missing is left out. Percentagem
                // and Quantidade come as stored, with no check that they add up.
                return from lavoura in Db.GetTable<LavouraDeOrigemDeNotaFiscalDeSaidaEntity>()
                       join item in Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>() on lavoura.IdItemDeNota equals item.Id
                       select new LavouraDeOrigemDTO
                       {
                           // IdNota is the only column taken from the item; everything else comes
                           // from the field row itself.
                           Id = lavoura.Id,
                           IdNota = item.IdNota,
                           IdItemDeNota = lavoura.IdItemDeNota,
                           IdLavoura = lavoura.IdLavoura,
                           Percentagem = lavoura.Percentagem,
                           Quantidade = lavoura.Quantidade
                       };
            }
        }

        /// <summary>
        /// The installments: the receivables the invoices generated (origin "NF Saída").
        /// </summary>
        private IQueryable<DuplicataDTO> QueryDuplicatas
        {
            // Receivables are the only source. An invoice with no receivable of that origin has no
            // installments here; otherwise there is one installment for each receivable row, with
            // its forecast id and installment number.
            get
            {
                // The origin must match the text NF Saída exactly, accent included. The IdOrigem
                // null check also means that IdOrigem.Value, read for IdNota, always has a value.
                return from conta in Db.GetTable<ContaAReceber>()
                       where conta.Origem == "NF Saída" && conta.IdOrigem != null
                       select new DuplicataDTO
                       {
                           // Valor is the principal alone. Retentions come separately and are not
                           // subtracted, so a receivable with 1000 principal and 50 retained gives
                           // Valor 1000 and ValorDasRetencoes 50.
                           IdContaAReceber = conta.Id,
                           IdNota = conta.IdOrigem.Value,
                           IdPrevisao = conta.IdPrevisao,
                           NumeroParcela = conta.NumeroParcela,
                           DataVencimento = conta.DataVencimento,
                           Valor = conta.ValorPrincipal,
                           ValorDasRetencoes = conta.ValorDasRetencoes
                       };
            }
        }
    }
}
