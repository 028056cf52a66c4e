/*
 * Builds the list of PoliticaDePremiacaoEmbaladeirasBO objects, each with its FaixaDePremiacaoBO
 * bands attached. Two private projections read the policy table and the band table separately, and
 * ListaPoliticas joins them in memory by policy Id.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain;
using Domain.Packing;
using Domain.interfaces;

namespace DataAccess.Repository
{
	public class PoliticaDePremiacaoEmbaladeirasRepository : RepositoryBase, IPoliticaDePremiacaoEmbaladeirasRepository
	{
		private IQueryable<PoliticaDePremiacaoEmbaladeirasBO> QueryPoliticas
		{
			get
			{
				return from politica in Db.GetTable<PoliticaDePremiacaoEmbaladeirasEntity>()
					   select new PoliticaDePremiacaoEmbaladeirasBO
					   {
						   DataInicial = politica.DataInicial,
						   DataFinal = politica.DataFinal,
						   Id = politica.Id,
						   TimeStamp = politica.TimeStamp
					   };
			}
		}

		private IQueryable<PoliticaDePremiacaoEmbaladeirasBO.FaixaDePremiacaoBO> QueryFaixasDePremiacao
		{
			get
			{
				return from faixa in Db.GetTable<FaixaDePremiacaoEmbaladeirasEntity>()
					   select new PoliticaDePremiacaoEmbaladeirasBO.FaixaDePremiacaoBO
					   {
						   IdPolitica = faixa.IdPolitica,
						   ProducaoInicialKg = faixa.ProducaoInicialKg,
						   ProducaoFinalKg = faixa.ProducaoFinalKg,
						   ValorPremioPorKg = faixa.ValorPremioPorKg
					   };
			}
		}

		public List<PoliticaDePremiacaoEmbaladeirasBO> ListaPoliticas()
		{
			List<PoliticaDePremiacaoEmbaladeirasBO> politicas = QueryPoliticas.ToList();

			// Every band is loaded in one query and grouped by IdPolitica, so each policy needs
			// only a lookup rather than a further query.
			ILookup<int, PoliticaDePremiacaoEmbaladeirasBO.FaixaDePremiacaoBO> faixasDePremiacaoLookup =
				QueryFaixasDePremiacao.ToLookup(f => f.IdPolitica);

			foreach (PoliticaDePremiacaoEmbaladeirasBO politica in politicas)
			{
				// A policy with no bands gets an empty group from the lookup, so nothing is added.
				// Bands are ordered by their starting kilogram value.
				politica.FaixasDePremiacao.AddRange(faixasDePremiacaoLookup[politica.Id].OrderBy(f => f.ProducaoInicialKg));
			}
			return politicas;
		}
	}
}
