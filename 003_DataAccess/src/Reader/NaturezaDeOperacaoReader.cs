/*
 * Reads operation natures from the database and returns them as DTOs with their retentions,
 * accounting rules and IBS/CBS parameters attached. QueryNaturezas and QueryRetencoes are deferred
 * LINQ to SQL queries over Db, so nothing runs until a caller enumerates them. Consulta fetches
 * one nature and then runs one filtered query per child collection. Both Lista overloads first
 * load the selected natures, then load every child row into lookups keyed by nature id and attach
 * them in memory. The parameterless Lista also limits the result to natures the session user is
 * permitted to see when the system parameter for that check is on.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using Domain.interfaces;
using DataTransfer.DTO;

#endregion

namespace DataAccess.Reader
{
    public partial class NaturezaDeOperacaoReader : BasicReader
    {

        /// <summary>
        /// Gives access to system parameters and the session user, which the parameterless Lista
        /// needs to decide whether to filter by permission.
        /// </summary>
        private readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// Base projection shared by all reads; building it returns an unexecuted query, so callers
        /// can add Where and OrderBy before it reaches the database.
        /// </summary>
        public IQueryable<NaturezaDeOperacaoDTO> QueryNaturezas
        {
            get
            {
                return from natureza in Db.GetTable<NaturezaDeOperacaoEntity>()
                       select new NaturezaDeOperacaoDTO
                       {
                           // Retencoes and RegrasDeContabilizacao start as empty lists so a DTO
                           // read straight from this query never holds null for them;
                           // ParametrosIbsCbs is not set here and is only filled by Consulta and
                           // Lista.
                           Descricao = natureza.Descricao,
                           Id = natureza.Id,
                           IsAtiva = natureza.IsAtiva,
                           IsContabilizavel = natureza.IsContabilizavel,
                           IsContratoDeVendaObrigatorio = natureza.IsContratoDeVendaObrigatorio,
                           IsDevolucao = natureza.IsDevolucao,
                           IsHabilitadoParaNFe = natureza.IsHabilitadoParaNFe,
                           IsMovimentacaoDeMercadorias=natureza.IsMovimentacaoDeMercadorias,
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
                           InformacoesAdicionaisFisco = natureza.InformacoesAdicionaisFisco,
                           Retencoes = new List<NaturezaDeOperacaoDTO.RetencaoDTO>(),
                           RegrasDeContabilizacao = new List<NaturezaDeOperacaoDTO.RegraDeContabilizacaoDTO>()
                       };
            }
        }

        /// <summary>
        /// Each retention's debit account is returned as a nested DTO.
        /// </summary>
        public IQueryable<NaturezaDeOperacaoDTO.RetencaoDTO> QueryRetencoes
        {
            get
            {
                // This is an inner join, so a retention whose IdContaDebito has no matching
                // account row is left out of the result.
                return from retencao in Db.GetTable<RetencaoEmNaturezaDeOperacaoEntity>()
                    join contaDebito in Db.GetTable<ContaContabilEntity>() on retencao.IdContaDebito equals contaDebito.Id
                    select new NaturezaDeOperacaoDTO.RetencaoDTO
                    {
                        Id = retencao.Id,
                        ContaDebito = new NaturezaDeOperacaoDTO.ContaContabilDTO
                        {
                            Id = contaDebito.Id,
                            Nome = contaDebito.Nome,
                            Classificacao = contaDebito.Classificacao,
                            CodigoReduzido = contaDebito.CodigoReduzido
                        },
                        Nome = retencao.Nome,
                        Percentagem = retencao.Percentagem,
                        IdNaturezaDeOperacao = retencao.IdNaturezaDeOperacao
                    };
            }
        }

        /// <summary>
        /// Returns a nature with its three child lists, or throws when the id does not exist.
        /// </summary>
        public NaturezaDeOperacaoDTO Consulta(int idNatureza)
        {
            // Only this first query is needed to decide whether the nature exists; the child
            // queries run only after it succeeds.
            var natureza = QueryNaturezas.FirstOrDefault(n => n.Id == idNatureza);

            if (natureza == null)
                throw new Exception("Natureza não encontrada!");

            // Each child collection is a separate database query filtered by the same id, three
            // round trips after the nature itself.
            natureza.Retencoes = QueryRetencoes.Where(r => r.IdNaturezaDeOperacao == idNatureza).ToList();
            natureza.RegrasDeContabilizacao = QueryRegrasDeContabilizacao.Where(r => r.IdNaturezaDeOperacao == idNatureza).ToList();
            natureza.ParametrosIbsCbs = QueryIbsCbs.Where(r => r.IdNaturezaDeOperacao == idNatureza).ToList();
            return natureza;
        }

        /// <summary>
        /// Returns natures ordered by Descricao, each with its child collections filled in.
        /// </summary>
        public List<NaturezaDeOperacaoDTO> Lista()
        {
            // This parameter alone decides which of the two queries below is executed.
            var controlarAcessoPorNaturezaDeOperacao = repositorio.ParametrosDeSistema.ValorDeParametroAsBool("CONTROLAR_ACESSO_POR_NATUREZA_DE_OPERACAO");

            // Both queries are only defined here and nothing runs yet; ToList further down
            // executes just the one that is chosen.
            var naturezasSemControle = QueryNaturezas.OrderBy(n => n.Descricao);

            // Keeps only natures that have a permission row whose IdUsuario is the id of the
            // current session user.
            var naturezasComControle =
                         from naturezas in QueryNaturezas
                         join permissoes in Db.GetTable<PermissaoDeAcessoANaturezaDeOperacaoEntity>() on naturezas.Id equals permissoes.IdNatureza
                         where permissoes.IdUsuario == repositorio.Usuarios.ConsultaUsuarioDaSessao().Id
                         orderby naturezas.Descricao
                         select naturezas;

            var naturezasDeOperacao = (controlarAcessoPorNaturezaDeOperacao ? naturezasComControle : naturezasSemControle).ToList();
            // Every retention, accounting rule and IBS/CBS row is read once and grouped by nature
            // id, instead of one query per nature.
            var retencoes = QueryRetencoes.ToLookup(r => r.IdNaturezaDeOperacao);
            var regrasDeContabilizacao = QueryRegrasDeContabilizacao.ToLookup(r => r.IdNaturezaDeOperacao);
            var parametrosIbsCbs = QueryIbsCbs.ToLookup(r => r.IdNaturezaDeOperacao);

            foreach (var naturezaDeOperacao in naturezasDeOperacao)
            {
                // A lookup returns an empty sequence for a missing key, so a nature without rows
                // gets an empty list. For example, if nature 7 has two retentions and nature 9 has
                // none, retencoes[7] yields two items and retencoes[9] yields none.
                naturezaDeOperacao.Retencoes = retencoes[naturezaDeOperacao.Id].ToList();
                naturezaDeOperacao.RegrasDeContabilizacao = regrasDeContabilizacao[naturezaDeOperacao.Id].ToList();
                naturezaDeOperacao.ParametrosIbsCbs = parametrosIbsCbs[naturezaDeOperacao.Id].ToList();
            }


            return naturezasDeOperacao;
        }

        /// <summary>
        /// Same as Lista but restricted to the given ids, with no permission check.
        /// </summary>
        public List<NaturezaDeOperacaoDTO> Lista(IEnumerable<int> idsNaturezas)
        {
            // Contains on the id set is applied as a filter in the query; ids with no matching
            // nature are ignored, and an empty set returns an empty list.
            var naturezasDeOperacao = QueryNaturezas
                .Where(n => idsNaturezas.Contains(n.Id))
                .OrderBy(n => n.Descricao)
                .ToList();

            // These lookups hold the child rows of every nature in the table, not only those of
            // the requested ids.
            var retencoes = QueryRetencoes.ToLookup(r => r.IdNaturezaDeOperacao);
            var regrasDeContabilizacao = QueryRegrasDeContabilizacao.ToLookup(r => r.IdNaturezaDeOperacao);
            var parametrosIbsCbs = QueryIbsCbs.ToLookup(r => r.IdNaturezaDeOperacao);

            foreach (var naturezaDeOperacao in naturezasDeOperacao)
            {
                naturezaDeOperacao.Retencoes = retencoes[naturezaDeOperacao.Id].ToList();
                naturezaDeOperacao.RegrasDeContabilizacao = regrasDeContabilizacao[naturezaDeOperacao.Id].ToList();
                naturezaDeOperacao.ParametrosIbsCbs = parametrosIbsCbs[naturezaDeOperacao.Id].ToList();
            }


            return naturezasDeOperacao;
        }


    }
}
