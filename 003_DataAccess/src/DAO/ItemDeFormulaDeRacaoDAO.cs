/*
 * Loads the items of one or several feed formulas, each carrying its product's name. Both
 * ListaItens overloads only build a filter on IdFormulaDeRacao and hand it to montaItens. That
 * method joins the items to stock items, orders them by item Id, runs the query once and copies
 * each product name onto its item.
 */
using DataAccess.Entity;
using Domain.entity;
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable CS1591
#pragma warning disable CS1570

namespace DataAccess.DAO {
	public class ItemDeFormulaDeRacaoDAO : DAO<ItemDeFormulaDeRacao> {

		public List<ItemDeFormulaDeRacao> ListaItens(int idFormula) {
			var query = db.GetTable<ItemDeFormulaDeRacao>( ).Where( item => item.IdFormulaDeRacao == idFormula );
			return montaItens( query );
		}

		public List<ItemDeFormulaDeRacao> ListaItens(IEnumerable<int> idsFormulas) {
			var query = db.GetTable<ItemDeFormulaDeRacao>( ).Where( item => idsFormulas.Contains( item.IdFormulaDeRacao ) );
			return montaItens( query );
		}

		private List<ItemDeFormulaDeRacao> montaItens(IQueryable<ItemDeFormulaDeRacao> queryBase) {
			// This is an inner join, so items whose IdProduto has no stock item are dropped.
			var itensComNomes = queryBase.Join( db.GetTable<ItemDeEstoqueEntity>( ),
					item => item.IdProduto,
					itemDeEstoque => itemDeEstoque.Id,
					( item, itemDeEstoque ) => new {
						item, itemDeEstoque
					} ).OrderBy(h => h.item.Id).Select( r => new {
						item = r.item, nomeDoProduto = r.itemDeEstoque.Nome
					} ).ToList( );
			foreach(var i in itensComNomes) {
				i.item.NomeDoProduto = i.nomeDoProduto;
			}
			return itensComNomes.Select(row => row.item).ToList();
		}
	}
}
