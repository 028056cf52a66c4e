using Domain.ContabilidadeGerencial;
using Infra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Vendas
{
    public partial class NotaFiscalDeSaidaBO : BasicBO
    {
        public partial class Item : BasicBO
        {
            #region Public Properties

            //Create Read Update
            public decimal ValorIcmsDesonerado { set { if (decimal.Equals(eoz, value)) return; eoz = value; pq(mo.ValorIcmsDesonerado); } get => eoz; }

            /// <summary>
            /// IPI is part of ValorDosTributos, so that total is signalled along with the amount
            /// itself.
            /// </summary>
            public decimal ValorIpi { set { if (decimal.Equals(epa, value)) return; epa = value; pq(mo.ValorDosTributos); pq(mo.ValorIpi); } get => epa; }

            /// <summary>
            /// PIS is part of ValorDosTributos; PIS ST is not, so ValorPisSt signals only itself.
            /// </summary>
            public decimal ValorPis { set { if (decimal.Equals(epb, value)) return; epb = value; pq(mo.ValorDosTributos); pq(mo.ValorPis); } get => epb; }

            public decimal ValorPisSt { set { if (decimal.Equals(epc, value)) return; epc = value; pq(mo.ValorPisSt); } get => epc; }

            /// <summary>
            /// COFINS is part of ValorDosTributos; COFINS ST is not.
            /// </summary>
            public decimal ValorCofins { set { if (decimal.Equals(epd, value)) return; epd = value; pq(mo.ValorDosTributos); pq(mo.ValorCofins); } get => epd; }

            public decimal ValorCofinsSt { set { if (decimal.Equals(epe, value)) return; epe = value; pq(mo.ValorCofinsSt); } get => epe; }

            public decimal ValorFrete { set { if (decimal.Equals(epf, value)) return; epf = value; pq(mo.ValorFrete); } get => epf; }

            public decimal ValorSeguro { set { if (decimal.Equals(epg, value)) return; epg = value; pq(mo.ValorSeguro); } get => epg; }

            public decimal ValorOutrasDespesas { set { if (decimal.Equals(eph, value)) return; eph = value; pq(mo.ValorOutrasDespesas); } get => eph; }

            public decimal ValorAcrescimosEDescontos { set { if (decimal.Equals(epi, value)) return; epi = value; pq(mo.ValorAcrescimosEDescontos); } get => epi; }

            public decimal ValorLiquido { set { if (decimal.Equals(epj, value)) return; epj = value; pq(mo.ValorLiquido); } get => epj; }

            public int? IdContratoDeServicos { set { if (Nullable.Equals(epk, value)) return; epk = value; pq(mo.IdContratoDeServicos); } get => epk; }

            /// <summary>
            /// Ordinal comparison means any difference in case or characters counts as a change.
            /// </summary>
            public string CstIcms { set { if (string.Equals(epl, value, StringComparison.Ordinal)) return; epl = value; pq(mo.CstIcms); } get => epl; }

            public string CstPis { set { if (string.Equals(epm, value, StringComparison.Ordinal)) return; epm = value; pq(mo.CstPis); } get => epm; }

            public string CstCofins { set { if (string.Equals(epn, value, StringComparison.Ordinal)) return; epn = value; pq(mo.CstCofins); } get => epn; }

            public string Csosn { set { if (string.Equals(epo, value, StringComparison.Ordinal)) return; epo = value; pq(mo.Csosn); } get => epo; }

            public string ModalidadeBcIcms { set { if (string.Equals(epp, value, StringComparison.Ordinal)) return; epp = value; pq(mo.ModalidadeBcIcms); } get => epp; }

            public string ModalidadeBcIcmsSt { set { if (string.Equals(epq, value, StringComparison.Ordinal)) return; epq = value; pq(mo.ModalidadeBcIcmsSt); } get => epq; }

            public decimal ValorBcIcms { set { if (decimal.Equals(epr, value)) return; epr = value; pq(mo.ValorBcIcms); } get => epr; }

            public decimal ValorBcIcmsSt { set { if (decimal.Equals(eps, value)) return; eps = value; pq(mo.ValorBcIcmsSt); } get => eps; }

            public decimal ValorBcIcmsUfDestino { set { if (decimal.Equals(ept, value)) return; ept = value; pq(mo.ValorBcIcmsUfDestino); } get => ept; }

            public decimal ValorBcIcmsDesonerado { set { if (decimal.Equals(epu, value)) return; epu = value; pq(mo.ValorBcIcmsDesonerado); } get => epu; }

            public decimal ValorBcPis { set { if (decimal.Equals(epv, value)) return; epv = value; pq(mo.ValorBcPis); } get => epv; }

            public decimal ValorBcPisSt { set { if (decimal.Equals(epw, value)) return; epw = value; pq(mo.ValorBcPisSt); } get => epw; }

            public decimal ValorBcCofins { set { if (decimal.Equals(epx, value)) return; epx = value; pq(mo.ValorBcCofins); } get => epx; }

            public decimal ValorBcCofinsSt { set { if (decimal.Equals(epy, value)) return; epy = value; pq(mo.ValorBcCofinsSt); } get => epy; }

            public decimal AliquotaIcms { set { if (decimal.Equals(epz, value)) return; epz = value; pq(mo.AliquotaIcms); } get => epz; }

            public decimal AliquotaIcmsSt { set { if (decimal.Equals(eqa, value)) return; eqa = value; pq(mo.AliquotaIcmsSt); } get => eqa; }

            public decimal AliquotaIcmsUfDestino { set { if (decimal.Equals(eqb, value)) return; eqb = value; pq(mo.AliquotaIcmsUfDestino); } get => eqb; }

            public decimal AliquotaIcmsInterestadual { set { if (decimal.Equals(eqc, value)) return; eqc = value; pq(mo.AliquotaIcmsInterestadual); } get => eqc; }

            public decimal AliquotaIcmsDesonerado { set { if (decimal.Equals(eqd, value)) return; eqd = value; pq(mo.AliquotaIcmsDesonerado); } get => eqd; }

            public decimal AliquotaPis { set { if (decimal.Equals(eqe, value)) return; eqe = value; pq(mo.AliquotaPis); } get => eqe; }

            public decimal AliquotaPisSt { set { if (decimal.Equals(eqf, value)) return; eqf = value; pq(mo.AliquotaPisSt); } get => eqf; }

            public decimal AliquotaCofins { set { if (decimal.Equals(eqg, value)) return; eqg = value; pq(mo.AliquotaCofins); } get => eqg; }

            public decimal AliquotaCofinsSt { set { if (decimal.Equals(eqh, value)) return; eqh = value; pq(mo.AliquotaCofinsSt); } get => eqh; }

            public string MotivoDesoneracaoIcms { set { if (string.Equals(eqi, value, StringComparison.Ordinal)) return; eqi = value; pq(mo.MotivoDesoneracaoIcms); } get => eqi; }

            /// <summary>
            /// Deferred, due and total tax are all computed from this percentage, so their change
            /// signals go out with it.
            /// </summary>
            public decimal PercDiferimentoIcms { set { if (decimal.Equals(eqj, value)) return; eqj = value; pq(mo.ValorIcmsDiferido); pq(mo.ValorIcmsDevido); pq(mo.ValorDosTributos); pq(mo.PercDiferimentoIcms); } get => eqj; }

            public string CodigoBeneficioFiscalUF { set { if (string.Equals(eqk, value, StringComparison.Ordinal)) return; eqk = value; pq(mo.CodigoBeneficioFiscalUF); } get => eqk; }

            public int? IdImovelRural { set { if (Nullable.Equals(eql, value)) return; eql = value; pq(mo.IdImovelRural); } get => eql; }

            public bool IsIsentoDeRetencoes { set { if (eqm == value) return; eqm = value; pq(mo.IsIsentoDeRetencoes); } get => eqm; }

            public decimal PercReducaoBcIcms { set { if (decimal.Equals(eqn, value)) return; eqn = value; pq(mo.PercReducaoBcIcms); } get => eqn; }

            public string CEnqIpi { set { if (string.Equals(eqo, value, StringComparison.Ordinal)) return; eqo = value; pq(mo.CEnqIpi); } get => eqo; }

            public string CstIpi { set { if (string.Equals(eqp, value, StringComparison.Ordinal)) return; eqp = value; pq(mo.CstIpi); } get => eqp; }

            public decimal AliquotaIpi { set { if (decimal.Equals(eqq, value)) return; eqq = value; pq(mo.AliquotaIpi); } get => eqq; }

            /// <summary>
            /// Equals on objects skips the change signal when the same value is assigned again.
            /// </summary>
            public IbsCbsBO IbsCbs { set { if (Equals(eqr, value)) return; eqr = value; pq(mo.IbsCbs); } get => eqr; }

            public CodificacaoContabilBO CodificacaoDoDebito { set { if (Equals(eqs, value)) return; eqs = value; pq(mo.CodificacaoDoDebito); } get => eqs; }
            public CodificacaoContabilBO CodificacaoDoCredito { set { if (Equals(eqt, value)) return; eqt = value; pq(mo.CodificacaoDoCredito); } get => eqt; }

            public int? IdCstIS { set { if (Nullable.Equals(equ, value)) return; equ = value; pq(mo.IdCstIS); } get => equ; }

            public int? IdClassTribIS { set { if (Nullable.Equals(eqv, value)) return; eqv = value; pq(mo.IdClassTribIS); } get => eqv; }

            public decimal? ValorBcIs { set { if (Nullable.Equals(eqw, value)) return; eqw = value; pq(mo.ValorBcIs); } get => eqw; }

            public decimal? AliquotaIs { set { if (Nullable.Equals(eqx, value)) return; eqx = value; pq(mo.AliquotaIs); } get => eqx; }

            public decimal? AliquotaIsEspecifica { set { if (Nullable.Equals(eqy, value)) return; eqy = value; pq(mo.AliquotaIsEspecifica); } get => eqy; }

            public string UTribIs { set { if (string.Equals(eqz, value, StringComparison.Ordinal)) return; eqz = value; pq(mo.UTribIs); } get => eqz; }

            public decimal? QuantidadeTributavelIs { set { if (Nullable.Equals(era, value)) return; era = value; pq(mo.QuantidadeTributavelIs); } get => era; }

            public decimal? ValorIs { set { if (Nullable.Equals(erb, value)) return; erb = value; pq(mo.ValorIs); } get => erb; }

            // Read-Only

            public decimal PesoEmKg => PesoEmKgDe(quantidade: Quantidade);

            /// <summary>
            /// Rounded to cents on its own, so due plus deferred always equals ValorIcms exactly.
            /// For example, ValorIcms 123.45 at 33.33% gives 41.145885, kept as 41.15 deferred and
            /// 82.30 due.
            /// </summary>
            public decimal ValorIcmsDiferido => Decimal.Round(d: ValorIcms * (PercDiferimentoIcms / 100), decimals: 2);

            public decimal ValorIcmsDevido => ValorIcms - ValorIcmsDiferido;

            /// <summary>
            /// Only ICMS still due counts here; the deferred share is left out, and the PIS and
            /// COFINS ST amounts are not summed.
            /// </summary>
            public decimal ValorDosTributos => ValorIcmsDevido + ValorIcmsSt + ValorIpi + ValorPis + ValorCofins;

            public decimal QuantidadeTributavel
            {
                get
                {
                    // A multiple of zero counts as 1, so the division below can never be by zero.
                    // Both the unit of measure and the stock item are read here, so both must be
                    // loadable.
                    var unidade = UnidadeDeMedida.Multiplo == 0 ? 1 : UnidadeDeMedida.Multiplo;
                    // A stock item with no taxable unit falls back to a multiple of 1.
                    var tributavel = ItemDeEstoque.UnidadeDeMedidaTributavel?.Multiplo ?? 0;
                    var multiplo = tributavel == 0 ? 1 : tributavel;

                    // The quantity is converted into taxable units. For example, 10 units with a
                    // multiple of 50, taxed per unit of multiple 1, gives 500.0000.
                    return Decimal.Round(Quantidade * unidade / multiplo, 4);
                }
            }

            public decimal ValorUnitarioDeTributacao
            {
                get
                {
                    // A zero taxable quantity yields a unit value of 0 instead of dividing by
                    // zero.
                    if (QuantidadeTributavel == 0) return 0;

                    // Ten decimals keep the unit value close enough that the unit value times the
                    // quantity rebuilds ValorTotal.
                    return Decimal.Round(d: ValorTotal / QuantidadeTributavel, decimals: 10);
                }
            }

            /// <summary>
            /// An item can have several appropriations to the same contract; each contract id
            /// appears once.
            /// </summary>
            public List<int> IdsContratosDeVendaDeGraos => ApropriacoesAContratos.Select(a => a.IdContrato).Distinct().ToList();

            #endregion

            #region Parent Control

            public NotaFiscalDeSaidaBO Nota
            {
                get => erc;
                internal set
                {
                    // The stock movement and delivery confirmation item are looked up through the
                    // parent note, so both are signalled when the note changes.
                    if (Equals(erc, value)) return;
                    erc = value;
                    pq(mo.MovimentoDeEstoque);
                    pq(mo.ItemDeConfirmacaoDeEntrega);
                    pq(mo.Nota);
                }
            }

            #endregion

            #region Lazy Load

            public Estoques.ItemDeEstoqueBO ItemDeEstoque
            {
                get
                {
                    // No id means no item. A loaded item is cached and reused until the field is
                    // cleared.
                    if (!idItem.HasValue) return null;
                    if (itemDeEstoque != null) return itemDeEstoque;

                    itemDeEstoque = repositorio.ItensDeEstoque.Consulta(idItem.Value);

                    // A missing item throws instead of caching null, so the next read does not
                    // retry a lookup that failed.
                    if (itemDeEstoque == null) throw new Exception($"Item de estoque {idItem.Value} não encontrado!");
                    // The loaded item keeps its own repository when it has one, and otherwise
                    // shares this one.
                    itemDeEstoque.Repositorio = itemDeEstoque.Repositorio ?? repositorio;
                    return itemDeEstoque;
                }
            }

            public Estoques.UnidadeDeMedidaBO UnidadeDeMedida
            {
                get
                {
                    // Loaded and cached the same way as ItemDeEstoque: null without an id, and an
                    // exception when the id does not exist.
                    if (!idUnidadeDeMedida.HasValue) return null;
                    if (unidadeDeMedida != null) return unidadeDeMedida;

                    unidadeDeMedida = repositorio.UnidadesDeMedida.ConsultaUnidade(idUnidadeDeMedida.Value);

                    if (unidadeDeMedida == null) throw new Exception($"Unidade de medida {idUnidadeDeMedida.Value} não encontrada!");
                    unidadeDeMedida.Repositorio = unidadeDeMedida.Repositorio ?? repositorio;
                    return unidadeDeMedida;
                }
            }

            public Estoques.MovimentoDeEstoqueBO MovimentoDeEstoque
            {
                get
                {
                    // The movement is searched for again on every read and never cached. The
                    // lookup needs Nota to be set.
                    if (!IdItem.HasValue) return null;

                    // With a lot, the movement must match both the item and the lot. Without one,
                    // any lot of the item matches.
                    var movimentos = IdLote.HasValue ?
                        Nota.MovimentosDeEstoque.Where(m => m.IdItem == IdItem && m.IdLote == IdLote).ToList() :
                        Nota.MovimentosDeEstoque.Where(m => m.IdItem == IdItem).ToList();

                    if (!movimentos.Any()) return null;
                    // A single candidate is accepted without checking its volume.
                    if (movimentos.Count == 1) return movimentos.First();

                    // Several movements of the same item are told apart by volume unit and volume
                    // count. If none matches, the result is null.
                    return movimentos.FirstOrDefault(mv => mv.IdUnidadeDeVolume == IdUnidadeDeMedida && mv.NumeroDeVolumes == Quantidade);
                }
            }

            #endregion
        }
    }
}
