/*
 * Reads and maintains feed formulas, their ingredient lists and their activation state, using DAOs
 * for reads and the WorkingUnit data context for writes. Consulta is the common exit point: Ativa,
 * Desativa, Salva and ConsultaFormulaVigente all end by calling it, so the formula they return
 * carries its items with unit and ingredient costs taken from stock records of the feed storage
 * location. Activating a formula closes the product's other active formulas and may create a new
 * version with copied items. Activating or deactivating may also toggle the product's stock item
 * and clear the cached stock item list.
 */
using DataAccess.Context;
using DataAccess.DAO;
using DataAccess.Repository;
using Domain.entity;
using Domain.Estoques;
using Domain.interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq.SqlClient;
using System.Linq;

namespace BusinessObjects.manager
{
	public class FormulaDeRacaoManager
	{

		/// <summary>
		/// Used by Consulta, Ativa and Desativa for stock records, stock items and the
		/// current-formula lookup.
		/// </summary>
		private readonly IRepositorio repositorio = new Repositorio();

		public IEnumerable<FormulaDeRacao> Lista(bool ativas, bool inativas)
		{
			var listaFormulas = new FormulaDeRacaoDAO().Lista(ativas, inativas);

			return listaFormulas;
		}

		public List<FormulaDeRacao> ListaFormulasVigentes()
		{
			var listaFormulasVigentes = new FormulaDeRacaoDAO().ListaFormulasVigentes(DateTime.Today);

			var listaIdsFormulas = listaFormulasVigentes.Select(f => f.Id).ToList();

			// All items of the current formulas are fetched in one query and grouped by formula
			// id, so the DAO is not called once per formula.
			ILookup<int, ItemDeFormulaDeRacao> itensDasFormulasLook = new ItemDeFormulaDeRacaoDAO().ListaItens(listaIdsFormulas).ToLookup(f => f.IdFormulaDeRacao);

			foreach (var formula in listaFormulasVigentes)
			{
				// A formula with no items gets an empty sequence from the lookup, so its Itens
				// becomes an empty list rather than null.
				var itens = itensDasFormulasLook[formula.Id].ToList();

				formula.Itens = new BindingList<ItemDeFormulaDeRacao>(itens);
			}

			return listaFormulasVigentes;
		}

		public FormulaDeRacao Consulta(int idFormula)
		{
			var parametroService = new ParametroDeSistemaRepository();

			int idLocalDeArmazenagemRacoes = parametroService.ValorDeParametroAsInt("RACOES_ID_LOCAL_DE_ARMAZENAGEM");

			// A zero value stops the call before any formula is read, because the cost lookup
			// below needs this location.
			if (idLocalDeArmazenagemRacoes == 0)
			{
				throw new Exception("Local de armazenagem de rações não definido!");
			}

			var formula = new FormulaDeRacaoDAO().Consulta(idFormula);

			if (formula == null)
			{
				throw new Exception("Fórmula não encontrada!");
			}

			var itens = new ItemDeFormulaDeRacaoDAO().ListaItens(idFormula);

			formula.Itens = new BindingList<ItemDeFormulaDeRacao>(itens);

			var listaIdProduto = formula.Itens.Select(i => i.IdProduto).ToList();

			// Stock records are keyed by stock item id and matched against each ingredient's
			// product id; ToDictionary throws if two records share an id.
			var fichas = repositorio.FichasDeEstoque.ListaFichas(idLocalDeArmazenagemRacoes, listaIdProduto, DateTime.Today.AddDays(-90))
				.ToDictionary(f => f.IdItemDeEstoque);

			foreach (var item in formula.Itens)
			{
				// An ingredient with no stock record costs zero.
				item.CustoUnitario = fichas.ContainsKey(item.IdProduto) ? fichas[item.IdProduto].UltimoCustoMedioDiferenteDeZero : 0;
				// Quantity times unit cost, rounded to two places with Math.Round's default
				// to-even rule, so 1.5 × 2.333 = 3.4995 gives 3.50.
				item.CustoDoIngrediente = Math.Round(item.Quantidade * item.CustoUnitario, 2);
			}

			return formula;
		}

