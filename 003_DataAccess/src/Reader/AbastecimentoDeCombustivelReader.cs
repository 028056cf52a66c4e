using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;

namespace DataAccess.Reader
{
	/// <summary>
	/// Fuel fill-ups as the screen shows them, with the cost of their stock exit (the movement of
	/// origin "AbastecimentoDeCombustivel"; zero while it has none).
	/// </summary>
	public class AbastecimentoDeCombustivelReader : BasicReader
	{
		private IQueryable<AbastecimentoDeCombustivelDTO> QueryAbastecimentos
		{
			get
			{
				return from abastecimento in Db.GetTable<AbastecimentoDeCombustivelEntity>()
					   join movimento in Db.GetTable<MovimentoDeEstoque>().Where(m => m.Origem == "AbastecimentoDeCombustivel")
						   on abastecimento.Id equals movimento.IdOrigem into movimentos
					   from movimento in movimentos.DefaultIfEmpty()
					   select new AbastecimentoDeCombustivelDTO
					   {
						   Id = abastecimento.Id,
						   TimeStamp = abastecimento.TimeStamp,
						   DataReferencia = abastecimento.DataReferencia,
						   IdLocalDeArmazenagem = abastecimento.IdLocalDeArmazenagem,
						   IdItemDeEstoque = abastecimento.IdItemDeEstoque,
						   IdItemDeImobilizado = abastecimento.IdItemDeImobilizado,
						   Quantidade = abastecimento.Quantidade,
						   IdContaDebito = abastecimento.IdContaDebito,
						   IdCentroDeCusto = abastecimento.IdCentroDeCusto,
						   CustoMedio = movimento == null ? 0M : movimento.CustoMedio,
						   ValorTotal = movimento == null ? 0M : movimento.Valor
					   };
			}
		}

		/// <summary>
		/// The fill-ups from the day of dataInicial to the day of dataFinal, both whole, by date.
		/// </summary>
		public AbastecimentosDeCombustiveisDTO ListaAbastecimentos(DateTime dataInicial, DateTime dataFinal)
		{
			var inicio = dataInicial.Date;
			var fim = dataFinal.Date.AddDays(1);
			List<AbastecimentoDeCombustivelDTO> abastecimentos = QueryAbastecimentos
				.Where(a => a.DataReferencia >= inicio && a.DataReferencia < fim)
				.OrderBy(a => a.DataReferencia).ThenBy(a => a.Id)
				.ToList();
			return new AbastecimentosDeCombustiveisDTO
			{
				Abastecimentos = abastecimentos,
				QuantidadeTotal = abastecimentos.Sum(a => a.Quantidade),
				ValorTotal = abastecimentos.Sum(a => a.ValorTotal)
			};
		}

		/// <summary>
		/// Null when no fill-up has the id.
		/// </summary>
		public AbastecimentoDeCombustivelDTO ConsultaAbastecimento(int idAbastecimento)
		{
			return QueryAbastecimentos.FirstOrDefault(a => a.Id == idAbastecimento);
		}
	}
}
