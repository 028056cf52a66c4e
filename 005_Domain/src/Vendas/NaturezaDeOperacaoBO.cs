/*
 * Holds an operation nature together with three child lists: withholdings, accounting rules and
 * IBS/CBS parameters. Every child enters through adiciona, which stamps the nature's current Id on
 * it and subscribes it to the nature's PropertyChanged, so the child's IdNaturezaDeOperacao keeps
 * tracking the nature's Id. The Adiciona* methods load existing children. Atualiza copies the
 * nature's own fields and then uses sincroniza to rebuild each list from the DTO.
 * ObtemRegraDeContabilizacao resolves the accounting rule for one stock item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DataTransfer.DTO;
using Domain.Estoques;

namespace Domain.Vendas
{
    /// <summary>
    /// An operation nature of outgoing invoices: the flags that drive stock, accounting and
    /// receivables, the tax defaults of the items, the withholdings, the accounting rules by
    /// product or stock group and the IBS/CBS parameters. The children follow the nature's Id,
    /// so a new nature and its children are inserted in one submit.
    /// </summary>
    public class NaturezaDeOperacaoBO : BasicBO
    {
        /// <summary>
        /// The lists are private and exposed only as IEnumerable, so every addition has to pass
        /// through adiciona and receive the Id subscription.
        /// </summary>
        private readonly List<RetencaoBO> retencoes = new List<RetencaoBO>();
        private readonly List<RegraDeContabilizacaoBO> regrasDeContabilizacao = new List<RegraDeContabilizacaoBO>();
        private readonly List<IbsCbsBO> quadroDeIbsCbs = new List<IbsCbsBO>();

        public string Nome { get; set; }
        public string Descricao { get; set; }
        public int IdTipo { get; set; }
        public bool IsAtiva { get; set; }
        public bool IsContabilizavel { get; set; }
        public bool IsContratoDeVendaObrigatorio { get; set; }
        public bool IsDevolucao { get; set; }
        public bool IsHabilitadoParaNFe { get; set; }
        public bool IsMovimentacaoDeMercadorias { get; set; }
        public bool IsMovimentacaoDeEstoque { get; set; }
        public bool IsGerarContasAReceber { get; set; }
        public string Cfop { get; set; }
        public string CEnqIpi { get; set; }
        public string CstIcms { get; set; }
        public string CstPis { get; set; }
        public string CstCofins { get; set; }
        public string CstIpi { get; set; }
        public string Csosn { get; set; }
        public string ModalidadeBcIcms { get; set; }
        public string ModalidadeBcIcmsSt { get; set; }
        public decimal? PercReducaoBcIcms { get; set; }
        public decimal? AliquotaIcms { get; set; }
        public decimal? AliquotaIcmsSt { get; set; }
        public decimal? AliquotaPis { get; set; }
        public decimal? AliquotaPisSt { get; set; }
        public decimal? AliquotaCofins { get; set; }
        public decimal? AliquotaCofinsSt { get; set; }
        public decimal? AliquotaIpi { get; set; }
        public decimal? PercDiferimentoIcms { get; set; }
        public string CodigoBeneficioFiscalUF { get; set; }
        public string InformacoesAdicionaisFisco { get; set; }

        public IEnumerable<RetencaoBO> Retencoes => retencoes;
        public IEnumerable<RegraDeContabilizacaoBO> RegrasDeContabilizacao => regrasDeContabilizacao;
        public IEnumerable<IbsCbsBO> QuadroDeIbsCbs => quadroDeIbsCbs;

        /// <summary>
        /// novas.ToList() takes a snapshot first, so a sequence that reads from this same list can
        /// be passed without the list changing during enumeration.
        /// </summary>
        public void AdicionaRetencoes(IEnumerable<RetencaoBO> novas)
        {
            foreach (var retencao in novas.ToList())
                adiciona(retencoes, retencao);
        }

        /// <summary>
        /// Same as AdicionaRetencoes, for accounting rules.
        /// </summary>
        public void AdicionaRegrasDeContabilizacao(IEnumerable<RegraDeContabilizacaoBO> novas)
        {
            foreach (var regra in novas.ToList())
                adiciona(regrasDeContabilizacao, regra);
        }

        /// <summary>
        /// Same pattern, for the IBS/CBS parameter rows.
        /// </summary>
        public void AdicionaQuadroDeIbsCbs(IEnumerable<IbsCbsBO> novos)
        {
            foreach (var ibsCbs in novos.ToList())
                adiciona(quadroDeIbsCbs, ibsCbs);
        }

        /// <summary>
        /// The rule of the item itself, else the rule of its stock group, else null.
        /// </summary>
        public RegraDeContabilizacaoBO ObtemRegraDeContabilizacao(ItemDeEstoqueBO item)
        {
            // A null item gives null instead of a rule.
            if (item == null)
                return null;
            // A rule for the product wins over a rule for its group, and a group rule counts only
            // when it has no IdProduto. With rules {IdProduto 10} and {IdGrupoDeEstoque 3}: item
            // 10 in group 3 gets the first, item 11 in group 3 gets the second, and item 11 in
            // group 4 gets null. When two rules qualify, the earlier one in the list wins.
            return regrasDeContabilizacao.FirstOrDefault(r => r.IdProduto == item.Id)
                ?? regrasDeContabilizacao.FirstOrDefault(r => !r.IdProduto.HasValue && r.IdGrupoDeEstoque == item.IdGrupoDeEstoque);
        }

        /// <summary>
        /// Copies the nature edited by the client. Children are matched by Id: a known Id is
        /// updated, Id 0 is added, and a child the DTO no longer has is dropped (the repository
        /// deletes it); an Id the nature does not have throws.
        /// </summary>
        public void Atualiza(NaturezaDeOperacaoDTO dto)
        {
            // Id is not copied; only the TimeStamp and the fields below come from the DTO.
            this.TimeStamp = dto.TimeStamp;
            this.Nome = dto.Nome;
            this.Descricao = dto.Descricao;
            this.IdTipo = dto.IdTipo;
            this.IsAtiva = dto.IsAtiva;
            this.IsContabilizavel = dto.IsContabilizavel;
            this.IsContratoDeVendaObrigatorio = dto.IsContratoDeVendaObrigatorio;
            this.IsDevolucao = dto.IsDevolucao;
            this.IsHabilitadoParaNFe = dto.IsHabilitadoParaNFe;
            this.IsMovimentacaoDeMercadorias = dto.IsMovimentacaoDeMercadorias;
            this.IsMovimentacaoDeEstoque = dto.IsMovimentacaoDeEstoque;
            this.IsGerarContasAReceber = dto.IsGerarContasAReceber;
            this.Cfop = dto.Cfop;
            this.CEnqIpi = dto.CEnqIpi;
            this.CstIcms = dto.CstIcms;
            this.CstPis = dto.CstPis;
            this.CstCofins = dto.CstCofins;
            this.CstIpi = dto.CstIpi;
            this.Csosn = dto.Csosn;
            this.ModalidadeBcIcms = dto.ModalidadeBcIcms;
            this.ModalidadeBcIcmsSt = dto.ModalidadeBcIcmsSt;
            this.PercReducaoBcIcms = dto.PercReducaoBcIcms;
            this.AliquotaIcms = dto.AliquotaIcms;
            this.AliquotaIcmsSt = dto.AliquotaIcmsSt;
            this.AliquotaPis = dto.AliquotaPis;
            this.AliquotaPisSt = dto.AliquotaPisSt;
            this.AliquotaCofins = dto.AliquotaCofins;
            this.AliquotaCofinsSt = dto.AliquotaCofinsSt;
            this.AliquotaIpi = dto.AliquotaIpi;
            this.PercDiferimentoIcms = dto.PercDiferimentoIcms;
            this.CodigoBeneficioFiscalUF = dto.CodigoBeneficioFiscalUF;
            this.InformacoesAdicionaisFisco = dto.InformacoesAdicionaisFisco;

            // A withholding with no debit account in the DTO gets IdContaDebito 0.
            sincroniza(retencoes, dto.Retencoes, r => r.Id, (bo, r) =>
            {
                bo.TimeStamp = r.TimeStamp;
                bo.Nome = r.Nome;
                bo.Percentagem = r.Percentagem;
                bo.IdContaDebito = r.ContaDebito?.Id ?? 0;
            }, "Retenção");
            // Accounting rules are matched by the DTO row's Id, and every field of a matched or
            // new rule is overwritten.
            sincroniza(regrasDeContabilizacao, dto.RegrasDeContabilizacao, r => r.Id, (bo, r) =>
            {
                bo.TimeStamp = r.TimeStamp;
                bo.IdProduto = r.IdProduto;
                bo.IdGrupoDeEstoque = r.IdGrupoDeEstoque;
                bo.IdContaDebitoDoValorDaOperacao = r.IdContaDebitoDoValorDaOperacao;
                bo.IdContaCreditoDoValorDaOperacao = r.IdContaCreditoDoValorDaOperacao;
                bo.IdContaDebitoMovEstoque = r.IdContaDebitoMovEstoque;
                bo.IdContaCreditoMovEstoque = r.IdContaCreditoMovEstoque;
            }, "Regra de contabilização");
            // The DTO's ParametrosIbsCbs feeds QuadroDeIbsCbs, using this class's nested IbsCbsBO
            // rows.
            sincroniza(quadroDeIbsCbs, dto.ParametrosIbsCbs, i => i.Id, (bo, i) =>
            {
                bo.TimeStamp = i.TimeStamp;
                bo.IdProduto = i.IdProduto;
                bo.IdGrupoDeEstoque = i.IdGrupoDeEstoque;
                bo.IdSituacaoTributaria = i.IdSituacaoTributaria;
                bo.IdClasseTributaria = i.IdClasseTributaria;
                bo.IdSituacaoTributariaRegular = i.IdSituacaoTributariaRegular;
                bo.IdClasseTributariaRegular = i.IdClasseTributariaRegular;
            }, "IBS/CBS");
        }

        /// <summary>
        /// Rebuilds one child list in the DTO's order. A null DTO list counts as empty, which
        /// removes every current child.
        /// </summary>
        private void sincroniza<TBO, TDTO>(List<TBO> lista, IEnumerable<TDTO> dtos, Func<TDTO, int> id, Action<TBO, TDTO> copia, string nome)
            where TBO : Filho, new()
        {
            var atuais = lista.ToDictionary(b => b.Id);
            var novaLista = new List<TBO>();
            foreach (var dto in dtos ?? Enumerable.Empty<TDTO>())
            {
                TBO bo;
                // Id 0 means a new child. It is created with new() and goes through adiciona into
                // the new list, which stamps it and subscribes it.
                if (id(dto) == 0)
                {
                    bo = new TBO();
                    adiciona(novaLista, bo);
                }
                else
                {
                    // Each matched Id is taken out of atuais, so what remains at the end are the
                    // children to drop. An Id sent twice throws on its second occurrence, because
                    // it was already removed.
                    if (!atuais.TryGetValue(id(dto), out bo))
                        throw new Exception(string.Format("{0} {1} não encontrada na natureza de operação!", nome, id(dto)));
                    atuais.Remove(bo.Id);
                    novaLista.Add(bo);
                }
                // The copy runs after the child is placed, for new and existing children alike.
                copia(bo, dto);
            }
            // Dropped children are unsubscribed, so they stop following the nature's Id. They are
            // otherwise simply left out of the list.
            foreach (var removido in atuais.Values)
                this.PropertyChanged -= removido.NaturezaChanged;
            // Refills the same list object rather than assigning a new one, so the IEnumerable
            // properties keep pointing at current data.
            lista.Clear();
            lista.AddRange(novaLista);
        }

        private void adiciona<T>(List<T> lista, T filho) where T : Filho
        {
            // The Id is stamped now, and later changes arrive through the subscription. A child
            // added while the nature still has Id 0 gets 0 here and the real key once the nature's
            // Id changes.
            filho.IdNaturezaDeOperacao = this.Id;
            this.PropertyChanged += filho.NaturezaChanged;
            lista.Add(filho);
        }

        /// <summary>
        /// A child row of the nature. Its IdNaturezaDeOperacao follows the nature's Id, so the
        /// key a new nature gets at submit reaches the child before the child is inserted.
        /// </summary>
        public abstract class Filho : BasicBO
        {
            private int idNaturezaDeOperacao;

            public int IdNaturezaDeOperacao
            {
                get => idNaturezaDeOperacao;
                set
                {
                    // Assigning the same value is silent, so no change is reported.
                    if (idNaturezaDeOperacao == value) return;
                    idNaturezaDeOperacao = value;
                    OnPropertyChanged(nameof(IdNaturezaDeOperacao));
                }
            }

            /// <summary>
            /// Only Id changes are followed. Any sender is cast to BasicBO, and a sender that is
            /// not one makes the cast throw.
            /// </summary>
            public void NaturezaChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(Id))
                    IdNaturezaDeOperacao = ((BasicBO)sender).Id;
            }
        }

        /// <summary>
        /// A withholding of the nature: a name, a percentage and the debit account it posts to.
        /// </summary>
        public class RetencaoBO : Filho
        {
            public int IdContaDebito { get; set; }
            public string Nome { get; set; }
            public decimal Percentagem { get; set; }
        }

        /// <summary>
        /// A rule tied to one product, or with IdProduto null, to a stock group.
        /// ObtemRegraDeContabilizacao relies on this split.
        /// </summary>
        public class RegraDeContabilizacaoBO : Filho
        {
            public int? IdProduto { get; set; }
            public int? IdGrupoDeEstoque { get; set; }
            public int? IdContaDebitoDoValorDaOperacao { get; set; }
            public int? IdContaCreditoDoValorDaOperacao { get; set; }
            public int? IdContaDebitoMovEstoque { get; set; }
            public int? IdContaCreditoMovEstoque { get; set; }
        }

        /// <summary>
        /// Inside NaturezaDeOperacaoBO the name IbsCbsBO means this nested type, not
        /// Domain.Vendas.IbsCbsBO. This one holds the nature's IBS/CBS parameters by product or
        /// stock group.
        /// </summary>
        public class IbsCbsBO : Filho
        {
            public int? IdProduto { get; set; }
            public int? IdGrupoDeEstoque { get; set; }
            /// <summary>
            /// The situation and class are required ints here, while the regular pair stays
            /// optional.
            /// </summary>
            public int IdSituacaoTributaria { get; set; }
            public int IdClasseTributaria { get; set; }
            public int? IdSituacaoTributariaRegular { get; set; }
            public int? IdClasseTributariaRegular { get; set; }
        }
    }
}
