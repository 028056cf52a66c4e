/*
 * Lists fixed-asset items ordered by description. All categories are read once into an id-to-name
 * dictionary. Items are materialized before mapping, so each category name is looked up in memory
 * rather than by a join.
 */
using Domain.interfaces;
using DataAccess.Context;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;

namespace DataAccess.Reader
{
	public class ItemDeImobilizadoIntegracaoReader : BasicReader
	{
		/// <summary>
		/// Every fixed-asset item, active or not, with its category's name.
		/// </summary>
		public List<ItemDeImobilizadoIntegracaoDTO> ListaItens()
		{
			var categorias = Db.GetTable<CategoriaDeImobilizado>().ToDictionary(c => c.Id, c => c.Nome);
			var itens = Db.GetTable<ItemDeImobilizadoEntity>().OrderBy(i => i.Descricao).ToList();
			return itens.Select(item => new ItemDeImobilizadoIntegracaoDTO
			{
				Id = item.Id,
				Descricao = item.Descricao,
				CodigoDeFrota = item.CodigoDeFrota,
				IdCategoria = item.IdCategoria,
				Categoria = item.IdCategoria != null && categorias.ContainsKey(item.IdCategoria.Value) ? categorias[item.IdCategoria.Value] : null,
				IdEmpresa = item.IdEmpresa,
				IdUnidadeDeNegocio = item.IdUnidadeDeNegocio,
				IdCentroDeCusto = item.IdCentroDeCusto,
				IdItemPai = item.IdItemPai,
				Ativo = item.Ativo
			}).ToList();
		}
	}
}
