/*
 * Builds the list of accounts payable, each carrying the origins it came from. Payments are first
 * aggregated per account, and that aggregate query is passed on when the accounts query is built.
 * Origins come from two sources, recuperaOrigens and recuperaOrigensAntigas, which are merged and
 * indexed by account id. The DTOs are then built from the materialized accounts, and the matching
 * origins are attached to each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.entity;
using DataTransfer.DTO;
using DataAccess.DBView;

namespace DataAccess.Reader
{
	public partial class ContaAPagarComOrigensReader : BasicReader
	{
		public List<ContaAPagarComOrigensDTO> ListaContasAPagarComOrigens()
		{
			var queryPagamentos = recuperaPagamentos();
			var queryContasAPagar = recuperaContasAPagar(queryPagamentos);
			// The lookup groups origins from both sources by IdContaAPagar, so an account that
			// appears in both sources gets all of them.
			var origens = recuperaOrigens(queryContasAPagar)
				.Union(recuperaOrigensAntigas(queryContasAPagar))
				.ToLookup(o => o.IdContaAPagar);
			// ToList runs the accounts query once. AsQueryable then lets montaDTOs work on those
			// in-memory rows instead of querying the database again.
			var contasAPagar = montaDTOs(queryContasAPagar.ToList().AsQueryable(), queryPagamentos).ToList();
			return anexaOrigens(contasAPagar, origens);
		}
		private IQueryable<PagamentoDeTituloDBView> recuperaPagamentos()
		{
			// Produces one row per account that has payments. The last payment date is the maximum
			// DataPagamento, and every amount column is summed across that account's payments.
			return from pagamento in Db.GetTable<PagamentoDeTitulo>()
				   group pagamento by pagamento.IdContaAPagar into grupo
				   select new PagamentoDeTituloDBView()
				   {
					   IdContaAPagar = grupo.Key,
					   DataDoUltimoPagamento = grupo.Max(r => r.DataPagamento),
					   ValorPrincipal = grupo.Sum(r => r.ValorPrincipal),
					   ValorDosJuros = grupo.Sum(r => r.ValorDosJuros),
					   ValorDaMulta = grupo.Sum(r => r.ValorDaMulta),
					   ValorDeOutrosAcrescimos = grupo.Sum(r => r.ValorDeOutrosAcrescimos),
					   ValorDaVariacaoCambial = grupo.Sum(r => r.ValorDaVariacaoCambial),
					   ValorDosDescontos = grupo.Sum(r => r.ValorDosDescontos),
					   ValorPago = grupo.Sum(r => r.ValorPago)
				   };
		}
		private List<ContaAPagarComOrigensDTO.Origem> recuperaOrigensAntigas(IQueryable<ContaAPagar> queryContasAPagar)
		{
			// Accounts whose Origem is "Importação" become a synthetic origin built from their own
			// fields, with IdCliente fixed at 0. ToList executes this query immediately.
			return queryContasAPagar
				.Where(contaAPagar => contaAPagar.Origem == "Importação")
				.Select(contaAPagar => new ContaAPagarComOrigensDTO.Origem()
				{
					DataEntrada = contaAPagar.DataEmissao.Value,
					Descricao = contaAPagar.Observacoes,
					IdCliente = 0,
					IdContaAPagar = contaAPagar.Id,
					ValorTotal = contaAPagar.ValorPrincipal
				})
				.ToList();
		}
		private List<ContaAPagarComOrigensDTO> anexaOrigens(List<ContaAPagarComOrigensDTO> contasAPagar, ILookup<int, ContaAPagarComOrigensDTO.Origem> origens)
		{
			var contasAPagarComOrigem = new List<ContaAPagarComOrigensDTO>();
			foreach (var contaAPagar in contasAPagar)
			{
				contasAPagarComOrigem.Add(contaAPagar);
				// The same DTO instances are mutated and returned. Accounts with no entry in the
				// lookup get an empty list rather than null.
				contaAPagar.Origens = origens.Contains(contaAPagar.Id) ? (origens[contaAPagar.Id]).ToList() : new List<ContaAPagarComOrigensDTO.Origem>();
			}
			return contasAPagarComOrigem;
		}
	}
}
