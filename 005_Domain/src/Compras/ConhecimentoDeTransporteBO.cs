using System;
using System.Linq;
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Infra.TypeExtension;

namespace Domain.Compras
{
    /// <summary>
    /// A bill of lading (CT-e) of a purchase freight: the carrier, number, issue date and value,
    /// the document it carried (Origem, IdOrigem) and, when the freight was bought through a
    /// purchase order, the order item it delivers. Its entry (origin "FreteDeCompra") debits the
    /// classification's accounts and credits the freight payable account
    /// (CONTA_CONTABIL_FRETES_A_PAGAR) on the carrier; it is settled on DataDeLiquidacao.
    /// </summary>
    public class ConhecimentoDeTransporteBO : BasicBO
    {
        public const string OrigemDoLancamento = "FreteDeCompra";

        public int IdEmpresa { get; set; }
        public int? IdAnoAgricola { get; set; }
        public int IdTransportador { get; set; }
        public string Numero { get; set; }
        public DateTime DataDeEmissao { get; set; }
        public decimal Valor { get; set; }
        public string Origem { get; set; }
        public int? IdOrigem { get; set; }
        public int? IdItemDeOrdemDeCompra { get; set; }
        public decimal Quantidade { get; set; }
        public DateTime? DataDeLiquidacao { get; set; }

        public void Atualiza(ConhecimentoDeTransporteDTO dto)
        {
            if (DataDeLiquidacao.HasValue)
                throw new Exception($"Conhecimento de transporte {Numero} já liquidado!");
            if (dto.IdEmpresa == 0 || dto.IdTransportador == 0 || string.IsNullOrWhiteSpace(dto.Numero) || dto.Valor <= 0m)
                throw new Exception("Empresa, transportador, número e valor do conhecimento de transporte são obrigatórios!");
            IdEmpresa = dto.IdEmpresa;
            IdAnoAgricola = dto.IdAnoAgricola;
            IdTransportador = dto.IdTransportador;
            Numero = dto.Numero.Trim();
            DataDeEmissao = dto.DataDeEmissao.Date;
            Valor = dto.Valor;
            Origem = dto.Origem;
            IdOrigem = dto.IdOrigem;
            IdItemDeOrdemDeCompra = dto.IdItemDeOrdemDeCompra;
            Quantidade = dto.Quantidade;
            TimeStamp = dto.TimeStamp;
        }

        /// <summary>
        /// The freight's entry: each item of the classification debited, the whole value credited
        /// to the freight payable account on the carrier. The items must add up to the value.
        /// </summary>
        public LancamentoContabilBO Contabiliza(ClassificacaoContabilDTO classificacao)
        {
            if (classificacao?.Itens == null || !classificacao.Itens.Any())
                throw new Exception("Classificação contábil do frete não informada!");
            if (classificacao.Itens.Sum(i => i.Valor) != Valor)
                throw new Exception("A classificação contábil não fecha com o valor do frete!");
            var contaFretesAPagar = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_FRETES_A_PAGAR");
            if (contaFretesAPagar == null)
                throw new Exception("Conta contábil de fretes a pagar não encontrada! Verifique o parâmetro de sistema CONTA_CONTABIL_FRETES_A_PAGAR.");
            var lancamento = new LancamentoContabilBO
            {
                DataReferencia = DataDeEmissao,
                Historico = ("FRETE CT-E " + Numero).Truncate(150),
                IdAnoAgricola = IdAnoAgricola ?? 0,
                IdEmpresa = IdEmpresa,
                IdOrigem = Id,
                NumeroDocumento = Numero,
                Origem = OrigemDoLancamento,
                Valor = Valor,
                Repositorio = repositorio
            };
            foreach (var item in classificacao.Itens)
                lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
                {
                    IdContaContabil = item.IdContaContabil,
                    IdCentroDeCustos = item.IdCentroDeCustos,
                    IdUnidadeDeNegocios = item.IdUnidadeDeNegocio,
                    IdImovelRural = item.IdImovelRural,
                    IdClienteFornecedor = item.IdClienteFornecedor,
                    ValorDebito = item.Valor
                });
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
            {
                IdContaContabil = contaFretesAPagar.Id,
                IdClienteFornecedor = IdTransportador,
                ValorCredito = Valor
            });
            return lancamento;
        }

        /// <summary>
        /// The delivery of the purchase order item the freight was bought through (its quantity
        /// and value), or null when it was bought without an order.
        /// </summary>
        public EntregaDeCompraBO GeraEntrega()
        {
            if (IdItemDeOrdemDeCompra == null)
                return null;
            return new EntregaDeCompraBO
            {
                IdItemDeOrdemDeCompra = IdItemDeOrdemDeCompra.Value,
                IdConhecimentoDeTransporte = Id,
                Data = DataDeEmissao,
                Quantidade = Quantidade,
                Valor = Valor,
                Repositorio = repositorio
            };
        }
    }

    /// <summary>
    /// A delivery of a purchase order item by a bill of lading.
    /// </summary>
    public class EntregaDeCompraBO : BasicBO
    {
        public int IdItemDeOrdemDeCompra { get; set; }
        public int IdConhecimentoDeTransporte { get; set; }
        public DateTime Data { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }

        private OrdemDeCompraBO.ItemBO itemDeOrdemDeCompra;

        public OrdemDeCompraBO.ItemBO ItemDeOrdemDeCompra
        {
            get
            {
                if (itemDeOrdemDeCompra == null)
                {
                    itemDeOrdemDeCompra = repositorio.OrdensDeCompras.ConsultaItem(IdItemDeOrdemDeCompra)
                                          ?? throw new Exception($"Item de ordem de compra {IdItemDeOrdemDeCompra} não encontrado!");
                    itemDeOrdemDeCompra.Repositorio = repositorio;
                }
                return itemDeOrdemDeCompra;
            }
        }
    }
}
