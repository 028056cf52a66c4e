/*
 * Reads and writes naturezas de operação together with three child collections (retenções, regras
 * de contabilização and IBS/CBS rows), translating between the table entities obtained from Db and
 * the domain BOs. Reads go through four IQueryable projections. Lista batches the child queries
 * for all naturezas, while Consulta queries one natureza at a time unless CriaPool has filled an
 * in-memory dictionary, which Consulta then answers from. Salva writes the parent first and then
 * reconciles each child collection against the rows already stored for that natureza, inserting,
 * updating or deleting as needed. Changes are only queued with InsertOnSubmit and DeleteOnSubmit,
 * and no submit is called in this class.
 */
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Vendas;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Repository
{
	public class NaturezaDeOperacaoRepository : RepositoryBase, INaturezaDeOperacaoRepository
	{
		/// <summary>
		/// Null until CriaPool runs, and from then on Consulta answers only from it. Salva and
		/// Exclui never update it, so it holds the data as of the last CriaPool call.
		/// </summary>
		private Dictionary<int, NaturezaDeOperacaoBO> pool;

		/// <summary>
		/// Builds each BO inside the query projection, so filters and ordering that callers add
		/// still run in the database. Child collections are not filled here: Consulta and Lista
		/// attach them.
		/// </summary>
		public IQueryable<NaturezaDeOperacaoBO> QueryNaturezas
		{
			get
			{
				return Db.GetTable<NaturezaDeOperacaoEntity>().Select(natureza => new NaturezaDeOperacaoBO
				{
					Descricao = natureza.Descricao,
					Id = natureza.Id,
					IsAtiva = natureza.IsAtiva,
					IsContabilizavel = natureza.IsContabilizavel,
					IsContratoDeVendaObrigatorio = natureza.IsContratoDeVendaObrigatorio,
					IsDevolucao = natureza.IsDevolucao,
					IsHabilitadoParaNFe = natureza.IsHabilitadoParaNFe,
					IsMovimentacaoDeMercadorias = natureza.IsMovimentacaoDeMercadorias,
					IsMovimentacaoDeEstoque = natureza.IsMovimentacaoDeEstoque,
					IsGerarContasAReceber = natureza.IsGerarContasAReceber,
					IdTipo = natureza.IdTipo,
					Nome = natureza.Nome,
					TimeStamp = natureza.TimeStamp,
					Cfop = natureza.Cfop,
					CEnqIpi = natureza.CEnqIpi,
					CstIcms = natureza.CstIcms,
					CstPis = natureza.CstPis,
					CstCofins = natureza.CstCofins,
					CstIpi = natureza.CstIpi,
					Csosn = natureza.Csosn,
					ModalidadeBcIcms = natureza.ModalidadeBcIcms,
					ModalidadeBcIcmsSt = natureza.ModalidadeBcIcmsSt,
					PercReducaoBcIcms = natureza.PercReducaoBcIcms,
					AliquotaIcms = natureza.AliquotaIcms,
					AliquotaIcmsSt = natureza.AliquotaIcmsSt,
					AliquotaPis = natureza.AliquotaPis,
					AliquotaPisSt = natureza.AliquotaPisSt,
					AliquotaCofins = natureza.AliquotaCofins,
					AliquotaCofinsSt = natureza.AliquotaCofinsSt,
					AliquotaIpi = natureza.AliquotaIpi,
					PercDiferimentoIcms = natureza.PercDiferimentoIcms,
					CodigoBeneficioFiscalUF = natureza.CodigoBeneficioFiscalUF,
					InformacoesAdicionaisFisco = natureza.InformacoesAdicionaisFisco
				});
			}
		}

		/// <summary>
		/// Covers all retention rows of every natureza, so callers must filter by
		/// IdNaturezaDeOperacao before attaching them.
		/// </summary>
		public IQueryable<NaturezaDeOperacaoBO.RetencaoBO> QueryRetencoes
		{
			get
			{
				return Db.GetTable<RetencaoEmNaturezaDeOperacaoEntity>().Select(retencao => new NaturezaDeOperacaoBO.RetencaoBO
				{
					Id = retencao.Id,
					IdContaDebito = retencao.IdContaDebito,
					IdNaturezaDeOperacao = retencao.IdNaturezaDeOperacao,
					Nome = retencao.Nome,
					Percentagem = retencao.Percentagem,
					TimeStamp = retencao.TimeStamp
				});
			}
		}

		/// <summary>
		/// Covers every natureza's rules, so callers filter by IdNaturezaDeOperacao, as Consulta
		/// and Lista do.
		/// </summary>
		public IQueryable<NaturezaDeOperacaoBO.RegraDeContabilizacaoBO> QueryRegrasDeContabilizacao
		{
			get
			{
				return Db.GetTable<RegraDeContabilizacaoEmNaturezaDeOperacaoEntity>().Select(regra => new NaturezaDeOperacaoBO.RegraDeContabilizacaoBO
				{
					Id = regra.Id,
					IdContaCreditoMovEstoque = regra.IdContaCreditoMovEstoque,
					IdContaCreditoDoValorDaOperacao = regra.IdContaCreditoDoValorDaOperacao,
					IdContaDebitoMovEstoque = regra.IdContaDebitoMovEstoque,
					IdContaDebitoDoValorDaOperacao = regra.IdContaDebitoDoValorDaOperacao,
					IdNaturezaDeOperacao = regra.IdNaturezaDeOperacao,
					IdProduto = regra.IdProduto,
					IdGrupoDeEstoque = regra.IdGrupoDeEstoque,
					TimeStamp = regra.TimeStamp
				});
			}
		}

		/// <summary>
		/// Covers every natureza's IBS/CBS rows, so callers filter by IdNaturezaDeOperacao.
		/// </summary>
		public IQueryable<NaturezaDeOperacaoBO.IbsCbsBO> QueryIbsCbs
		{
			get
			{
				return Db.GetTable<IbsCbsEmNaturezaDeOperacaoEntity>().Select(regra => new NaturezaDeOperacaoBO.IbsCbsBO
				{
					Id = regra.Id,
					IdClasseTributaria = regra.IdClasseTributaria,
					IdClasseTributariaRegular = regra.IdClasseTributariaRegular,
					IdGrupoDeEstoque = regra.IdGrupoDeEstoque,
					IdNaturezaDeOperacao = regra.IdNaturezaDeOperacao,
					IdProduto = regra.IdProduto,
					IdSituacaoTributaria = regra.IdSituacaoTributaria,
					IdSituacaoTributariaRegular = regra.IdSituacaoTributariaRegular,
					TimeStamp = regra.TimeStamp
				});
			}
		}

		/// <summary>
		/// Loads every natureza with its children through Lista and indexes them by Id.
		/// ToDictionary throws if two rows share an Id, and calling this again replaces the whole
		/// pool.
		/// </summary>
		public void CriaPool()
		{
			pool = Lista().ToDictionary(n => n.Id);
		}

		public NaturezaDeOperacaoBO Consulta(int idNatureza)
		{
			// Once a pool exists the database is not consulted. An id missing from the pool yields
			// null, even if that row was stored after CriaPool ran.
			if(pool != null)
			{
				if (!pool.ContainsKey(idNatureza)) return null;
				else return pool[idNatureza];
			}
			
			// Without a pool this costs four queries: one for the natureza and one for each child
			// collection, each filtered by the natureza's Id.
			var natureza = QueryNaturezas.FirstOrDefault(n => n.Id == idNatureza);
			if(natureza == null) return null;

			natureza.AdicionaRegrasDeContabilizacao(QueryRegrasDeContabilizacao.Where(r => r.IdNaturezaDeOperacao == natureza.Id));
			natureza.AdicionaRetencoes(QueryRetencoes.Where(r => r.IdNaturezaDeOperacao == natureza.Id));
			natureza.AdicionaQuadroDeIbsCbs(QueryIbsCbs.Where(i => i.IdNaturezaDeOperacao == natureza.Id));
			return natureza;
		}

		public List<NaturezaDeOperacaoBO> Lista()
		{
			// The ordering by Descricao runs in the database, and the returned list keeps it.
			var listaNaturezas = QueryNaturezas.OrderBy(n => n.Descricao).ToList();
			var idsNaturezas = listaNaturezas.Select(n => n.Id).Distinct().ToList();

			// Each child table is read once, restricted by Contains over the loaded ids, instead
			// of once per natureza. ToLookup returns an empty sequence for a key with no rows, so
			// a natureza without children gets empty input rather than null. Example: for ids [3,
			// 7] with rules only for 3, lutRegras[7] is empty.
			var lutRegras = QueryRegrasDeContabilizacao.Where(r => idsNaturezas.Contains(r.IdNaturezaDeOperacao))
				.ToLookup(r => r.IdNaturezaDeOperacao);
			var lutRetencoes = QueryRetencoes.Where(r => idsNaturezas.Contains(r.IdNaturezaDeOperacao))
				.ToLookup(r => r.IdNaturezaDeOperacao);
			var lutIbsCbs = QueryIbsCbs.Where(i => idsNaturezas.Contains(i.IdNaturezaDeOperacao))
				.ToLookup(i => i.IdNaturezaDeOperacao);

			foreach (var natureza in listaNaturezas)
			{
				natureza.AdicionaRegrasDeContabilizacao(lutRegras[natureza.Id]);
				natureza.AdicionaRetencoes(lutRetencoes[natureza.Id]);
				natureza.AdicionaQuadroDeIbsCbs(lutIbsCbs[natureza.Id]);
			}

			return listaNaturezas;
		}

		/// <summary>
		/// The parent is handled before the children, and each child step compares against the rows
		/// stored under natureza.Id. A later step can throw on an unmatched child Id after the
		/// earlier steps have already queued their changes.
		/// </summary>
		public void Salva(NaturezaDeOperacaoBO natureza)
		{
			salvaNatureza(natureza);
			salvaRetencoes(natureza);
			salvaRegrasDeContabilizacao(natureza);
			salvaIbsCbs(natureza);
		}

		/// <summary>
		/// Only the natureza row is queued for deletion. Its retenções, regras and IBS/CBS rows are
		/// not touched here. Throws when no row has this id.
		/// </summary>
		public void Exclui(int idNatureza)
		{
			var natureza = Db.GetTable<NaturezaDeOperacaoEntity>().Cast<NaturezaDeOperacaoEntity>()
				.Where(i => i.Id == idNatureza)
				.FirstOrDefault();

			if (natureza == null)
				throw new Exception("Natureza de operação não encontrada!");

			Db.GetTable<NaturezaDeOperacaoEntity>().DeleteOnSubmit(natureza);
		}

		private void salvaNatureza(NaturezaDeOperacaoBO natureza)
		{
			// Id 0 marks a BO that has never been stored. Any other Id must match an existing row,
			// or an exception is thrown.
			if (natureza.Id == 0)
			{
				var entity = new NaturezaDeOperacaoEntity();
				adapta(natureza, entity);
				// Hooks the BO's EntityChanged to the entity's PropertyChanged, so property
				// changes the entity raises from now on reach the BO.
				entity.PropertyChanged += natureza.EntityChanged;
				Db.GetTable<NaturezaDeOperacaoEntity>().InsertOnSubmit(entity);
			}
			else
			{
				var entity = Db.GetTable<NaturezaDeOperacaoEntity>().Cast<NaturezaDeOperacaoEntity>()
					.Where(n => n.Id == natureza.Id)
					.FirstOrDefault();

				if (entity == null)
					throw new Exception("Natureza de operação não encontrada!");

				adapta(natureza, entity);
				entity.PropertyChanged += natureza.EntityChanged;
			}
		}

		private void salvaRetencoes(NaturezaDeOperacaoBO natureza)
		{
			// Indexes this natureza's stored retention rows by Id. Entries are removed as BOs
			// claim them, so whatever remains after the loop is a row the BO no longer holds.
			var lut = Db.GetTable<RetencaoEmNaturezaDeOperacaoEntity>().Where(r => r.IdNaturezaDeOperacao == natureza.Id).ToDictionary(r => r.Id);

			foreach (var retencao in natureza.Retencoes)
			{
				if (retencao.Id == 0)
				{
					var entity = new RetencaoEmNaturezaDeOperacaoEntity();
					adapta(retencao, entity);
					entity.PropertyChanged += retencao.EntityChanged;
					// The link goes both ways: entity changes notify the BO, and BO changes notify
					// the entity.
					retencao.PropertyChanged += entity.BOChanged;
					Db.GetTable<RetencaoEmNaturezaDeOperacaoEntity>().InsertOnSubmit(entity);
				}
				else
				{
					// A nonzero Id must be among the rows stored for this natureza. Because
					// matched entries are removed, a second BO with the same Id also lands here
					// and throws.
					if (!lut.ContainsKey(retencao.Id)) throw new Exception(string.Format("Retenção {0} não encontrada!", retencao.Id));
					var entity = lut[retencao.Id];
					lut.Remove(retencao.Id);

					adapta(retencao, entity);
					entity.PropertyChanged += retencao.EntityChanged;
					retencao.PropertyChanged += entity.BOChanged;
				}
			}

			// Leftover rows are deleted. Example: stored ids 1, 2 and 3 with BOs of Id 2 and Id 0
			// give an update of 2, an insert for the new BO, and deletes for 1 and 3.
			if (lut.Values.Any())
			{
				Db.GetTable<RetencaoEmNaturezaDeOperacaoEntity>().DeleteAllOnSubmit(lut.Values);
			}
		}

		/// <summary>
		/// Uses the same reconcile-by-Id steps as salvaRetencoes: insert for Id 0, update for a
		/// matched Id, exception for an unmatched Id, and delete for stored rows left unclaimed.
		/// </summary>
		private void salvaRegrasDeContabilizacao(NaturezaDeOperacaoBO natureza)
		{
			var lut = Db.GetTable<RegraDeContabilizacaoEmNaturezaDeOperacaoEntity>()
				.Where(r => r.IdNaturezaDeOperacao == natureza.Id)
				.ToDictionary(r => r.Id);

			foreach (var regra in natureza.RegrasDeContabilizacao)
			{
				if (regra.Id == 0)
				{
					var entity = new RegraDeContabilizacaoEmNaturezaDeOperacaoEntity();
					adapta(regra, entity);
					entity.PropertyChanged += regra.EntityChanged;
					regra.PropertyChanged += entity.BOChanged;
					Db.GetTable<RegraDeContabilizacaoEmNaturezaDeOperacaoEntity>().InsertOnSubmit(entity);
				}
				else
				{
					// Matched rules leave the lookup, so an unmatched or repeated Id throws here.
					if (!lut.ContainsKey(regra.Id)) throw new Exception(string.Format("Regra de contabilização {0} não encontrada!", regra.Id));
					var entity = lut[regra.Id];
					lut.Remove(regra.Id);

					adapta(regra, entity);
					entity.PropertyChanged += regra.EntityChanged;
					regra.PropertyChanged += entity.BOChanged;
				}

			}

			if (lut.Values.Any())
			{
				Db.GetTable<RegraDeContabilizacaoEmNaturezaDeOperacaoEntity>().DeleteAllOnSubmit(lut.Values);
			}
		}

		/// <summary>
		/// Uses the same reconcile-by-Id steps as salvaRetencoes, applied to the IBS/CBS rows
		/// stored for this natureza.
		/// </summary>
		private void salvaIbsCbs(NaturezaDeOperacaoBO natureza)
		{
			var lut = Db.GetTable<IbsCbsEmNaturezaDeOperacaoEntity>()
				.Where(i => i.IdNaturezaDeOperacao == natureza.Id)
				.ToDictionary(i => i.Id);

			foreach (var ibsCbs in natureza.QuadroDeIbsCbs)
			{
				if (ibsCbs.Id == 0)
				{
					var entity = new IbsCbsEmNaturezaDeOperacaoEntity();
					adapta(ibsCbs, entity);
					entity.PropertyChanged += ibsCbs.EntityChanged;
					ibsCbs.PropertyChanged += entity.BOChanged;
					Db.GetTable<IbsCbsEmNaturezaDeOperacaoEntity>().InsertOnSubmit(entity);
				}
				else
				{
					// Matched rows leave the lookup, so an unmatched or repeated Id throws here.
					if (!lut.ContainsKey(ibsCbs.Id)) throw new Exception(string.Format("IBS/CBS {0} não encontrado!", ibsCbs.Id));
					var entity = lut[ibsCbs.Id];
					lut.Remove(ibsCbs.Id);

					adapta(ibsCbs, entity);
					entity.PropertyChanged += ibsCbs.EntityChanged;
					ibsCbs.PropertyChanged += entity.BOChanged;
				}
			}

			if (lut.Values.Any())
			{
				Db.GetTable<IbsCbsEmNaturezaDeOperacaoEntity>().DeleteAllOnSubmit(lut.Values);
			}
		}

		/// <summary>
		/// Never writes Id: a new entity keeps its default key and an existing one keeps its own.
		/// TimeStamp is not assigned but handed to Copia after the other fields.
		/// </summary>
		private void adapta(NaturezaDeOperacaoBO bo, NaturezaDeOperacaoEntity entity)
		{
			entity.Descricao = bo.Descricao;
			entity.IsAtiva = bo.IsAtiva;
			entity.IsContabilizavel = bo.IsContabilizavel;
			entity.IsContratoDeVendaObrigatorio = bo.IsContratoDeVendaObrigatorio;
			entity.IsDevolucao = bo.IsDevolucao;
			entity.IsHabilitadoParaNFe = bo.IsHabilitadoParaNFe;
			entity.IsMovimentacaoDeMercadorias = bo.IsMovimentacaoDeMercadorias;
			entity.IsMovimentacaoDeEstoque = bo.IsMovimentacaoDeEstoque;
			entity.IsGerarContasAReceber = bo.IsGerarContasAReceber;
			entity.IdTipo = bo.IdTipo;
			entity.Nome = bo.Nome;

			entity.Cfop = bo.Cfop;
			entity.CEnqIpi = bo.CEnqIpi;
			entity.CstIcms = bo.CstIcms;
			entity.CstPis = bo.CstPis;
			entity.CstCofins = bo.CstCofins;
			entity.CstIpi = bo.CstIpi;
			entity.Csosn = bo.Csosn;

			entity.ModalidadeBcIcms = bo.ModalidadeBcIcms;
			entity.ModalidadeBcIcmsSt = bo.ModalidadeBcIcmsSt;
			entity.PercReducaoBcIcms = bo.PercReducaoBcIcms;
			entity.AliquotaIcms = bo.AliquotaIcms;
			entity.AliquotaIcmsSt = bo.AliquotaIcmsSt;
			entity.AliquotaPis = bo.AliquotaPis;
			entity.AliquotaPisSt = bo.AliquotaPisSt;
			entity.AliquotaCofins = bo.AliquotaCofins;
			entity.AliquotaCofinsSt = bo.AliquotaCofinsSt;
			entity.AliquotaIpi = bo.AliquotaIpi;
			entity.PercDiferimentoIcms = bo.PercDiferimentoIcms;

			entity.CodigoBeneficioFiscalUF = bo.CodigoBeneficioFiscalUF;
			entity.InformacoesAdicionaisFisco = bo.InformacoesAdicionaisFisco;

			Copia(bo.TimeStamp, entity.TimeStamp);
		}

		/// <summary>
		/// The row's parent is whatever IdNaturezaDeOperacao the BO carries, not the natureza being
		/// saved. Only the lookup in salvaRetencoes uses natureza.Id.
		/// </summary>
		private void adapta(NaturezaDeOperacaoBO.RetencaoBO bo, RetencaoEmNaturezaDeOperacaoEntity entity)
		{
			entity.IdContaDebito = bo.IdContaDebito;
			entity.IdNaturezaDeOperacao = bo.IdNaturezaDeOperacao;
			entity.Percentagem = bo.Percentagem;
			entity.Nome = bo.Nome;

			Copia(bo.TimeStamp, entity.TimeStamp);
		}

		/// <summary>
		/// Like the retention overload, this leaves Id untouched and takes the parent id from the
		/// BO.
		/// </summary>
		private void adapta(NaturezaDeOperacaoBO.RegraDeContabilizacaoBO bo, RegraDeContabilizacaoEmNaturezaDeOperacaoEntity entity)
		{
			entity.IdContaDebitoDoValorDaOperacao = bo.IdContaDebitoDoValorDaOperacao;
			entity.IdContaCreditoDoValorDaOperacao = bo.IdContaCreditoDoValorDaOperacao;
			entity.IdContaDebitoMovEstoque = bo.IdContaDebitoMovEstoque;
			entity.IdContaCreditoMovEstoque = bo.IdContaCreditoMovEstoque;
			entity.IdNaturezaDeOperacao = bo.IdNaturezaDeOperacao;
			entity.IdProduto = bo.IdProduto;
			entity.IdGrupoDeEstoque = bo.IdGrupoDeEstoque;

			Copia(bo.TimeStamp, entity.TimeStamp);
		}

		/// <summary>
		/// Copies the regular and non-regular situação and classe ids separately, and leaves Id
		/// untouched.
		/// </summary>
		private void adapta(NaturezaDeOperacaoBO.IbsCbsBO bo, IbsCbsEmNaturezaDeOperacaoEntity entity)
		{
			entity.IdNaturezaDeOperacao = bo.IdNaturezaDeOperacao;
			entity.IdGrupoDeEstoque = bo.IdGrupoDeEstoque;
			entity.IdProduto = bo.IdProduto;
			entity.IdSituacaoTributaria = bo.IdSituacaoTributaria;
			entity.IdClasseTributaria = bo.IdClasseTributaria;
			entity.IdSituacaoTributariaRegular = bo.IdSituacaoTributariaRegular;
			entity.IdClasseTributariaRegular = bo.IdClasseTributariaRegular;

			Copia(bo.TimeStamp, entity.TimeStamp);
		}
	}
}
