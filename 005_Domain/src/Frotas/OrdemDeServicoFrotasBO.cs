using System;
using Domain.Vendas;

namespace Domain.Frotas
{
    /// <summary>
    /// A fleet service order. Invoiced, it bills its value to the client (CONTA_CONTABIL_CLIENTES
    /// against CONTA_CONTABIL_RECEITAS_DE_SERVICOS_DE_FROTAS) and, with a rebate percentage, the
    /// rebate on that value to the workshop that did it (against CONTA_CONTABIL_RECEITAS_DE_REBATES),
    /// and records the change for the fleet system.
    /// </summary>
    public class OrdemDeServicoFrotasBO : BasicBO
    {
        public const string OrigemDoFaturavel = "OrdemDeServicoFrotas";
        public const string OrigemDoFaturavelDoRebate = "RebateDeOrdemDeServicoFrotas";

        public int IdEmpresa { get; set; }
        public string Numero { get; set; }
        public DateTime DataDeAbertura { get; set; }
        public DateTime? DataDeEncerramento { get; set; }
        public string Descricao { get; set; }
        public string Situacao { get; set; }
        public int? IdCliente { get; set; }
        public int? IdFornecedor { get; set; }
        public decimal Valor { get; set; }
        public decimal PercentualDeRebate { get; set; }

        /// <summary>
        /// Where the client receives its notices (the e-mail of its first address).
        /// </summary>
        public string EmailDoCliente { get; set; }

        public decimal ValorDoRebate => Math.Round(Valor * PercentualDeRebate / 100m, 2);

        /// <summary>
        /// Marks the closed order invoiced; an order invoiced already, still open, without client
        /// or value, or with a rebate but no workshop, is refused.
        /// </summary>
        public ResultadoDoFaturamento AtribuiSituacaoFaturada(int idUsuario)
        {
            if (Situacao == Constants.Constants.SituacaoDeOrdemDeServicoFrotas.Faturada)
                throw new Exception($"Ordem de serviço {Numero} já faturada!");
            if (DataDeEncerramento == null)
                throw new Exception($"Ordem de serviço {Numero} não encerrada!");
            if (IdCliente == null || Valor <= 0m)
                throw new Exception($"Ordem de serviço {Numero} sem cliente ou sem valor a faturar!");
            if (PercentualDeRebate > 0m && IdFornecedor == null)
                throw new Exception($"Ordem de serviço {Numero} com rebate sem fornecedor!");
            var contaClientes = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_CLIENTES");
            var contaReceitas = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_RECEITAS_DE_SERVICOS_DE_FROTAS");
            if (contaClientes == null || contaReceitas == null)
                throw new Exception("Contas contábeis de clientes ou de receitas de serviços de frotas não encontradas!");

            Situacao = Constants.Constants.SituacaoDeOrdemDeServicoFrotas.Faturada;
            var resultado = new ResultadoDoFaturamento
            {
                Evento = new EventoDeIntegracaoFrotasBO { IdOrdemDeServico = Id, DataEHora = DateTime.Now, IdUsuario = idUsuario, Situacao = Situacao },
                FaturavelPrincipal = faturavel(OrigemDoFaturavel, IdCliente.Value, $"Ordem de serviço frotas {Numero}", Valor, contaClientes.Id, contaReceitas.Id)
            };
            if (ValorDoRebate > 0m)
            {
                var contaRebates = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_RECEITAS_DE_REBATES")
                                   ?? throw new Exception("Conta contábil de receitas de rebates não encontrada!");
                resultado.FaturavelDoRebate = faturavel(OrigemDoFaturavelDoRebate, IdFornecedor.Value, $"Rebate da ordem de serviço frotas {Numero}", ValorDoRebate, contaClientes.Id, contaRebates.Id);
            }
            return resultado;
        }

        private FaturavelBO faturavel(string origem, int idCliente, string descricao, decimal valor, int idContaDebito, int idContaCredito)
        {
            return new FaturavelBO
            {
                Data = DateTime.Today,
                IdEmpresa = IdEmpresa,
                IdCliente = idCliente,
                Origem = origem,
                IdOrigem = Id,
                Descricao = descricao,
                Valor = valor,
                IdContaDebito = idContaDebito,
                IdContaCredito = idContaCredito,
                Situacao = Constants.Constants.SituacoesDeFaturaveis.FaturamentoAutorizado,
                Repositorio = repositorio
            };
        }

        public class ResultadoDoFaturamento
        {
            public EventoDeIntegracaoFrotasBO Evento { get; set; }
            public FaturavelBO FaturavelPrincipal { get; set; }
            public FaturavelBO FaturavelDoRebate { get; set; }
        }
    }

    /// <summary>
    /// A change of situation of a fleet service order made here.
    /// </summary>
    public class EventoDeIntegracaoFrotasBO : BasicBO
    {
        public int IdOrdemDeServico { get; set; }
        public DateTime DataEHora { get; set; }
        public int IdUsuario { get; set; }
        public string Situacao { get; set; }
    }
}
