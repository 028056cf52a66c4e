/*
 * Reads storage contracts as DTOs with their products attached: ListaContratos and
 * ConsultaContrato take contracts from QueryContratos and fill each one's Produtos from
 * QueryProdutos, sorted by stock item name.
 */
using System.Linq;
using System.Collections.Generic;
using DataTransfer.DTO;
using DataTransfer.Consultas;
using Infra.Helpers;

namespace DataAccess.Reader
{
	public partial class ContratoDeArmazenagemReader: BasicReader
	{
		#region queries
		public IQueryable<ContratoDeArmazenagemDTO.Produto> QueryProdutos
		{
			get
			{
				// Inner join: a product whose IdItemDeEstoque matches no stock item is left out of
				// every result, since NomeDoItemDeEstoque comes from that item.
				return Db.GetTable<Entity.ProdutoDeContratoDeArmazenagemEntity>().Join(Db.GetTable<Entity.ItemDeEstoqueEntity>(), produto => produto.IdItemDeEstoque, item => item.Id, (produto, item) => new ContratoDeArmazenagemDTO.Produto
				{
					Id = produto.Id,
					IdContrato = produto.IdContrato,
					IdItemDeEstoque = produto.IdItemDeEstoque,
					IdTabelaDeCustosDeRecepcao = produto.IdTabelaDeCustosDeRecepcao,
					NomeDoItemDeEstoque = item.Nome,
					QuantidadeContratada = produto.QuantidadeContratada,
					FormaDeCobrancaDosCustosDeRecepcao = produto.FormaDeCobrancaDosCustosDeRecepcao,
					FormaDeCobrancaDosCustosDeArmazenagem = produto.FormaDeCobrancaDosCustosDeArmazenagem,
					TaxaDeArmazenagem = produto.TaxaDeArmazenagem,
					PercentagemDeQuebraTecnica = produto.PercentagemDeQuebraTecnica
				});
			}
		}
		#endregion

		#region métodos
		// pega lista de Contratos de Armazenagem com produtos, mas sem pesagens
		public List<ContratoDeArmazenagemDTO> ListaContratos()
		{
			var contratos = QueryContratos.OrderBy(c => c.Id).ToList();
			// Loads all products in one query and groups them by contract in memory rather than
			// querying once per contract; the name order is kept within each group.
			var produtos = QueryProdutos.OrderBy(p => p.NomeDoItemDeEstoque).ToLookup(p => p.IdContrato, p => p);

			foreach (var contrato in contratos)
			{
				// A lookup yields an empty sequence for a missing key, so a contract without
				// products gets an empty list, not null.
				contrato.Produtos = produtos[contrato.Id].ToList();
			}
			return contratos;
		}

		public ContratoDeArmazenagemDTO ConsultaContrato(int idContrato)
		{
			//Busca o contrato de armaznegaem
			var contrato = QueryContratos.Where(c => c.Id == idContrato).FirstOrDefault();
			if (contrato == null)
			{
				return null;
			}
			//Busca os produtos do contrato
			contrato.Produtos = QueryProdutos.Where(p => p.IdContrato == idContrato).OrderBy(p => p.NomeDoItemDeEstoque).ToList();

			return contrato;
		}
		#endregion

	}
}