		public FormulaDeRacao ConsultaFormulaVigente(int idProduto)
		{
			// When several formulas of the product are current today, the one with the highest Id
			// is taken; its items and costs then come from Consulta.
			var formula = new FormulaDeRacaoDAO().ListaFormulasVigentes(DateTime.Today)
				.Where(f => f.IdProduto == idProduto)
				.OrderByDescending(f => f.Id)
				.FirstOrDefault();

			if (formula == null)
			{
				throw new Exception("Não há fórmula ativa do produto!");
			}

			return Consulta(formula.Id);
		}

		public int NumeroDaUltimaVersao(int idProduto)
		{
			var ultimaVersao = new FormulaDeRacaoDAO().ListaFormulasDoProduto(idProduto)
				.OrderByDescending(formula => formula.Versao)
				.FirstOrDefault();

			if (ultimaVersao != null)
			{
				return ultimaVersao.Versao;
			}

			// A product with no formulas yields 0, so its first saved or created version becomes
			// 1.
			return 0;
		}

		public FormulaDeRacao Ativa(FormulaDeRacao formulaDeRacao)
		{
			var db = WorkingUnit.GetDb();

			// Closes every other formula of the product that has an activation date and no
			// inactivation date by setting today as its inactivation date; the formula being
			// activated is excluded by Id.
			foreach (FormulaDeRacao formula in db.GetTable<FormulaDeRacao>().Where(formula =>
				formula.IdProduto == formulaDeRacao.IdProduto && !formula.DataDaInativacao.HasValue &&
				formula.DataDaAtivacao.HasValue && formula.Id != formulaDeRacao.Id).ToList())
			{
				formula.DataDaInativacao = DateTime.Today;
			}

			// The previous formulas are closed in a submit of their own, before any new version
			// is inserted.
			db.SubmitChanges();

			//Se a fórmula já tem data de ativação ou data de inativação ela precisa
			//ser versionada para poder voltar a ser ativa
			var idFormulaAtiva = formulaDeRacao.Id;
			if (formulaDeRacao.DataDaInativacao != null || formulaDeRacao.DataDaAtivacao != null)
			{
				// The new version follows the highest version already stored for the product.
				var ultimaVersao = NumeroDaUltimaVersao(formulaDeRacao.IdProduto);

				var novaFormula = new FormulaDeRacao();

				novaFormula.DataDaAtivacao = DateTime.Today;
				novaFormula.DataDaImplantacao = DateTime.Today;
				novaFormula.DataDaInativacao = null;
				novaFormula.IdProduto = formulaDeRacao.IdProduto;
				novaFormula.IdUsuario = formulaDeRacao.IdUsuario;
				novaFormula.Versao = ultimaVersao + 1;

				db.GetTable<FormulaDeRacao>().InsertOnSubmit(novaFormula);

				db.SubmitChanges();
				// The Id is read after the insert is submitted so the copied items can point to
				// the new formula.
				idFormulaAtiva = novaFormula.Id;

				var itensDeFormula = db.GetTable<ItemDeFormulaDeRacao>();
				var itemProduto = db.GetTable<DataAccess.Entity.ItemDeEstoqueEntity>();


				// Because of the inner join, only items whose product exists as a stock item are
				// copied; each copy keeps product and quantity and is never a summary row.
				foreach (var item in
					(from item in itensDeFormula
					 join produto in itemProduto on item.IdProduto equals produto.Id
					 where item.IdFormulaDeRacao == formulaDeRacao.Id
					 select new {item, produto}).Select(h => h.item).ToList())
				{
					ItemDeFormulaDeRacao novoItem = new ItemDeFormulaDeRacao
					{
						IdFormulaDeRacao = novaFormula.Id,
						IdProduto = item.IdProduto,
						Quantidade = item.Quantidade,
						IsSummary = false
					};

					db.GetTable<ItemDeFormulaDeRacao>().InsertOnSubmit(novoItem);
				}
			}
			else
			{
				// A formula that was never activated or inactivated is activated in place; Attach
				// with true marks it modified so all its current values are written.
				formulaDeRacao.DataDaAtivacao = DateTime.Today;
				db.GetTable<FormulaDeRacao>().Attach(formulaDeRacao, true);
			}
			db.SubmitChanges();

			var itemDeEstoqueBO = repositorio.ItensDeEstoque.Consulta(formulaDeRacao.IdProduto);

			// Activating a formula reactivates the product's stock item if it was inactive, and
			// the cached stock item list is then set to null so the next read reloads it.
			if (itemDeEstoqueBO != null && !itemDeEstoqueBO.Ativo)
			{
				itemDeEstoqueBO.Ativo = true;

				repositorio.ItensDeEstoque.Salva(itemDeEstoqueBO);

				repositorio.SubmitChanges();

				var cacheContext = DataAccess.Cache.CacheProvider.RecuperaCache(WorkingUnit.GetDb().Connection.Database);

				if (cacheContext.ItensDeEstoque != null)
				{
					cacheContext.ItensDeEstoque = null;
				}
			}

			// The result is the version that is now active, which is the new copy when one was
			// created rather than the argument.
			return Consulta(idFormulaAtiva);
		}

