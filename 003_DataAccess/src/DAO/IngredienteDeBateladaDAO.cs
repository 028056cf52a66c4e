/*
 * Loads the ingredients of batches with their product names and current stock in the feed storage
 * location, and saves edited ingredient lists. Both Lista overloads read the storage location id
 * from a system parameter and join ingredients to stock items for names. They then fetch balances
 * for the distinct products at that one location and copy each quantity into EstoqueAtual. Salva
 * turns each ingredient's State and Id into a delete, update or insert on the inherited db context
 * and commits them with one SubmitChanges call.
 */
using DataAccess.Entity;
using DataAccess.Repository;
using Domain.entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.DAO {
	public class IngredienteDeBateladaDAO : DAO<IngredienteDeBatelada> {

		public List<IngredienteDeBatelada> Lista(int idBatelada) {
			var repPSis = new ParametroDeSistemaRepository();
			var idLocalRacoes = repPSis.ValorDeParametroAsInt("RACOES_ID_LOCAL_DE_ARMAZENAGEM");
			// A parameter value of 0 is treated as unset, so the method throws before any query
			// runs.
			if (idLocalRacoes == 0) {
				throw new Exception("Local de armazenagem de ração não parametrizado!");
			}
			//busca ingredientes da batelada e seus nomes
			var ingredientesComNomes = db.GetTable<ItemDeEstoqueEntity>( ).Join( db.GetTable<IngredienteDeBatelada>( ),
					itemDeEstoque => itemDeEstoque.Id,
					ingrediente => ingrediente.IdProduto,
					( itemDeEstoque, ingrediente ) => new { itemDeEstoque, ingrediente } ).Where( h => h.ingrediente.IdBatelada == idBatelada).Select( h => new { h.ingrediente, h.itemDeEstoque } );
			// The join is an inner join of stock item Id to ingredient IdProduto, so ingredients
			// with no matching stock item are left out. This loop runs the query and copies the
			// stock item's Nome onto each ingredient.
			foreach (var n in ingredientesComNomes) {
				n.ingrediente.NomeDoProduto = n.itemDeEstoque?.Nome;
			}
			List<IngredienteDeBatelada> ingredientes = ingredientesComNomes.Select( c => c.ingrediente ).ToList( );
			//busca os estoque atuais desses produtos
			List<int> idsLocaisDeEstoque = new List<int> { idLocalRacoes };
			// Distinct asks for one balance per product: ingredients with products 5, 5 and 7
			// request [5, 7].
			List<int> idsProdutos = ingredientes.Select ( i => i.IdProduto ).Distinct( ).ToList( );
			var repSaldosEstoque = new SaldoDeEstoqueRepository( );
			var estoques = repSaldosEstoque.ListaSaldosAtuais( idsLocaisDeEstoque, idsProdutos );
			foreach (var i in ingredientes) {
				var chave = new DataTransfer.DTO.SaldoDeEstoqueDTO.ChaveLocalItem( idLocalRacoes, i.IdProduto, null );
				// A product with no balance entry gets the Quantidade of a new, empty
				// SaldoDeEstoqueDTO rather than failing on the indexer.
				var estoqueDoItem = estoques.ContainsKey( chave ) ? estoques[chave]:new DataTransfer.DTO.SaldoDeEstoqueDTO( );
				i.EstoqueAtual = estoqueDoItem.Quantidade;
			}
			return ingredientes;

		}

		/// <summary>
		/// Follows the same steps as the single-batch overload. LINQ to SQL sends the batch id list
		/// as an IN filter, and one balance lookup serves the ingredients of every requested batch.
		/// </summary>
		public List<IngredienteDeBatelada> Lista(List<int> idsBateladas) {
			var repPSis = new ParametroDeSistemaRepository( );
			var idLocalRacoes = repPSis.ValorDeParametroAsInt( "RACOES_ID_LOCAL_DE_ARMAZENAGEM" );
			if (idLocalRacoes == 0) {
				throw new Exception( "Local de armazenagem de ração não parametrizado!" );
			}
			//busca ingredientes da batelada e seus nomes
			var ingredientesComNomes = db.GetTable<ItemDeEstoqueEntity>( ).Join( db.GetTable<IngredienteDeBatelada>( ),
					itemDeEstoque => itemDeEstoque.Id,
					ingrediente => ingrediente.IdProduto,
					( itemDeEstoque, ingrediente ) => new { itemDeEstoque, ingrediente } ).Where( h => idsBateladas.Contains( h.ingrediente.IdBatelada ) ).Select( h => new { h.ingrediente, h.itemDeEstoque } );
			foreach (var n in ingredientesComNomes) {
				n.ingrediente.NomeDoProduto = n.itemDeEstoque?.Nome;
			}
			List<IngredienteDeBatelada> ingredientes = ingredientesComNomes.Select( c => c.ingrediente ).ToList( );
			//busca os estoque atuais desses produtos
			List<int> idsLocaisDeEstoque = new List<int> { idLocalRacoes };
			List<int> idsProdutos = ingredientes.Select( i => i.IdProduto ).Distinct( ).ToList( );
			var repSaldosEstoque = new SaldoDeEstoqueRepository( );
			var estoques = repSaldosEstoque.ListaSaldosAtuais( idsLocaisDeEstoque, idsProdutos );
			foreach (var i in ingredientes) {
				var chave = new DataTransfer.DTO.SaldoDeEstoqueDTO.ChaveLocalItem( idLocalRacoes, i.IdProduto, null );
				var estoqueDoItem = estoques.ContainsKey( chave ) ? estoques[chave] : new DataTransfer.DTO.SaldoDeEstoqueDTO( );
				i.EstoqueAtual = estoqueDoItem.Quantidade;
			}
			return ingredientes;

		}

		/// <summary>
		/// Applies each ingredient's state, then submits everything in one call. Deleted rows with
		/// Id 0 or below were never stored, so they are skipped. Id 0 or below otherwise means a new row to
		/// insert.
		/// </summary>
		public void Salva(IEnumerable<IngredienteDeBatelada> ingredientes) {
			foreach (var i in ingredientes) {
				if (i.State == Infra.Type.State.DELETED) {
					if (i.Id > 0) {
						// An instance this context does not track has no original state, so it is
						// attached first, because DeleteOnSubmit throws for an untracked entity.
						if (db.GetTable<IngredienteDeBatelada>( ).GetOriginalEntityState( i ) == null)
							db.GetTable<IngredienteDeBatelada>( ).Attach( i );
						db.GetTable<IngredienteDeBatelada>( ).DeleteOnSubmit( i );
					}
				} else {
					if (i.Id > 0) {
						// Attached as modified, so SubmitChanges updates the row; its TimeStamp
						// still refuses an edit made over a newer one.
						if (db.GetTable<IngredienteDeBatelada>( ).GetOriginalEntityState( i ) == null)
							db.GetTable<IngredienteDeBatelada>( ).Attach( i, true );
					} else {
						db.GetTable<IngredienteDeBatelada>( ).InsertOnSubmit( i );
					}
				}
			}
			// Nothing reaches the database before this call. LINQ to SQL runs the queued deletes,
			// updates and inserts in one transaction when none is open, so a failure rolls them
			// all back.
			db.SubmitChanges( );
		}

	}
}
