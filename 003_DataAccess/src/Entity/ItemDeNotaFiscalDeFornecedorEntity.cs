/*
 * Maps one line of a supplier invoice for LINQ to SQL. It holds links to the invoice (IdNota),
 * IdItem, unit, client and two storage places, and to the purchase order and its item. It then
 * holds quantities, values, and the base, rate, value and code for each tax, followed by
 * fixed-asset and reference-period data. Every property is a column whose one-line setter compares
 * the new value with the stored one and returns when they are equal; otherwise it stores the value
 * and calls NotifyPropertyChanged. No property is computed from another, so totals, net values and
 * taxes are kept exactly as assigned, and keeping them consistent rests on the code that sets
 * them.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An item of a supplier's invoice: product, purchase order item it delivers, values and taxes; its account split is kept as JSON.
    /// </summary>
    [Table(Name = "ItemDeNotaFiscalDeFornecedor")]
    public class ItemDeNotaFiscalDeFornecedorEntity : BasicEntity
    {
        /// <summary>
        /// The backing fields keep language defaults until set or loaded: 0 for the ints and
        /// decimals, null for the strings and every nullable, and false for the three bools.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private int _idNota;
        private int? _idItem;
        private int? _idUnidade;
        private int? _idCliente;
        private int? _idLocalDeArmazenagem;
        private int? _idLocalDeArmazenagemDeOrigem;
        private int? _idOrdemDeCompra;
        private int? _idItemDeOrdemDeCompra;
        private int? _idMoedaDaOrdemDeCompra;
        private int? _idUnidadeDeMedidaDaOrdemDeCompra;
        private string _cfopEntrada;
        private string _cfopSaida;
        private string _codigoDoProduto;
        private DateTime? _dataDaNotaFiscal;
        private string _destino;
        private string _especificacoes;
        private bool _geraCreditoIcms;
        private bool _geraCreditoIcmsSt;
        private bool _geraCreditoIpi;
        private string _numeroDoPedido;
        private string _numeroESerieDaNotaFiscal;
        private decimal _quantidade;
        private decimal _quantidadeDescontos;
        private decimal _quantidadeLiquida;
        private decimal _valor;
        private decimal _valorAcrescimosEDescontos;
        private decimal _valorDesconto;
        private decimal _valorFinalLiquido;
        private decimal _valorFrete;
        private decimal _valorIcms;
        private decimal _valorIcmsSt;
        private decimal _valorIpi;
        private decimal _valorLiquido;
        private decimal? _valorLiquidoEmMoedaEstrangeira;
        private decimal _valorNaoReembolsavel;
        private decimal _valorOutrasDespesas;
        private decimal _valorRateioFrete;
        private decimal _valorSeguro;
        private decimal _valorUnitario;
        private decimal _valorUnitarioMedioDaOrdemDeCompra;
        private decimal _valorPis;
        private decimal _valorPisSt;
        private decimal _valorCofins;
        private decimal _valorCofinsSt;
        private string _cstIcmsOrigem;
        private string _cstIcmsDestino;
        private string _cstPis;
        private string _cstCofins;
        private decimal _valorBcIcms;
        private decimal _valorBcIcmsSt;
        private decimal _valorBcPis;
        private decimal _valorBcPisSt;
        private decimal _valorBcCofins;
        private decimal _valorBcCofinsSt;
        private decimal _aliquotaIcms;
        private decimal _aliquotaIcmsSt;
        private decimal _aliquotaPis;
        private decimal _aliquotaPisSt;
        private decimal _aliquotaCofins;
        private decimal _aliquotaCofinsSt;
        private int? _idClassificaoDeProduto;
        private int? _idItemDeImobilizado;
        private int? _idLote;
        private string _codigoDeFrota;
        private string _descricaoDeItemDeImobilizado;
        private string _especialidade;
        private decimal _leituraHorimetro;
        private string _classificacaoContabil;
        private int? _mesDeReferencia;
        private int? _anoDeReferencia;

        /// <summary>
        /// IsDbGenerated means the database assigns Id on insert. LINQ to SQL writes it back
        /// through this setter, since no Storage field is named, so a new item goes from 0 to its
        /// key and notifies once.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        /// <summary>
        /// Version column: LINQ to SQL compares it on update and delete to catch a concurrent edit.
        /// Equals on arrays compares references, so each refreshed array notifies even when its
        /// bytes match.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        /// <summary>
        /// IdNota is a non-nullable int, so an item not yet attached carries 0 rather than null.
        /// </summary>
        [Column]
        public int IdNota { get => _idNota; set { if (_idNota == value) return; _idNota = value; NotifyPropertyChanged(nameof(IdNota)); } }

        /// <summary>
        /// Nullable ids compare through Equals on boxed values: null equals null, and null against
        /// 0 is a change that notifies.
        /// </summary>
        [Column]
        public int? IdItem { get => _idItem; set { if (Equals(_idItem, value)) return; _idItem = value; NotifyPropertyChanged(nameof(IdItem)); } }

        [Column]
        public int? IdUnidade { get => _idUnidade; set { if (Equals(_idUnidade, value)) return; _idUnidade = value; NotifyPropertyChanged(nameof(IdUnidade)); } }

        [Column]
        public int? IdCliente { get => _idCliente; set { if (Equals(_idCliente, value)) return; _idCliente = value; NotifyPropertyChanged(nameof(IdCliente)); } }

        /// <summary>
        /// IdLocalDeArmazenagem and IdLocalDeArmazenagemDeOrigem are two separate nullable columns,
        /// and each is set on its own without reference to the other.
        /// </summary>
        [Column]
        public int? IdLocalDeArmazenagem { get => _idLocalDeArmazenagem; set { if (Equals(_idLocalDeArmazenagem, value)) return; _idLocalDeArmazenagem = value; NotifyPropertyChanged(nameof(IdLocalDeArmazenagem)); } }

        [Column]
        public int? IdLocalDeArmazenagemDeOrigem { get => _idLocalDeArmazenagemDeOrigem; set { if (Equals(_idLocalDeArmazenagemDeOrigem, value)) return; _idLocalDeArmazenagemDeOrigem = value; NotifyPropertyChanged(nameof(IdLocalDeArmazenagemDeOrigem)); } }

        [Column]
        public int? IdOrdemDeCompra { get => _idOrdemDeCompra; set { if (Equals(_idOrdemDeCompra, value)) return; _idOrdemDeCompra = value; NotifyPropertyChanged(nameof(IdOrdemDeCompra)); } }

        /// <summary>
        /// IdOrdemDeCompra and IdItemDeOrdemDeCompra are set independently; nothing here checks
        /// that the item belongs to that order.
        /// </summary>
        [Column]
        public int? IdItemDeOrdemDeCompra { get => _idItemDeOrdemDeCompra; set { if (Equals(_idItemDeOrdemDeCompra, value)) return; _idItemDeOrdemDeCompra = value; NotifyPropertyChanged(nameof(IdItemDeOrdemDeCompra)); } }

        /// <summary>
        /// The purchase order's currency and unit are kept on the line itself as their own columns,
        /// apart from IdUnidade, and nothing here compares them.
        /// </summary>
        [Column]
        public int? IdMoedaDaOrdemDeCompra { get => _idMoedaDaOrdemDeCompra; set { if (Equals(_idMoedaDaOrdemDeCompra, value)) return; _idMoedaDaOrdemDeCompra = value; NotifyPropertyChanged(nameof(IdMoedaDaOrdemDeCompra)); } }

        [Column]
        public int? IdUnidadeDeMedidaDaOrdemDeCompra { get => _idUnidadeDeMedidaDaOrdemDeCompra; set { if (Equals(_idUnidadeDeMedidaDaOrdemDeCompra, value)) return; _idUnidadeDeMedidaDaOrdemDeCompra = value; NotifyPropertyChanged(nameof(IdUnidadeDeMedidaDaOrdemDeCompra)); } }

        /// <summary>
        /// String setters use ordinal comparison, so a change of letter case, or null to an empty
        /// string, notifies.
        /// </summary>
        [Column]
        public string CfopEntrada { get => _cfopEntrada; set { if (String.Equals(_cfopEntrada, value, StringComparison.Ordinal)) return; _cfopEntrada = value; NotifyPropertyChanged(nameof(CfopEntrada)); } }

        [Column]
        public string CfopSaida { get => _cfopSaida; set { if (String.Equals(_cfopSaida, value, StringComparison.Ordinal)) return; _cfopSaida = value; NotifyPropertyChanged(nameof(CfopSaida)); } }

        /// <summary>
        /// CodigoDoProduto is text stored beside IdItem, and the two are not checked against each
        /// other here.
        /// </summary>
        [Column]
        public string CodigoDoProduto { get => _codigoDoProduto; set { if (String.Equals(_codigoDoProduto, value, StringComparison.Ordinal)) return; _codigoDoProduto = value; NotifyPropertyChanged(nameof(CodigoDoProduto)); } }

        /// <summary>
        /// DateTime equality ignores Kind, so assigning the same ticks with another Kind returns
        /// early and keeps the stored Kind.
        /// </summary>
        [Column]
        public DateTime? DataDaNotaFiscal { get => _dataDaNotaFiscal; set { if (Equals(_dataDaNotaFiscal, value)) return; _dataDaNotaFiscal = value; NotifyPropertyChanged(nameof(DataDaNotaFiscal)); } }

        [Column]
        public string Destino { get => _destino; set { if (String.Equals(_destino, value, StringComparison.Ordinal)) return; _destino = value; NotifyPropertyChanged(nameof(Destino)); } }

        [Column]
        public string Especificacoes { get => _especificacoes; set { if (String.Equals(_especificacoes, value, StringComparison.Ordinal)) return; _especificacoes = value; NotifyPropertyChanged(nameof(Especificacoes)); } }

        /// <summary>
        /// The three GeraCredito flags are plain bools stored beside the tax values; switching one
        /// off leaves ValorIcms, ValorIcmsSt or ValorIpi as they were.
        /// </summary>
        [Column]
        public bool GeraCreditoIcms { get => _geraCreditoIcms; set { if (_geraCreditoIcms == value) return; _geraCreditoIcms = value; NotifyPropertyChanged(nameof(GeraCreditoIcms)); } }

        [Column]
        public bool GeraCreditoIcmsSt { get => _geraCreditoIcmsSt; set { if (_geraCreditoIcmsSt == value) return; _geraCreditoIcmsSt = value; NotifyPropertyChanged(nameof(GeraCreditoIcmsSt)); } }

        [Column]
        public bool GeraCreditoIpi { get => _geraCreditoIpi; set { if (_geraCreditoIpi == value) return; _geraCreditoIpi = value; NotifyPropertyChanged(nameof(GeraCreditoIpi)); } }

        /// <summary>
        /// NumeroDoPedido is text kept apart from IdOrdemDeCompra, and nothing here ties the two
        /// together.
        /// </summary>
        [Column]
        public string NumeroDoPedido { get => _numeroDoPedido; set { if (String.Equals(_numeroDoPedido, value, StringComparison.Ordinal)) return; _numeroDoPedido = value; NotifyPropertyChanged(nameof(NumeroDoPedido)); } }

        [Column]
        public string NumeroESerieDaNotaFiscal { get => _numeroESerieDaNotaFiscal; set { if (String.Equals(_numeroESerieDaNotaFiscal, value, StringComparison.Ordinal)) return; _numeroESerieDaNotaFiscal = value; NotifyPropertyChanged(nameof(NumeroESerieDaNotaFiscal)); } }

        /// <summary>
        /// Quantidade, QuantidadeDescontos and QuantidadeLiquida are stored separately. Setting
        /// Quantidade to 100 and QuantidadeDescontos to 5 does not make QuantidadeLiquida 95; it
        /// keeps whatever was last assigned.
        /// </summary>
        [Column]
        public decimal Quantidade { get => _quantidade; set { if (_quantidade == value) return; _quantidade = value; NotifyPropertyChanged(nameof(Quantidade)); } }

        [Column]
        public decimal QuantidadeDescontos { get => _quantidadeDescontos; set { if (_quantidadeDescontos == value) return; _quantidadeDescontos = value; NotifyPropertyChanged(nameof(QuantidadeDescontos)); } }

        [Column]
        public decimal QuantidadeLiquida { get => _quantidadeLiquida; set { if (_quantidadeLiquida == value) return; _quantidadeLiquida = value; NotifyPropertyChanged(nameof(QuantidadeLiquida)); } }

        /// <summary>
        /// Decimal == compares numeric value, not scale, so 10.50 replacing 10.5 returns early and
        /// the stored 10.5 keeps its scale.
        /// </summary>
        [Column]
        public decimal Valor { get => _valor; set { if (_valor == value) return; _valor = value; NotifyPropertyChanged(nameof(Valor)); } }

        /// <summary>
        /// Stored apart from ValorDesconto, so changing one leaves the other as it was.
        /// </summary>
        [Column]
        public decimal ValorAcrescimosEDescontos { get => _valorAcrescimosEDescontos; set { if (_valorAcrescimosEDescontos == value) return; _valorAcrescimosEDescontos = value; NotifyPropertyChanged(nameof(ValorAcrescimosEDescontos)); } }

        [Column]
        public decimal ValorDesconto { get => _valorDesconto; set { if (_valorDesconto == value) return; _valorDesconto = value; NotifyPropertyChanged(nameof(ValorDesconto)); } }

        /// <summary>
        /// ValorFinalLiquido, like ValorLiquido, is a stored column and not a sum of the other
        /// values.
        /// </summary>
        [Column]
        public decimal ValorFinalLiquido { get => _valorFinalLiquido; set { if (_valorFinalLiquido == value) return; _valorFinalLiquido = value; NotifyPropertyChanged(nameof(ValorFinalLiquido)); } }

        /// <summary>
        /// ValorFrete and ValorRateioFrete are separate columns, and neither is derived from the
        /// other here.
        /// </summary>
        [Column]
        public decimal ValorFrete { get => _valorFrete; set { if (_valorFrete == value) return; _valorFrete = value; NotifyPropertyChanged(nameof(ValorFrete)); } }

        [Column]
        public decimal ValorIcms { get => _valorIcms; set { if (_valorIcms == value) return; _valorIcms = value; NotifyPropertyChanged(nameof(ValorIcms)); } }

        [Column]
        public decimal ValorIcmsSt { get => _valorIcmsSt; set { if (_valorIcmsSt == value) return; _valorIcmsSt = value; NotifyPropertyChanged(nameof(ValorIcmsSt)); } }

        [Column]
        public decimal ValorIpi { get => _valorIpi; set { if (_valorIpi == value) return; _valorIpi = value; NotifyPropertyChanged(nameof(ValorIpi)); } }

        [Column]
        public decimal ValorLiquido { get => _valorLiquido; set { if (_valorLiquido == value) return; _valorLiquido = value; NotifyPropertyChanged(nameof(ValorLiquido)); } }

        /// <summary>
        /// This is the only nullable value column. Null and 0 differ here, so setting 0 on a line
        /// with no foreign-currency value notifies, and null stays distinct from a zero amount.
        /// </summary>
        [Column]
        public decimal? ValorLiquidoEmMoedaEstrangeira { get => _valorLiquidoEmMoedaEstrangeira; set { if (Equals(_valorLiquidoEmMoedaEstrangeira, value)) return; _valorLiquidoEmMoedaEstrangeira = value; NotifyPropertyChanged(nameof(ValorLiquidoEmMoedaEstrangeira)); } }

        [Column]
        public decimal ValorNaoReembolsavel { get => _valorNaoReembolsavel; set { if (_valorNaoReembolsavel == value) return; _valorNaoReembolsavel = value; NotifyPropertyChanged(nameof(ValorNaoReembolsavel)); } }

        [Column]
        public decimal ValorOutrasDespesas { get => _valorOutrasDespesas; set { if (_valorOutrasDespesas == value) return; _valorOutrasDespesas = value; NotifyPropertyChanged(nameof(ValorOutrasDespesas)); } }

        [Column]
        public decimal ValorRateioFrete { get => _valorRateioFrete; set { if (_valorRateioFrete == value) return; _valorRateioFrete = value; NotifyPropertyChanged(nameof(ValorRateioFrete)); } }

        [Column]
        public decimal ValorSeguro { get => _valorSeguro; set { if (_valorSeguro == value) return; _valorSeguro = value; NotifyPropertyChanged(nameof(ValorSeguro)); } }

        /// <summary>
        /// ValorUnitario is stored as given; nothing here multiplies it by Quantidade to set Valor.
        /// </summary>
        [Column]
        public decimal ValorUnitario { get => _valorUnitario; set { if (_valorUnitario == value) return; _valorUnitario = value; NotifyPropertyChanged(nameof(ValorUnitario)); } }

        /// <summary>
        /// This is a separate column next to ValorUnitario, and the two are not compared or
        /// reconciled here.
        /// </summary>
        [Column]
        public decimal ValorUnitarioMedioDaOrdemDeCompra { get => _valorUnitarioMedioDaOrdemDeCompra; set { if (_valorUnitarioMedioDaOrdemDeCompra == value) return; _valorUnitarioMedioDaOrdemDeCompra = value; NotifyPropertyChanged(nameof(ValorUnitarioMedioDaOrdemDeCompra)); } }

        /// <summary>
        /// Each tax keeps its value, its base (ValorBc...) and its rate (Aliquota...) in separate
        /// columns. None is derived from the others, so changing a base or a rate leaves the
        /// matching value unchanged.
        /// </summary>
        [Column]
        public decimal ValorPis { get => _valorPis; set { if (_valorPis == value) return; _valorPis = value; NotifyPropertyChanged(nameof(ValorPis)); } }

        [Column]
        public decimal ValorPisSt { get => _valorPisSt; set { if (_valorPisSt == value) return; _valorPisSt = value; NotifyPropertyChanged(nameof(ValorPisSt)); } }

        [Column]
        public decimal ValorCofins { get => _valorCofins; set { if (_valorCofins == value) return; _valorCofins = value; NotifyPropertyChanged(nameof(ValorCofins)); } }

        [Column]
        public decimal ValorCofinsSt { get => _valorCofinsSt; set { if (_valorCofinsSt == value) return; _valorCofinsSt = value; NotifyPropertyChanged(nameof(ValorCofinsSt)); } }

        /// <summary>
        /// CST codes are strings, so each keeps exactly the characters it was given, leading zeros
        /// included, and changes are detected by ordinal match.
        /// </summary>
        [Column]
        public string CstIcmsOrigem { get => _cstIcmsOrigem; set { if (String.Equals(_cstIcmsOrigem, value, StringComparison.Ordinal)) return; _cstIcmsOrigem = value; NotifyPropertyChanged(nameof(CstIcmsOrigem)); } }

        [Column]
        public string CstIcmsDestino { get => _cstIcmsDestino; set { if (String.Equals(_cstIcmsDestino, value, StringComparison.Ordinal)) return; _cstIcmsDestino = value; NotifyPropertyChanged(nameof(CstIcmsDestino)); } }

        [Column]
        public string CstPis { get => _cstPis; set { if (String.Equals(_cstPis, value, StringComparison.Ordinal)) return; _cstPis = value; NotifyPropertyChanged(nameof(CstPis)); } }

        [Column]
        public string CstCofins { get => _cstCofins; set { if (String.Equals(_cstCofins, value, StringComparison.Ordinal)) return; _cstCofins = value; NotifyPropertyChanged(nameof(CstCofins)); } }

        [Column]
        public decimal ValorBcIcms { get => _valorBcIcms; set { if (_valorBcIcms == value) return; _valorBcIcms = value; NotifyPropertyChanged(nameof(ValorBcIcms)); } }

        [Column]
        public decimal ValorBcIcmsSt { get => _valorBcIcmsSt; set { if (_valorBcIcmsSt == value) return; _valorBcIcmsSt = value; NotifyPropertyChanged(nameof(ValorBcIcmsSt)); } }

        [Column]
        public decimal ValorBcPis { get => _valorBcPis; set { if (_valorBcPis == value) return; _valorBcPis = value; NotifyPropertyChanged(nameof(ValorBcPis)); } }

        [Column]
        public decimal ValorBcPisSt { get => _valorBcPisSt; set { if (_valorBcPisSt == value) return; _valorBcPisSt = value; NotifyPropertyChanged(nameof(ValorBcPisSt)); } }

        [Column]
        public decimal ValorBcCofins { get => _valorBcCofins; set { if (_valorBcCofins == value) return; _valorBcCofins = value; NotifyPropertyChanged(nameof(ValorBcCofins)); } }

        [Column]
        public decimal ValorBcCofinsSt { get => _valorBcCofinsSt; set { if (_valorBcCofinsSt == value) return; _valorBcCofinsSt = value; NotifyPropertyChanged(nameof(ValorBcCofinsSt)); } }

        /// <summary>
        /// The rates accept any decimal, and no range is checked, so a negative or very large rate
        /// is stored as given.
        /// </summary>
        [Column]
        public decimal AliquotaIcms { get => _aliquotaIcms; set { if (_aliquotaIcms == value) return; _aliquotaIcms = value; NotifyPropertyChanged(nameof(AliquotaIcms)); } }

        [Column]
        public decimal AliquotaIcmsSt { get => _aliquotaIcmsSt; set { if (_aliquotaIcmsSt == value) return; _aliquotaIcmsSt = value; NotifyPropertyChanged(nameof(AliquotaIcmsSt)); } }

        [Column]
        public decimal AliquotaPis { get => _aliquotaPis; set { if (_aliquotaPis == value) return; _aliquotaPis = value; NotifyPropertyChanged(nameof(AliquotaPis)); } }

        [Column]
        public decimal AliquotaPisSt { get => _aliquotaPisSt; set { if (_aliquotaPisSt == value) return; _aliquotaPisSt = value; NotifyPropertyChanged(nameof(AliquotaPisSt)); } }

        [Column]
        public decimal AliquotaCofins { get => _aliquotaCofins; set { if (_aliquotaCofins == value) return; _aliquotaCofins = value; NotifyPropertyChanged(nameof(AliquotaCofins)); } }

        [Column]
        public decimal AliquotaCofinsSt { get => _aliquotaCofinsSt; set { if (_aliquotaCofinsSt == value) return; _aliquotaCofinsSt = value; NotifyPropertyChanged(nameof(AliquotaCofinsSt)); } }

        /// <summary>
        /// [Column] without a Name maps to the member name, so renaming this or any other property
        /// changes the column it reads and writes.
        /// </summary>
        [Column]
        public int? IdClassificaoDeProduto { get => _idClassificaoDeProduto; set { if (Equals(_idClassificaoDeProduto, value)) return; _idClassificaoDeProduto = value; NotifyPropertyChanged(nameof(IdClassificaoDeProduto)); } }

        /// <summary>
        /// IdItemDeImobilizado, DescricaoDeItemDeImobilizado and CodigoDeFrota are independent
        /// columns; setting the id fills neither of the texts.
        /// </summary>
        [Column]
        public int? IdItemDeImobilizado { get => _idItemDeImobilizado; set { if (Equals(_idItemDeImobilizado, value)) return; _idItemDeImobilizado = value; NotifyPropertyChanged(nameof(IdItemDeImobilizado)); } }

        [Column]
        public int? IdLote { get => _idLote; set { if (Equals(_idLote, value)) return; _idLote = value; NotifyPropertyChanged(nameof(IdLote)); } }

        [Column]
        public string CodigoDeFrota { get => _codigoDeFrota; set { if (String.Equals(_codigoDeFrota, value, StringComparison.Ordinal)) return; _codigoDeFrota = value; NotifyPropertyChanged(nameof(CodigoDeFrota)); } }

        [Column]
        public string DescricaoDeItemDeImobilizado { get => _descricaoDeItemDeImobilizado; set { if (String.Equals(_descricaoDeItemDeImobilizado, value, StringComparison.Ordinal)) return; _descricaoDeItemDeImobilizado = value; NotifyPropertyChanged(nameof(DescricaoDeItemDeImobilizado)); } }

        [Column]
        public string Especialidade { get => _especialidade; set { if (String.Equals(_especialidade, value, StringComparison.Ordinal)) return; _especialidade = value; NotifyPropertyChanged(nameof(Especialidade)); } }

        /// <summary>
        /// LeituraHorimetro is a non-nullable decimal, so a line with no reading holds 0, which
        /// cannot be told apart from a reading of 0.
        /// </summary>
        [Column]
        public decimal LeituraHorimetro { get => _leituraHorimetro; set { if (_leituraHorimetro == value) return; _leituraHorimetro = value; NotifyPropertyChanged(nameof(LeituraHorimetro)); } }

        [Column]
        public string ClassificacaoContabil { get => _classificacaoContabil; set { if (String.Equals(_classificacaoContabil, value, StringComparison.Ordinal)) return; _classificacaoContabil = value; NotifyPropertyChanged(nameof(ClassificacaoContabil)); } }

        /// <summary>
        /// Month and year are nullable ints with no range check, so a month of 0 or 13 is stored as
        /// given.
        /// </summary>
        [Column]
        public int? MesDeReferencia { get => _mesDeReferencia; set { if (Equals(_mesDeReferencia, value)) return; _mesDeReferencia = value; NotifyPropertyChanged(nameof(MesDeReferencia)); } }

        [Column]
        public int? AnoDeReferencia { get => _anoDeReferencia; set { if (Equals(_anoDeReferencia, value)) return; _anoDeReferencia = value; NotifyPropertyChanged(nameof(AnoDeReferencia)); } }
    }
}