		public FormulaDeRacao Desativa(FormulaDeRacao formulaDeRacao)
		{
			var db = (System.Data.Linq.DataContext)WorkingUnit.GetDb();

			// The formula is written with the values the caller set, so the inactivation date must
			// already be on it; this method sets none itself.
			db.GetTable<FormulaDeRacao>().Attach(formulaDeRacao, true);

			db.SubmitChanges();

			var formulaVigente = repositorio.FormulasDeRacoes.ConsultaFormulaVigente(formulaDeRacao.IdProduto);

			// The stock item is deactivated only when no current formula remains for the product
			// after this write.
			if (formulaVigente == null)
			{
				var itemDeEstoqueBO = repositorio.ItensDeEstoque.Consulta(formulaDeRacao.IdProduto);

				if (itemDeEstoqueBO != null && itemDeEstoqueBO.Ativo)
				{
					itemDeEstoqueBO.Ativo = false;

					repositorio.ItensDeEstoque.Salva(itemDeEstoqueBO);

					repositorio.SubmitChanges();

					var cacheContext = DataAccess.Cache.CacheProvider.RecuperaCache(WorkingUnit.GetDb().Connection.Database);

					if (cacheContext.ItensDeEstoque != null)
					{
						cacheContext.ItensDeEstoque = null;
					}
				}
			}

			return Consulta(formulaDeRacao.Id);
		}

		public FormulaDeRacao Salva(FormulaDeRacao formulaDeRacao)
		{
			var db = WorkingUnit.GetDb();

			// A new formula takes the next version number of its product; an existing one is
			// attached as modified and overwritten with the given values.
			if (formulaDeRacao.Id == 0)
			{
				formulaDeRacao.Versao = NumeroDaUltimaVersao(formulaDeRacao.IdProduto) + 1;
				db.GetTable<FormulaDeRacao>().InsertOnSubmit(formulaDeRacao);
			}
			else
			{
				db.GetTable<FormulaDeRacao>().Attach(formulaDeRacao, true);
			}

			db.SubmitChanges();

			// Items are replaced as a whole: the stored ones are deleted in their own submit
			// before the current list is inserted, so rows removed on screen disappear from the
			// database.
			var itensOld = db.GetTable<ItemDeFormulaDeRacao>().Where(itemDeFormula => itemDeFormula.IdFormulaDeRacao == formulaDeRacao.Id).ToList();

			db.GetTable<ItemDeFormulaDeRacao>().DeleteAllOnSubmit(itensOld);

			db.SubmitChanges();

			// Done after the first submit, so a newly inserted formula already has its Id here.
			foreach (var novoItem in formulaDeRacao.Itens)
			{
				novoItem.IdFormulaDeRacao = formulaDeRacao.Id;
			}

			// Summary rows in the list are skipped and never stored.
			db.GetTable<ItemDeFormulaDeRacao>().InsertAllOnSubmit(formulaDeRacao.Itens.Where(c => !c.IsSummary));

			db.SubmitChanges();

			return Consulta(formulaDeRacao.Id);
		}

		public void Exclui(FormulaDeRacao formulaDeRacao)
		{
			System.Data.Linq.DataContext db = (System.Data.Linq.DataContext)WorkingUnit.GetDb();

			// The caller's instance is attached as unmodified and then deleted by key; its items
			// are not touched here.
			db.GetTable<FormulaDeRacao>().Attach(formulaDeRacao);

			db.GetTable<FormulaDeRacao>().DeleteOnSubmit(formulaDeRacao);

			db.SubmitChanges();
		}
	}
}
