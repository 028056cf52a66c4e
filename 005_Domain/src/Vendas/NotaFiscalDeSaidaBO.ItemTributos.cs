/*
 * Holds the tax, freight and fiscal-code fields of one outbound invoice item, the values derived
 * from them, and the related records it loads on demand. Each settable property follows one
 * pattern: an equality check returns early, and otherwise the backing field is stored and
 * OnPropertyChanged is raised with a name from NomesDePropriedades, so listeners hear only real
 * changes. Some setters also raise the names of derived read-only values, because those getters
 * compute from the changed field and keep no state of their own. The lazy getters cache what
 * repositorio returns. MovimentoDeEstoque reads the parent Nota's movements, so Nota must be set
 * before it is read.
 */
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
            public decimal ValorIcmsDesonerado { set { if (decimal.Equals(valorIcmsDesonerado, value)) return; valorIcmsDesonerado = value; OnPropertyChanged(NomesDePropriedades.ValorIcmsDesonerado); } get => valorIcmsDesonerado; }

            /// <summary>
            /// ValorDosTributos sums this field, so its name is raised along with ValorIpi to make
            /// bound totals refresh; ValorPis and ValorCofins below do the same.
            /// </summary>
            public decimal ValorIpi { set { if (decimal.Equals(valorIpi, value)) return; valorIpi = value; OnPropertyChanged(NomesDePropriedades.ValorDosTributos); OnPropertyChanged(NomesDePropriedades.ValorIpi); } get => valorIpi; }

            public decimal ValorPis { set { if (decimal.Equals(valorPis, value)) return; valorPis = value; OnPropertyChanged(NomesDePropriedades.ValorDosTributos); OnPropertyChanged(NomesDePropriedades.ValorPis); } get => valorPis; }

            /// <summary>
            /// ValorPisSt is not part of ValorDosTributos, so only its own name is raised;
            /// ValorCofinsSt works the same way.
            /// </summary>
            public decimal ValorPisSt { set { if (decimal.Equals(valorPisSt, value)) return; valorPisSt = value; OnPropertyChanged(NomesDePropriedades.ValorPisSt); } get => valorPisSt; }

            public decimal ValorCofins { set { if (decimal.Equals(valorCofins, value)) return; valorCofins = value; OnPropertyChanged(NomesDePropriedades.ValorDosTributos); OnPropertyChanged(NomesDePropriedades.ValorCofins); } get => valorCofins; }

            public decimal ValorCofinsSt { set { if (decimal.Equals(valorCofinsSt, value)) return; valorCofinsSt = value; OnPropertyChanged(NomesDePropriedades.ValorCofinsSt); } get => valorCofinsSt; }

            public decimal ValorFrete { set { if (decimal.Equals(valorFrete, value)) return; valorFrete = value; OnPropertyChanged(NomesDePropriedades.ValorFrete); } get => valorFrete; }

            public decimal ValorSeguro { set { if (decimal.Equals(valorSeguro, value)) return; valorSeguro = value; OnPropertyChanged(NomesDePropriedades.ValorSeguro); } get => valorSeguro; }

            public decimal ValorOutrasDespesas { set { if (decimal.Equals(valorOutrasDespesas, value)) return; valorOutrasDespesas = value; OnPropertyChanged(NomesDePropriedades.ValorOutrasDespesas); } get => valorOutrasDespesas; }

            public decimal ValorAcrescimosEDescontos { set { if (decimal.Equals(valorAcrescimosEDescontos, value)) return; valorAcrescimosEDescontos = value; OnPropertyChanged(NomesDePropriedades.ValorAcrescimosEDescontos); } get => valorAcrescimosEDescontos; }

            public decimal ValorLiquido { set { if (decimal.Equals(valorLiquido, value)) return; valorLiquido = value; OnPropertyChanged(NomesDePropriedades.ValorLiquido); } get => valorLiquido; }

            /// <summary>
            /// Nullable.Equals treats two nulls as equal, so assigning null to an already-null id
            /// raises nothing, while going from null to a value or back does.
            /// </summary>
            public int? IdContratoDeServicos { set { if (Nullable.Equals(idContratoDeServicos, value)) return; idContratoDeServicos = value; OnPropertyChanged(NomesDePropriedades.IdContratoDeServicos); } get => idContratoDeServicos; }

            /// <summary>
            /// The ordinal comparison is case-sensitive and treats null and an empty string as
            /// different, so either kind of change raises the event; every string setter here
            /// compares this way.
            /// </summary>
            public string CstIcms { set { if (string.Equals(cstIcms, value, StringComparison.Ordinal)) return; cstIcms = value; OnPropertyChanged(NomesDePropriedades.CstIcms); } get => cstIcms; }

            public string CstPis { set { if (string.Equals(cstPis, value, StringComparison.Ordinal)) return; cstPis = value; OnPropertyChanged(NomesDePropriedades.CstPis); } get => cstPis; }

            public string CstCofins { set { if (string.Equals(cstCofins, value, StringComparison.Ordinal)) return; cstCofins = value; OnPropertyChanged(NomesDePropriedades.CstCofins); } get => cstCofins; }

            public string Csosn { set { if (string.Equals(csosn, value, StringComparison.Ordinal)) return; csosn = value; OnPropertyChanged(NomesDePropriedades.Csosn); } get => csosn; }

            public string ModalidadeBcIcms { set { if (string.Equals(modalidadeBcIcms, value, StringComparison.Ordinal)) return; modalidadeBcIcms = value; OnPropertyChanged(NomesDePropriedades.ModalidadeBcIcms); } get => modalidadeBcIcms; }

            public string ModalidadeBcIcmsSt { set { if (string.Equals(modalidadeBcIcmsSt, value, StringComparison.Ordinal)) return; modalidadeBcIcmsSt = value; OnPropertyChanged(NomesDePropriedades.ModalidadeBcIcmsSt); } get => modalidadeBcIcmsSt; }

            public decimal ValorBcIcms { set { if (decimal.Equals(valorBcIcms, value)) return; valorBcIcms = value; OnPropertyChanged(NomesDePropriedades.ValorBcIcms); } get => valorBcIcms; }

            public decimal ValorBcIcmsSt { set { if (decimal.Equals(valorBcIcmsSt, value)) return; valorBcIcmsSt = value; OnPropertyChanged(NomesDePropriedades.ValorBcIcmsSt); } get => valorBcIcmsSt; }

            public decimal ValorBcIcmsUfDestino { set { if (decimal.Equals(valorBcIcmsUfDestino, value)) return; valorBcIcmsUfDestino = value; OnPropertyChanged(NomesDePropriedades.ValorBcIcmsUfDestino); } get => valorBcIcmsUfDestino; }

            public decimal ValorBcIcmsDesonerado { set { if (decimal.Equals(valorBcIcmsDesonerado, value)) return; valorBcIcmsDesonerado = value; OnPropertyChanged(NomesDePropriedades.ValorBcIcmsDesonerado); } get => valorBcIcmsDesonerado; }

            public decimal ValorBcPis { set { if (decimal.Equals(valorBcPis, value)) return; valorBcPis = value; OnPropertyChanged(NomesDePropriedades.ValorBcPis); } get => valorBcPis; }

            public decimal ValorBcPisSt { set { if (decimal.Equals(valorBcPisSt, value)) return; valorBcPisSt = value; OnPropertyChanged(NomesDePropriedades.ValorBcPisSt); } get => valorBcPisSt; }

            public decimal ValorBcCofins { set { if (decimal.Equals(valorBcCofins, value)) return; valorBcCofins = value; OnPropertyChanged(NomesDePropriedades.ValorBcCofins); } get => valorBcCofins; }

            public decimal ValorBcCofinsSt { set { if (decimal.Equals(valorBcCofinsSt, value)) return; valorBcCofinsSt = value; OnPropertyChanged(NomesDePropriedades.ValorBcCofinsSt); } get => valorBcCofinsSt; }

            public decimal AliquotaIcms { set { if (decimal.Equals(aliquotaIcms, value)) return; aliquotaIcms = value; OnPropertyChanged(NomesDePropriedades.AliquotaIcms); } get => aliquotaIcms; }

            public decimal AliquotaIcmsSt { set { if (decimal.Equals(aliquotaIcmsSt, value)) return; aliquotaIcmsSt = value; OnPropertyChanged(NomesDePropriedades.AliquotaIcmsSt); } get => aliquotaIcmsSt; }

            public decimal AliquotaIcmsUfDestino { set { if (decimal.Equals(aliquotaIcmsUfDestino, value)) return; aliquotaIcmsUfDestino = value; OnPropertyChanged(NomesDePropriedades.AliquotaIcmsUfDestino); } get => aliquotaIcmsUfDestino; }

            public decimal AliquotaIcmsInterestadual { set { if (decimal.Equals(aliquotaIcmsInterestadual, value)) return; aliquotaIcmsInterestadual = value; OnPropertyChanged(NomesDePropriedades.AliquotaIcmsInterestadual); } get => aliquotaIcmsInterestadual; }

            public decimal AliquotaIcmsDesonerado { set { if (decimal.Equals(aliquotaIcmsDesonerado, value)) return; aliquotaIcmsDesonerado = value; OnPropertyChanged(NomesDePropriedades.AliquotaIcmsDesonerado); } get => aliquotaIcmsDesonerado; }

            public decimal AliquotaPis { set { if (decimal.Equals(aliquotaPis, value)) return; aliquotaPis = value; OnPropertyChanged(NomesDePropriedades.AliquotaPis); } get => aliquotaPis; }

            public decimal AliquotaPisSt { set { if (decimal.Equals(aliquotaPisSt, value)) return; aliquotaPisSt = value; OnPropertyChanged(NomesDePropriedades.AliquotaPisSt); } get => aliquotaPisSt; }

            public decimal AliquotaCofins { set { if (decimal.Equals(aliquotaCofins, value)) return; aliquotaCofins = value; OnPropertyChanged(NomesDePropriedades.AliquotaCofins); } get => aliquotaCofins; }

            public decimal AliquotaCofinsSt { set { if (decimal.Equals(aliquotaCofinsSt, value)) return; aliquotaCofinsSt = value; OnPropertyChanged(NomesDePropriedades.AliquotaCofinsSt); } get => aliquotaCofinsSt; }

            public string MotivoDesoneracaoIcms { set { if (string.Equals(motivoDesoneracaoIcms, value, StringComparison.Ordinal)) return; motivoDesoneracaoIcms = value; OnPropertyChanged(NomesDePropriedades.MotivoDesoneracaoIcms); } get => motivoDesoneracaoIcms; }

            /// <summary>
            /// Raises ValorIcmsDiferido, ValorIcmsDevido and ValorDosTributos before its own name,
            /// because that chain of getters all depends on this percentage through
            /// ValorIcmsDiferido.
            /// </summary>
            public decimal PercDiferimentoIcms { set { if (decimal.Equals(percDiferimentoIcms, value)) return; percDiferimentoIcms = value; OnPropertyChanged(NomesDePropriedades.ValorIcmsDiferido); OnPropertyChanged(NomesDePropriedades.ValorIcmsDevido); OnPropertyChanged(NomesDePropriedades.ValorDosTributos); OnPropertyChanged(NomesDePropriedades.PercDiferimentoIcms); } get => percDiferimentoIcms; }

            public string CodigoBeneficioFiscalUF { set { if (string.Equals(codigoBeneficioFiscalUF, value, StringComparison.Ordinal)) return; codigoBeneficioFiscalUF = value; OnPropertyChanged(NomesDePropriedades.CodigoBeneficioFiscalUF); } get => codigoBeneficioFiscalUF; }

            public int? IdImovelRural { set { if (Nullable.Equals(idImovelRural, value)) return; idImovelRural = value; OnPropertyChanged(NomesDePropriedades.IdImovelRural); } get => idImovelRural; }

            /// <summary>
            /// A plain bool comparison is enough here; the event fires only when the flag actually
            /// flips.
            /// </summary>
            public bool IsIsentoDeRetencoes { set { if (isIsentoDeRetencoes == value) return; isIsentoDeRetencoes = value; OnPropertyChanged(NomesDePropriedades.IsIsentoDeRetencoes); } get => isIsentoDeRetencoes; }

            public decimal PercReducaoBcIcms { set { if (decimal.Equals(percReducaoBcIcms, value)) return; percReducaoBcIcms = value; OnPropertyChanged(NomesDePropriedades.PercReducaoBcIcms); } get => percReducaoBcIcms; }

            public string CEnqIpi { set { if (string.Equals(cEnqIpi, value, StringComparison.Ordinal)) return; cEnqIpi = value; OnPropertyChanged(NomesDePropriedades.CEnqIpi); } get => cEnqIpi; }

            public string CstIpi { set { if (string.Equals(cstIpi, value, StringComparison.Ordinal)) return; cstIpi = value; OnPropertyChanged(NomesDePropriedades.CstIpi); } get => cstIpi; }

            public decimal AliquotaIpi { set { if (decimal.Equals(aliquotaIpi, value)) return; aliquotaIpi = value; OnPropertyChanged(NomesDePropriedades.AliquotaIpi); } get => aliquotaIpi; }

            /// <summary>
            /// The static Equals returns true for the same reference or for two nulls, and
            /// otherwise defers to the stored object's Equals, so a replacement that the stored
            /// object considers equal is ignored.
            /// </summary>
            public IbsCbsBO IbsCbs { set { if (Equals(ibsCbs, value)) return; ibsCbs = value; OnPropertyChanged(NomesDePropriedades.IbsCbs); } get => ibsCbs; }

            /// <summary>
            /// Both accounting codifications use the same object-equality check as IbsCbs and raise
            /// only their own names.
            /// </summary>
            public CodificacaoContabilBO CodificacaoDoDebito { set { if (Equals(codificacaoDoDebito, value)) return; codificacaoDoDebito = value; OnPropertyChanged(NomesDePropriedades.CodificacaoDoDebito); } get => codificacaoDoDebito; }
            public CodificacaoContabilBO CodificacaoDoCredito { set { if (Equals(codificacaoDoCredito, value)) return; codificacaoDoCredito = value; OnPropertyChanged(NomesDePropriedades.CodificacaoDoCredito); } get => codificacaoDoCredito; }

            public int? IdCstIS { set { if (Nullable.Equals(idCstIS, value)) return; idCstIS = value; OnPropertyChanged(NomesDePropriedades.IdCstIS); } get => idCstIS; }

            public int? IdClassTribIS { set { if (Nullable.Equals(idClassTribIS, value)) return; idClassTribIS = value; OnPropertyChanged(NomesDePropriedades.IdClassTribIS); } get => idClassTribIS; }

            /// <summary>
            /// These IS values are nullable, so null and zero are distinct: changing 0 to null
            /// counts as a change and raises the event.
            /// </summary>
            public decimal? ValorBcIs { set { if (Nullable.Equals(valorBcIs, value)) return; valorBcIs = value; OnPropertyChanged(NomesDePropriedades.ValorBcIs); } get => valorBcIs; }

            public decimal? AliquotaIs { set { if (Nullable.Equals(aliquotaIs, value)) return; aliquotaIs = value; OnPropertyChanged(NomesDePropriedades.AliquotaIs); } get => aliquotaIs; }

            public decimal? AliquotaIsEspecifica { set { if (Nullable.Equals(aliquotaIsEspecifica, value)) return; aliquotaIsEspecifica = value; OnPropertyChanged(NomesDePropriedades.AliquotaIsEspecifica); } get => aliquotaIsEspecifica; }

            public string UTribIs { set { if (string.Equals(uTribIs, value, StringComparison.Ordinal)) return; uTribIs = value; OnPropertyChanged(NomesDePropriedades.UTribIs); } get => uTribIs; }

            public decimal? QuantidadeTributavelIs { set { if (Nullable.Equals(quantidadeTributavelIs, value)) return; quantidadeTributavelIs = value; OnPropertyChanged(NomesDePropriedades.QuantidadeTributavelIs); } get => quantidadeTributavelIs; }

            public decimal? ValorIs { set { if (Nullable.Equals(valorIs, value)) return; valorIs = value; OnPropertyChanged(NomesDePropriedades.ValorIs); } get => valorIs; }

            // Read-Only

            public decimal PesoEmKg => PesoEmKgDe(quantidade: Quantidade);

            /// <summary>
            /// Decimal.Round defaults to banker's rounding. For example, ValorIcms 10.25 with
            /// PercDiferimentoIcms 50 gives 5.125, which rounds to 5.12, not 5.13.
            /// </summary>
            public decimal ValorIcmsDiferido => Decimal.Round(d: ValorIcms * (PercDiferimentoIcms / 100), decimals: 2);

            /// <summary>
            /// Only the deferred part is rounded, so the due and deferred parts always add back up
            /// to ValorIcms: 10.25 - 5.12 = 5.13.
            /// </summary>
            public decimal ValorIcmsDevido => ValorIcms - ValorIcmsDiferido;

            /// <summary>
            /// ICMS enters the total only through its due part. ValorIcmsDesonerado, the PIS/COFINS
            /// ST values and the IS values are not included.
            /// </summary>
            public decimal ValorDosTributos => ValorIcmsDevido + ValorIcmsSt + ValorIpi + ValorPis + ValorCofins;

            /// <summary>
            /// Converts Quantidade from the item's selling unit into the stock item's taxable unit.
            /// Reading it needs both idUnidadeDeMedida and idItem set, because without them the
            /// lazy getters return null before the member access.
            /// </summary>
            public decimal QuantidadeTributavel
            {
                get
                {
                    // A Multiplo of zero would break the conversion, so it is treated as 1, as is
                    // a missing or zero taxable unit on the next lines.
                    var unidade = UnidadeDeMedida.Multiplo == 0 ? 1 : UnidadeDeMedida.Multiplo;
                    var tributavel = ItemDeEstoque.UnidadeDeMedidaTributavel?.Multiplo ?? 0;
                    var multiplo = tributavel == 0 ? 1 : tributavel;

                    // For example, Quantidade 3 in a unit with Multiplo 12 and a taxable Multiplo
                    // of 1 gives 36, while Quantidade 10 with Multiplo 1 against a taxable
                    // Multiplo of 6 gives 1.6667 after rounding to 4 places.
                    return Decimal.Round(Quantidade * unidade / multiplo, 4);
                }
            }

            /// <summary>
            /// Gives the unit price expressed in the taxable unit, derived from ValorTotal and
            /// QuantidadeTributavel.
            /// </summary>
            public decimal ValorUnitarioDeTributacao
            {
                get
                {
                    // A zero taxable quantity returns 0 instead of dividing by zero.
                    if (QuantidadeTributavel == 0) return 0;

                    // The divisor is the already-rounded quantity. For example, ValorTotal 100
                    // over 1.6667 gives 59.9988000240 at 10 places.
                    return Decimal.Round(d: ValorTotal / QuantidadeTributavel, decimals: 10);
                }
            }

            /// <summary>
            /// Collapses repeated contract ids from the item's appropriations into one entry each,
            /// and builds a new list on every read.
            /// </summary>
            public List<int> IdsContratosDeVendaDeGraos => ApropriacoesAContratos.Select(a => a.IdContrato).Distinct().ToList();

            #endregion

            #region Parent Control

            /// <summary>
            /// Links the item to its invoice; MovimentoDeEstoque reads the stock movements from
            /// here.
            /// </summary>
            public NotaFiscalDeSaidaBO Nota
            {
                get => nota;
                // Only code in the same assembly can reparent an item. The names of
                // MovimentoDeEstoque and ItemDeConfirmacaoDeEntrega are raised with Nota, so their
                // bindings re-read after the parent changes.
                internal set
                {
                    if (Equals(nota, value)) return;
                    nota = value;
                    OnPropertyChanged(NomesDePropriedades.MovimentoDeEstoque);
                    OnPropertyChanged(NomesDePropriedades.ItemDeConfirmacaoDeEntrega);
                    OnPropertyChanged(NomesDePropriedades.Nota);
                }
            }

            #endregion

            #region Lazy Load

            /// <summary>
            /// Loads the stock item through repositorio on first read and keeps it in
            /// itemDeEstoque.
            /// </summary>
            public Estoques.ItemDeEstoqueBO ItemDeEstoque
            {
                get
                {
                    // With no idItem there is nothing to load, so null is returned and nothing is
                    // cached.
                    if (!idItem.HasValue) return null;
                    if (itemDeEstoque != null) return itemDeEstoque;

                    itemDeEstoque = repositorio.ItensDeEstoque.Consulta(idItem.Value);

                    // An id the repository does not resolve fails loudly here instead of returning
                    // null, so a null result always means the id is absent.
                    if (itemDeEstoque == null) throw new Exception($"Item de estoque {idItem.Value} não encontrado!");
                    // The loaded item keeps any repository it already has; only a missing one is
                    // filled with this item's repositorio.
                    itemDeEstoque.Repositorio = itemDeEstoque.Repositorio ?? repositorio;
                    return itemDeEstoque;
                }
            }

            /// <summary>
            /// Mirrors ItemDeEstoque: it returns null without an id, caches the loaded unit, throws
            /// if the id is not found, and fills in a missing Repositorio.
            /// </summary>
            public Estoques.UnidadeDeMedidaBO UnidadeDeMedida
            {
                get
                {
                    if (!idUnidadeDeMedida.HasValue) return null;
                    if (unidadeDeMedida != null) return unidadeDeMedida;

                    unidadeDeMedida = repositorio.UnidadesDeMedida.ConsultaUnidade(idUnidadeDeMedida.Value);

                    if (unidadeDeMedida == null) throw new Exception($"Unidade de medida {idUnidadeDeMedida.Value} não encontrada!");
                    unidadeDeMedida.Repositorio = unidadeDeMedida.Repositorio ?? repositorio;
                    return unidadeDeMedida;
                }
            }

            /// <summary>
            /// Finds this item's stock movement among the parent invoice's movements instead of
            /// loading it. It requires Nota to be set whenever IdItem has a value.
            /// </summary>
            public Estoques.MovimentoDeEstoqueBO MovimentoDeEstoque
            {
                get
                {
                    if (!IdItem.HasValue) return null;

                    // When the item has a lot, a movement must match both item and lot; without a
                    // lot, any movement for the same item qualifies.
                    var movimentos = IdLote.HasValue ?
                        Nota.MovimentosDeEstoque.Where(m => m.IdItem == IdItem && m.IdLote == IdLote).ToList() :
                        Nota.MovimentosDeEstoque.Where(m => m.IdItem == IdItem).ToList();

                    // With no match the result is null. With exactly one match, that movement is
                    // returned without checking its unit or quantity.
                    if (!movimentos.Any()) return null;
                    if (movimentos.Count == 1) return movimentos.First();

                    // With several matches, the first one whose volume unit and volume count equal
                    // this item's unit and quantity is chosen, and null is returned if none fits.
                    // For example, movements for the same item with 5 and 8 volumes and an item
                    // Quantidade of 8 pick the second.
                    return movimentos.FirstOrDefault(mv => mv.IdUnidadeDeVolume == IdUnidadeDeMedida && mv.NumeroDeVolumes == Quantidade);
                }
            }

            #endregion
        }
    }
}
