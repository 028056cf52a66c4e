/*
 * Reports accounts payable linked to receivables that still have an unpaid balance. A view of
 * these accounts is projected into report items through a query property. EmiteRelatorio narrows
 * that query by company, by client and by optional emission and due-date bounds, then executes it.
 */
using System;
using DataAccess.DBView;
using DataTransfer.DTO;
using System.Linq;

namespace DataAccess.Reader
{
	public class ContasAPagarVinculadasAContasAReceberReader : BasicReader
	{
		/// <summary>
		/// A new, unexecuted query is built on every get. Nothing runs until it is enumerated.
		/// </summary>
		public IQueryable<ContasAPagarVinculadasAContasAReceberDTO.Item> QueryContasAPagar
		{
			get
			{
				return Db.GetTable<ContaAPagarVinculadaAFaturavelDBView>()
					.Select(contaAPagar => new ContasAPagarVinculadasAContasAReceberDTO.Item()
					{
						CnpjDoFornecedor = contaAPagar.CnpjDoFornecedor,
						DataDoUltimoPagamento = contaAPagar.DataDoUltimoPagamento,
						DataEmissao = contaAPagar.DataEmissao,
						DataVencimento = contaAPagar.DataVencimento,
						IdCliente = contaAPagar.IdCliente,
						IdContaAPagar = contaAPagar.IdContaAPagar,
						IdEmpresa = contaAPagar.IdEmpresa,
						NomeDaEmpresa = contaAPagar.NomeDaEmpresa,
						NomeDoCliente = contaAPagar.NomeDoCliente,
						NomeDoFornecedor = contaAPagar.NomeDoFornecedor,
						NumeroDoPedido = contaAPagar.NumeroDoPedido,
						NumeroDocumento = contaAPagar.NumeroDocumento,
						NumeroParcela = contaAPagar.NumeroParcela,
						ValorRecebido = contaAPagar.ValorRecebido,
						ValorAguardandoAutorizacao = contaAPagar.ValorAguardandoAutorizacao,
						ValorAguardandoEncaminhamento = contaAPagar.ValorAguardandoEncaminhamento,
						ValorRecebidoPorAdiantamento = contaAPagar.ValorRecebidoPorAdiantamento,
						ValorBrutoNotasFiscais = contaAPagar.ValorBrutoNotasFiscais,
						ValorFaturado = contaAPagar.ValorFaturado,
						ValorFaturamentoAutorizado = contaAPagar.ValorFaturamentoAutorizado,
						ValorLiquidoNotasFiscais = contaAPagar.ValorLiquidoNotasFiscais,
						ValorPago = contaAPagar.ValorPago,
						ValorPrincipal = contaAPagar.ValorPrincipal,
					});
			}
		}
		public ContasAPagarVinculadasAContasAReceberDTO EmiteRelatorio(FiltroDeContasAPagarVinculadasAContasAReceberDTO filtro)
		{
			var relatorio = new ContasAPagarVinculadasAContasAReceberDTO();
			// Only items whose company and client both appear in the filter's id lists are kept.
			var queryFiltrada = QueryContasAPagar
				.Where(c => filtro.IdsEmpresas.Contains(c.IdEmpresa))
				.Where(c => filtro.IdsClientes.Contains(c.IdCliente));

			// Each date bound applies only when its Considerar flag is set. Bounds are inclusive,
			// so an emission date equal to DataInicial or DataFinal still matches.
			if (filtro.PeriodoDeEmissao.ConsiderarDataInicial) {
				queryFiltrada = queryFiltrada.Where(c => c.DataEmissao >= filtro.PeriodoDeEmissao.DataInicial);
			}
			if (filtro.PeriodoDeEmissao.ConsiderarDataFinal) {
				queryFiltrada = queryFiltrada.Where(c => c.DataEmissao <= filtro.PeriodoDeEmissao.DataFinal);
			}
			if (filtro.PeriodoDeVencimento.ConsiderarDataInicial) {
				queryFiltrada = queryFiltrada.Where(c => c.DataVencimento >= filtro.PeriodoDeVencimento.DataInicial);
			}
			if (filtro.PeriodoDeVencimento.ConsiderarDataFinal) {
				queryFiltrada = queryFiltrada.Where(c => c.DataVencimento <= filtro.PeriodoDeVencimento.DataFinal);
			}

			// Keeps only balances still open. A principal of 100 with 60 paid stays; 100 with 100
			// paid is dropped. ToList executes the whole filtered query here.
			var contasAPagar = queryFiltrada.Where(c => c.ValorPrincipal > c.ValorPago).ToList();
			relatorio.Itens = contasAPagar.ToList();
			return relatorio;
		}
	}
}
