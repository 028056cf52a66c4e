/*
 * Reads reception cost tables and their humidity bands: ListaTabelas returns a light proxy list
 * sorted by name, and ConsultaTabela loads one table through QueryTabelas and attaches its bands
 * from QueryFaixas.
 */
using System.Linq;
using System.Collections.Generic;
using DataTransfer.Proxy;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
	public class TabelaDeCustosDeRecepcaoReader: BasicReader
	{
		#region queries
		public IQueryable<TabelaDeCustosDeRecepcaoDTO> QueryTabelas
		{
			get
			{
				return Db.GetTable<Entity.TabelaDeCustosDeRecepcaoEntity>().Select(tabela => new TabelaDeCustosDeRecepcaoDTO
				{
					Ativa = tabela.Ativa,
					Id = tabela.Id,
					IdItemDeEstoque = tabela.IdItemDeEstoque,
					Nome = tabela.Nome,
					TimeStamp = tabela.TimeStamp
				});
			}
		}
		public IQueryable<TabelaDeCustosDeRecepcaoDTO.Faixa> QueryFaixas
		{
			get
			{
				return Db.GetTable<Entity.FaixaDeCustoDeRecepcaoEntity>().Select(faixa => new TabelaDeCustosDeRecepcaoDTO.Faixa
				{
					CustoPorTonelada = faixa.CustoPorTonelada,
					Id = faixa.Id,
					IdTabela = faixa.IdTabela,
					PercDeRetencao = faixa.PercDeRetencao,
					Umidade = faixa.Umidade
				});
			}
		}
		#endregion

		#region métodos
		public List<TabelaDeCustosDeRecepcaoProxy> ListaTabelas()
		{
			// Projects straight from the entity instead of through QueryTabelas, so no TimeStamp
			// is set and no bands are loaded.
			return Db.GetTable<Entity.TabelaDeCustosDeRecepcaoEntity>().OrderBy(tabela => tabela.Nome).Select(tabela => new TabelaDeCustosDeRecepcaoProxy
			{
				Ativa = tabela.Ativa,
				Id = tabela.Id,
				IdItemDeEstoque = tabela.IdItemDeEstoque,
				Nome = tabela.Nome
			}).ToList();
		}

		//Relatorio de Custos de Recepcao
		public TabelaDeCustosDeRecepcaoDTO ConsultaTabela(int idTabela)
		{
			var tabela = QueryTabelas.Where(t=> t.Id == idTabela).FirstOrDefault();
			// An unknown id returns null before the band query runs.
			if (tabela == null)
			{
				return null;
			}
			// Bands come in ascending Umidade, so bands at 14 and 18 list the 14 one first; a
			// table with no bands gets an empty list.
			var faixas = QueryFaixas.Where(f => f.IdTabela == idTabela).OrderBy(f => f.Umidade);
			tabela.Faixas = faixas.ToList();
			return tabela;
		}
		#endregion
	}
}
