/*
 * Exposes the stored NotaFiscalDeSaidaEntity rows as a composable query that maps each row onto a
 * NotaFiscalDeSaidaBO business object, one property at a time. The query comes from the Db table
 * access inherited from RepositoryBase and is not executed here. Callers filter, order or page it,
 * and it runs only when they enumerate it.
 */
using DataAccess.Entity;
using DataTransfer;
using Domain;
using Domain.interfaces;
using Domain.Vendas;
using Newtonsoft.Json;
using System.Linq;

namespace DataAccess.Repository
{
    public partial class NotaFiscalDeSaidaRepository : RepositoryBase, INotaFiscalDeSaidaRepository
    {
        /// <summary>
        /// The property is typed as IQueryable, so the Select stays an expression tree and any
        /// operators a caller appends become part of the same query handed to the provider. The
        /// getter itself does no database work and builds a fresh query on each read.
        /// </summary>
        public IQueryable<NotaFiscalDeSaidaBO> QueryNotas
        {
            get
            {
                // Each property is copied from the entity member of the same name, except
                // DadosAgropecuariosSerializados, which takes DadosAgropecuarios unchanged. The
                // business object therefore receives the stored serialized form, and this
                // projection does no parsing. A member added to the entity reaches the BO only
                // when a matching assignment is added here.
                return Db.GetTable<NotaFiscalDeSaidaEntity>().Select((NotaFiscalDeSaidaEntity nota) => new NotaFiscalDeSaidaBO
                {
                    ChaveDeAcesso = nota.ChaveDeAcesso,
                    CodigoSituacaoSefaz = nota.CodigoSituacaoSefaz,
                    DataDeCarregamento = nota.DataDeCarregamento,
                    DataDeEmissao = nota.DataDeEmissao,
                    DataDeSaida = nota.DataDeSaida,
                    DataPrevistaDeEntrega = nota.DataPrevistaDeEntrega,
                    Finalidade = nota.Finalidade,
                    Id = nota.Id,
                    IdCliente = nota.IdCliente,
                    IdEmpresa = nota.IdEmpresa,
                    IdLocalDeEntrega = nota.IdLocalDeEntrega,
                    IdNaturezaDeOperacao = nota.IdNaturezaDeOperacao,
                    IdPedido = nota.IdPedido,
                    InformacoesAdicionaisFisco = nota.InformacoesAdicionaisFisco,
                    InformacoesComplementares = nota.InformacoesComplementares,
                    IsConsumidorFinal = nota.IsConsumidorFinal,
                    MotivoRejeicaoSefaz = nota.MotivoRejeicaoSefaz,
                    NumeroNotaFiscal = nota.NumeroNotaFiscal,
                    NumeroReciboSefaz = nota.NumeroReciboSefaz,
                    SerieNotaFiscal = nota.SerieNotaFiscal,
                    SituacaoNFe = nota.SituacaoNFe,
                    Observacoes = nota.Observacoes,
                    TimeStamp = nota.TimeStamp,
                    ValorAcrescimosEDescontos = nota.ValorAcrescimosEDescontos,
                    ValorLiquido = nota.ValorLiquido,
                    ValorTotalDosProdutos = nota.ValorTotalDosProdutos,
                    ValorTotalDasRetencoes = nota.ValorTotalDasRetencoes,
                    ValorTotalParaRecebimento = nota.ValorTotalParaRecebimento,
                    IdAnoAgricola = nota.IdAnoAgricola,
                    IdInscricaoEstadual = nota.IdInscricaoEstadual,
                    IdPesagem = nota.IdPesagem,
                    IdTipo = nota.IdTipo,
                    DispensaConfirmacao = nota.DispensaConfirmacao,
                    IdTransportadora = nota.IdTransportadora,
                    PlacaDoVeiculo = nota.PlacaDoVeiculo,
                    PlacaDoReboque = nota.PlacaDoReboque,
                    IdUnidadeDaFederacaoDoVeiculo = nota.IdUnidadeDaFederacaoDoVeiculo,
                    IdUnidadeDaFederacaoDoReboque = nota.IdUnidadeDaFederacaoDoReboque,
                    ModalidadeFrete = nota.ModalidadeFrete,
                    TipoDeNotaFiscal = nota.TipoDeNotaFiscal,
                    DadosAgropecuariosSerializados = nota.DadosAgropecuarios
                });
            }
        }
    }
}
