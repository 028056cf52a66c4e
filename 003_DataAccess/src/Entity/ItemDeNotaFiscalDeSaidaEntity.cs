/*
 * Maps one row of the ItemDeNotaFiscalDeSaida table to a LINQ to SQL entity, with one mapped
 * property per column, each backed by a private field. Every setter compares the new value with
 * the stored one, and only when they differ does it store the value and call NotifyPropertyChanged
 * from BasicEntity. Id is filled by the database, and TimeStamp holds the row version that LINQ to
 * SQL checks on update and delete. BOChanged is the only behaviour beyond storage: it copies
 * IdNota from the sender of a PropertyChanged event into this row.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An item of an outgoing invoice: product, quantity and values, the taxes of the item and the accounts, cost centres and business units it is posted to.
    /// </summary>
    [Table(Name = "ItemDeNotaFiscalDeSaida")]
    public class ItemDeNotaFiscalDeSaidaEntity : BasicEntity
    {
        /// <summary>
        /// Backing fields start at their type default (0, null or false). A new item therefore has
        /// IdNota 0, every amount 0 and every nullable key null until a setter or BOChanged fills
        /// them.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        /// <summary>
        /// Non-nullable parent key. It stays 0 on a new item until it is assigned or copied in by
        /// BOChanged.
        /// </summary>
        private int _idNota;
        /// <summary>
        /// Nullable keys use null for "no linked row". The setters treat null and 0 as different
        /// values.
        /// </summary>
        private int? _idItem;
        private int? _idUnidadeDeMedida;
        private int? _idLocalDeArmazenagem;
        private int? _idLote;
        private int? _idRomaneio;
        private int? _idImovelRural;
        private int? _idContratoDeServicos;
        private int? _cfopSaida;
        private string _especificacoes;
        private string _informacoesAdicionais;
        /// <summary>
        /// Amounts and tax figures are decimal, so comparisons in the setters are exact, with no
        /// binary floating-point rounding.
        /// </summary>
        private decimal _quantidade;
        private decimal _valorUnitario;
        private decimal _valorTotal;
        private decimal _valorDesconto;
        private decimal _valorFrete;
        private decimal _valorSeguro;
        private decimal _valorOutrasDespesas;
        private decimal _valorAcrescimosEDescontos;
        private decimal _valorLiquido;
        private int? _idContaDebito;
        private int? _idContaDeReceita;
        private int? _idCentroDeCusto;
        private int? _idCentroDeCustoDebito;
        private int? _idUnidadeDeNegocio;
        private int? _idUnidadeDeNegocioDebito;
        private bool _isIsentoDeRetencoes;
        /// <summary>
        /// Codes are kept as text and compared ordinally, so "01" and "1", or "a" and "A", are
        /// different values.
        /// </summary>
        private string _cstIcms;
        private string _cstPis;
        private string _cstCofins;
        private string _cstIpi;
        private string _csosn;
        private string _cEnqIpi;
        private string _modalidadeBcIcms;
        private string _modalidadeBcIcmsSt;
        private string _motivoDesoneracaoIcms;
        private string _codigoBeneficioFiscalUF;
        private decimal _percReducaoBcIcms;
        private decimal _percDiferimentoIcms;
        private decimal _valorBcIcms;
        private decimal _valorBcIcmsSt;
        private decimal _valorBcIcmsUfDestino;
        private decimal _valorBcIcmsDesonerado;
        private decimal _valorBcPis;
        private decimal _valorBcPisSt;
        private decimal _valorBcCofins;
        private decimal _valorBcCofinsSt;
        private decimal _aliquotaIcms;
        private decimal _aliquotaIcmsSt;
        private decimal _aliquotaIcmsUfDestino;
        private decimal _aliquotaIcmsInterestadual;
        private decimal _aliquotaIcmsDesonerado;
        private decimal _aliquotaPis;
        private decimal _aliquotaPisSt;
        private decimal _aliquotaCofins;
        private decimal _aliquotaCofinsSt;
        private decimal _aliquotaIpi;
        private decimal _valorIcms;
        private decimal _valorIcmsSt;
        private decimal _valorIcmsUfDestino;
        private decimal _valorIcmsDesonerado;
        private decimal _valorIpi;
        private decimal _valorPis;
        private decimal _valorPisSt;
        private decimal _valorCofins;
        private decimal _valorCofinsSt;
        /// <summary>
        /// This group is nullable, unlike the other tax figures, so an unfilled value stays null
        /// instead of reading as 0.
        /// </summary>
        private int? _idCstIS;
        private int? _idClassTribIS;
        private decimal? _valorBcIs;
        private decimal? _aliquotaIs;
        private decimal? _aliquotaIsEspecifica;
        private string _uTribIs;
        private decimal? _quantidadeTributavelIs;
        private decimal? _valorIs;

        /// <summary>
        /// Key generated by the database: LINQ to SQL leaves it out of the INSERT and assigns the
        /// generated value back to this property after SubmitChanges.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id
        {
            get => _id;
            set
            {
                // Same-value guard. Re-assigning the current value returns before both the store
                // and the notification, so no PropertyChanged is raised.
                if (_id == value) return;
                _id = value;
                // nameof ties the reported name to the property, so renaming the property also
                // changes the name listeners receive.
                NotifyPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Row version column. LINQ to SQL adds it to the WHERE clause of updates and deletes and
        /// reads the new value back after submit. If the stored version differs, the row changed
        /// since it was loaded and SubmitChanges raises a ChangeConflictException.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get => _timeStamp;
            set
            {
                // Equals on two byte arrays compares references, not contents. A fresh array with
                // the same bytes is still stored and notified, while two nulls count as equal.
                if (Equals(_timeStamp, value)) return;
                _timeStamp = value;
                NotifyPropertyChanged(nameof(TimeStamp));
            }
        }

        /// <summary>
        /// Foreign key to the parent invoice. BOChanged below can fill it from the sender of a
        /// PropertyChanged event.
        /// </summary>
        [Column]
        public int IdNota
        {
            get => _idNota;
            set
            {
                // Plain int comparison: assigning 0 to a new item, which is already 0, raises
                // nothing.
                if (_idNota == value) return;
                _idNota = value;
                NotifyPropertyChanged(nameof(IdNota));
            }
        }

        [Column]
        public int? IdItem
        {
            get => _idItem;
            set
            {
                // Equals(object, object) boxes both sides. Null against null returns early, null
                // against 0 counts as a change, and 5 against 5 compares by value.
                if (Equals(_idItem, value)) return;
                _idItem = value;
                NotifyPropertyChanged(nameof(IdItem));
            }
        }

        /// <summary>
        /// This key and the ones down to IdContratoDeServicos are independent and optional. No
        /// setter checks one against another.
        /// </summary>
        [Column]
        public int? IdUnidadeDeMedida
        {
            get => _idUnidadeDeMedida;
            set
            {
                if (Equals(_idUnidadeDeMedida, value)) return;
                _idUnidadeDeMedida = value;
                NotifyPropertyChanged(nameof(IdUnidadeDeMedida));
            }
        }

        [Column]
        public int? IdLocalDeArmazenagem
        {
            get => _idLocalDeArmazenagem;
            set
            {
                if (Equals(_idLocalDeArmazenagem, value)) return;
                _idLocalDeArmazenagem = value;
                NotifyPropertyChanged(nameof(IdLocalDeArmazenagem));
            }
        }

        [Column]
        public int? IdLote
        {
            get => _idLote;
            set
            {
                if (Equals(_idLote, value)) return;
                _idLote = value;
                NotifyPropertyChanged(nameof(IdLote));
            }
        }

        [Column]
        public int? IdRomaneio
        {
            get => _idRomaneio;
            set
            {
                if (Equals(_idRomaneio, value)) return;
                _idRomaneio = value;
                NotifyPropertyChanged(nameof(IdRomaneio));
            }
        }

        [Column]
        public int? IdImovelRural
        {
            get => _idImovelRural;
            set
            {
                if (Equals(_idImovelRural, value)) return;
                _idImovelRural = value;
                NotifyPropertyChanged(nameof(IdImovelRural));
            }
        }

        [Column]
        public int? IdContratoDeServicos
        {
            get => _idContratoDeServicos;
            set
            {
                if (Equals(_idContratoDeServicos, value)) return;
                _idContratoDeServicos = value;
                NotifyPropertyChanged(nameof(IdContratoDeServicos));
            }
        }

        /// <summary>
        /// Same nullable rule as the keys above: 7 replacing null notifies, and null replacing null
        /// does not.
        /// </summary>
        [Column]
        public int? CfopSaida
        {
            get => _cfopSaida;
            set
            {
                if (Equals(_cfopSaida, value)) return;
                _cfopSaida = value;
                NotifyPropertyChanged(nameof(CfopSaida));
            }
        }

        [Column]
        public string Especificacoes
        {
            get => _especificacoes;
            set
            {
                // Ordinal comparison is exact and case-sensitive. "Caixa" against "caixa" is a
                // change, and so is null against "", because string.Equals treats them as
                // different.
                if (string.Equals(_especificacoes, value, StringComparison.Ordinal)) return;
                _especificacoes = value;
                NotifyPropertyChanged(nameof(Especificacoes));
            }
        }

        [Column]
        public string InformacoesAdicionais
        {
            get => _informacoesAdicionais;
            set
            {
                // No length or content check is made here, so any string, including empty, is
                // stored as given.
                if (string.Equals(_informacoesAdicionais, value, StringComparison.Ordinal)) return;
                _informacoesAdicionais = value;
                NotifyPropertyChanged(nameof(InformacoesAdicionais));
            }
        }

        [Column]
        public decimal Quantidade
        {
            get => _quantidade;
            set
            {
                // decimal == compares numeric value and ignores scale. 1.0m and 1.00m are equal,
                // so a change of decimal places alone is not stored and the old scale stays.
                if (_quantidade == value) return;
                _quantidade = value;
                NotifyPropertyChanged(nameof(Quantidade));
            }
        }

        [Column]
        public decimal ValorUnitario
        {
            get => _valorUnitario;
            set
            {
                if (_valorUnitario == value) return;
                _valorUnitario = value;
                NotifyPropertyChanged(nameof(ValorUnitario));
            }
        }

        /// <summary>
        /// Stored as given. Nothing in this class derives it from Quantidade and ValorUnitario, so
        /// setting Quantidade 3 and ValorUnitario 10 leaves it at whatever it held, not 30.
        /// </summary>
        [Column]
        public decimal ValorTotal
        {
            get => _valorTotal;
            set
            {
                if (_valorTotal == value) return;
                _valorTotal = value;
                NotifyPropertyChanged(nameof(ValorTotal));
            }
        }

        /// <summary>
        /// No sign or range check: a negative or oversized value is stored like any other.
        /// </summary>
        [Column]
        public decimal ValorDesconto
        {
            get => _valorDesconto;
            set
            {
                if (_valorDesconto == value) return;
                _valorDesconto = value;
                NotifyPropertyChanged(nameof(ValorDesconto));
            }
        }

        [Column]
        public decimal ValorFrete
        {
            get => _valorFrete;
            set
            {
                if (_valorFrete == value) return;
                _valorFrete = value;
                NotifyPropertyChanged(nameof(ValorFrete));
            }
        }

        [Column]
        public decimal ValorSeguro
        {
            get => _valorSeguro;
            set
            {
                if (_valorSeguro == value) return;
                _valorSeguro = value;
                NotifyPropertyChanged(nameof(ValorSeguro));
            }
        }

        [Column]
        public decimal ValorOutrasDespesas
        {
            get => _valorOutrasDespesas;
            set
            {
                if (_valorOutrasDespesas == value) return;
                _valorOutrasDespesas = value;
                NotifyPropertyChanged(nameof(ValorOutrasDespesas));
            }
        }

        /// <summary>
        /// Stored independently of ValorDesconto and the other amounts; changing them does not
        /// touch this value.
        /// </summary>
        [Column]
        public decimal ValorAcrescimosEDescontos
        {
            get => _valorAcrescimosEDescontos;
            set
            {
                if (_valorAcrescimosEDescontos == value) return;
                _valorAcrescimosEDescontos = value;
                NotifyPropertyChanged(nameof(ValorAcrescimosEDescontos));
            }
        }

        /// <summary>
        /// Also stored as given rather than computed. No setter here updates it when ValorTotal,
        /// ValorDesconto, ValorFrete, ValorSeguro or ValorOutrasDespesas change.
        /// </summary>
        [Column]
        public decimal ValorLiquido
        {
            get => _valorLiquido;
            set
            {
                if (_valorLiquido == value) return;
                _valorLiquido = value;
                NotifyPropertyChanged(nameof(ValorLiquido));
            }
        }

        /// <summary>
        /// Posting targets. Each account, cost centre and business unit key, and each Debito
        /// variant, is a separate nullable column, and no setter checks that a plain key and its
        /// Debito partner are filled together.
        /// </summary>
        [Column]
        public int? IdContaDebito
        {
            get => _idContaDebito;
            set
            {
                if (Equals(_idContaDebito, value)) return;
                _idContaDebito = value;
                NotifyPropertyChanged(nameof(IdContaDebito));
            }
        }

        [Column]
        public int? IdContaDeReceita
        {
            get => _idContaDeReceita;
            set
            {
                if (Equals(_idContaDeReceita, value)) return;
                _idContaDeReceita = value;
                NotifyPropertyChanged(nameof(IdContaDeReceita));
            }
        }

        [Column]
        public int? IdCentroDeCusto
        {
            get => _idCentroDeCusto;
            set
            {
                if (Equals(_idCentroDeCusto, value)) return;
                _idCentroDeCusto = value;
                NotifyPropertyChanged(nameof(IdCentroDeCusto));
            }
        }

        [Column]
        public int? IdCentroDeCustoDebito
        {
            get => _idCentroDeCustoDebito;
            set
            {
                if (Equals(_idCentroDeCustoDebito, value)) return;
                _idCentroDeCustoDebito = value;
                NotifyPropertyChanged(nameof(IdCentroDeCustoDebito));
            }
        }

        [Column]
        public int? IdUnidadeDeNegocio
        {
            get => _idUnidadeDeNegocio;
            set
            {
                if (Equals(_idUnidadeDeNegocio, value)) return;
                _idUnidadeDeNegocio = value;
                NotifyPropertyChanged(nameof(IdUnidadeDeNegocio));
            }
        }

        [Column]
        public int? IdUnidadeDeNegocioDebito
        {
            get => _idUnidadeDeNegocioDebito;
            set
            {
                if (Equals(_idUnidadeDeNegocioDebito, value)) return;
                _idUnidadeDeNegocioDebito = value;
                NotifyPropertyChanged(nameof(IdUnidadeDeNegocioDebito));
            }
        }

        [Column]
        public bool IsIsentoDeRetencoes
        {
            get => _isIsentoDeRetencoes;
            set
            {
                // bool comparison. Assigning false to a new item, which already reads false,
                // raises nothing.
                if (_isIsentoDeRetencoes == value) return;
                _isIsentoDeRetencoes = value;
                NotifyPropertyChanged(nameof(IsIsentoDeRetencoes));
            }
        }

        [Column]
        public string CstIcms
        {
            get => _cstIcms;
            set
            {
                // The code text is not validated for length or content. Any string, including null
                // or empty, is stored as given.
                if (string.Equals(_cstIcms, value, StringComparison.Ordinal)) return;
                _cstIcms = value;
                NotifyPropertyChanged(nameof(CstIcms));
            }
        }

        [Column]
        public string CstPis
        {
            get => _cstPis;
            set
            {
                if (string.Equals(_cstPis, value, StringComparison.Ordinal)) return;
                _cstPis = value;
                NotifyPropertyChanged(nameof(CstPis));
            }
        }

        [Column]
        public string CstCofins
        {
            get => _cstCofins;
            set
            {
                if (string.Equals(_cstCofins, value, StringComparison.Ordinal)) return;
                _cstCofins = value;
                NotifyPropertyChanged(nameof(CstCofins));
            }
        }

        [Column]
        public string CstIpi
        {
            get => _cstIpi;
            set
            {
                if (string.Equals(_cstIpi, value, StringComparison.Ordinal)) return;
                _cstIpi = value;
                NotifyPropertyChanged(nameof(CstIpi));
            }
        }

        /// <summary>
        /// Stored alongside CstIcms with no check between the two; both can be filled, or neither.
        /// </summary>
        [Column]
        public string Csosn
        {
            get => _csosn;
            set
            {
                if (string.Equals(_csosn, value, StringComparison.Ordinal)) return;
                _csosn = value;
                NotifyPropertyChanged(nameof(Csosn));
            }
        }

        [Column]
        public string CEnqIpi
        {
            get => _cEnqIpi;
            set
            {
                if (string.Equals(_cEnqIpi, value, StringComparison.Ordinal)) return;
                _cEnqIpi = value;
                NotifyPropertyChanged(nameof(CEnqIpi));
            }
        }

        /// <summary>
        /// Kept as text rather than a number, so "0" and "00" are different values for the ordinal
        /// check.
        /// </summary>
        [Column]
        public string ModalidadeBcIcms
        {
            get => _modalidadeBcIcms;
            set
            {
                if (string.Equals(_modalidadeBcIcms, value, StringComparison.Ordinal)) return;
                _modalidadeBcIcms = value;
                NotifyPropertyChanged(nameof(ModalidadeBcIcms));
            }
        }

        [Column]
        public string ModalidadeBcIcmsSt
        {
            get => _modalidadeBcIcmsSt;
            set
            {
                if (string.Equals(_modalidadeBcIcmsSt, value, StringComparison.Ordinal)) return;
                _modalidadeBcIcmsSt = value;
                NotifyPropertyChanged(nameof(ModalidadeBcIcmsSt));
            }
        }

        [Column]
        public string MotivoDesoneracaoIcms
        {
            get => _motivoDesoneracaoIcms;
            set
            {
                if (string.Equals(_motivoDesoneracaoIcms, value, StringComparison.Ordinal)) return;
                _motivoDesoneracaoIcms = value;
                NotifyPropertyChanged(nameof(MotivoDesoneracaoIcms));
            }
        }

        [Column]
        public string CodigoBeneficioFiscalUF
        {
            get => _codigoBeneficioFiscalUF;
            set
            {
                if (string.Equals(_codigoBeneficioFiscalUF, value, StringComparison.Ordinal)) return;
                _codigoBeneficioFiscalUF = value;
                NotifyPropertyChanged(nameof(CodigoBeneficioFiscalUF));
            }
        }

        /// <summary>
        /// Percentages are stored as given with no range check, so the class does not fix whether
        /// ten percent is held as 10 or 0.10.
        /// </summary>
        [Column]
        public decimal PercReducaoBcIcms
        {
            get => _percReducaoBcIcms;
            set
            {
                if (_percReducaoBcIcms == value) return;
                _percReducaoBcIcms = value;
                NotifyPropertyChanged(nameof(PercReducaoBcIcms));
            }
        }

        [Column]
        public decimal PercDiferimentoIcms
        {
            get => _percDiferimentoIcms;
            set
            {
                if (_percDiferimentoIcms == value) return;
                _percDiferimentoIcms = value;
                NotifyPropertyChanged(nameof(PercDiferimentoIcms));
            }
        }

        /// <summary>
        /// Base values are separate columns. The class does not compute any of them from
        /// Quantidade, ValorTotal or PercReducaoBcIcms.
        /// </summary>
        [Column]
        public decimal ValorBcIcms
        {
            get => _valorBcIcms;
            set
            {
                if (_valorBcIcms == value) return;
                _valorBcIcms = value;
                NotifyPropertyChanged(nameof(ValorBcIcms));
            }
        }

        [Column]
        public decimal ValorBcIcmsSt
        {
            get => _valorBcIcmsSt;
            set
            {
                if (_valorBcIcmsSt == value) return;
                _valorBcIcmsSt = value;
                NotifyPropertyChanged(nameof(ValorBcIcmsSt));
            }
        }

        [Column]
        public decimal ValorBcIcmsUfDestino
        {
            get => _valorBcIcmsUfDestino;
            set
            {
                if (_valorBcIcmsUfDestino == value) return;
                _valorBcIcmsUfDestino = value;
                NotifyPropertyChanged(nameof(ValorBcIcmsUfDestino));
            }
        }

        [Column]
        public decimal ValorBcIcmsDesonerado
        {
            get => _valorBcIcmsDesonerado;
            set
            {
                if (_valorBcIcmsDesonerado == value) return;
                _valorBcIcmsDesonerado = value;
                NotifyPropertyChanged(nameof(ValorBcIcmsDesonerado));
            }
        }

        [Column]
        public decimal ValorBcPis
        {
            get => _valorBcPis;
            set
            {
                if (_valorBcPis == value) return;
                _valorBcPis = value;
                NotifyPropertyChanged(nameof(ValorBcPis));
            }
        }

        [Column]
        public decimal ValorBcPisSt
        {
            get => _valorBcPisSt;
            set
            {
                if (_valorBcPisSt == value) return;
                _valorBcPisSt = value;
                NotifyPropertyChanged(nameof(ValorBcPisSt));
            }
        }

        [Column]
        public decimal ValorBcCofins
        {
            get => _valorBcCofins;
            set
            {
                if (_valorBcCofins == value) return;
                _valorBcCofins = value;
                NotifyPropertyChanged(nameof(ValorBcCofins));
            }
        }

        [Column]
        public decimal ValorBcCofinsSt
        {
            get => _valorBcCofinsSt;
            set
            {
                if (_valorBcCofinsSt == value) return;
                _valorBcCofinsSt = value;
                NotifyPropertyChanged(nameof(ValorBcCofinsSt));
            }
        }

        /// <summary>
        /// Rates are stored independently of their bases. Setting AliquotaIcms does not recompute
        /// ValorIcms.
        /// </summary>
        [Column]
        public decimal AliquotaIcms
        {
            get => _aliquotaIcms;
            set
            {
                if (_aliquotaIcms == value) return;
                _aliquotaIcms = value;
                NotifyPropertyChanged(nameof(AliquotaIcms));
            }
        }

        [Column]
        public decimal AliquotaIcmsSt
        {
            get => _aliquotaIcmsSt;
            set
            {
                if (_aliquotaIcmsSt == value) return;
                _aliquotaIcmsSt = value;
                NotifyPropertyChanged(nameof(AliquotaIcmsSt));
            }
        }

        [Column]
        public decimal AliquotaIcmsUfDestino
        {
            get => _aliquotaIcmsUfDestino;
            set
            {
                if (_aliquotaIcmsUfDestino == value) return;
                _aliquotaIcmsUfDestino = value;
                NotifyPropertyChanged(nameof(AliquotaIcmsUfDestino));
            }
        }

        /// <summary>
        /// Kept beside AliquotaIcmsUfDestino as its own column; neither setter reads the other.
        /// </summary>
        [Column]
        public decimal AliquotaIcmsInterestadual
        {
            get => _aliquotaIcmsInterestadual;
            set
            {
                if (_aliquotaIcmsInterestadual == value) return;
                _aliquotaIcmsInterestadual = value;
                NotifyPropertyChanged(nameof(AliquotaIcmsInterestadual));
            }
        }

        [Column]
        public decimal AliquotaIcmsDesonerado
        {
            get => _aliquotaIcmsDesonerado;
            set
            {
                if (_aliquotaIcmsDesonerado == value) return;
                _aliquotaIcmsDesonerado = value;
                NotifyPropertyChanged(nameof(AliquotaIcmsDesonerado));
            }
        }

        [Column]
        public decimal AliquotaPis
        {
            get => _aliquotaPis;
            set
            {
                if (_aliquotaPis == value) return;
                _aliquotaPis = value;
                NotifyPropertyChanged(nameof(AliquotaPis));
            }
        }

        [Column]
        public decimal AliquotaPisSt
        {
            get => _aliquotaPisSt;
            set
            {
                if (_aliquotaPisSt == value) return;
                _aliquotaPisSt = value;
                NotifyPropertyChanged(nameof(AliquotaPisSt));
            }
        }

        [Column]
        public decimal AliquotaCofins
        {
            get => _aliquotaCofins;
            set
            {
                if (_aliquotaCofins == value) return;
                _aliquotaCofins = value;
                NotifyPropertyChanged(nameof(AliquotaCofins));
            }
        }

        [Column]
        public decimal AliquotaCofinsSt
        {
            get => _aliquotaCofinsSt;
            set
            {
                if (_aliquotaCofinsSt == value) return;
                _aliquotaCofinsSt = value;
                NotifyPropertyChanged(nameof(AliquotaCofinsSt));
            }
        }

        [Column]
        public decimal AliquotaIpi
        {
            get => _aliquotaIpi;
            set
            {
                if (_aliquotaIpi == value) return;
                _aliquotaIpi = value;
                NotifyPropertyChanged(nameof(AliquotaIpi));
            }
        }

        /// <summary>
        /// Tax value stored as supplied. For example, ValorBcIcms 100 and AliquotaIcms 18 do not
        /// make this 18 unless a caller sets it.
        /// </summary>
        [Column]
        public decimal ValorIcms
        {
            get => _valorIcms;
            set
            {
                if (_valorIcms == value) return;
                _valorIcms = value;
                NotifyPropertyChanged(nameof(ValorIcms));
            }
        }

        [Column]
        public decimal ValorIcmsSt
        {
            get => _valorIcmsSt;
            set
            {
                if (_valorIcmsSt == value) return;
                _valorIcmsSt = value;
                NotifyPropertyChanged(nameof(ValorIcmsSt));
            }
        }

        [Column]
        public decimal ValorIcmsUfDestino
        {
            get => _valorIcmsUfDestino;
            set
            {
                if (_valorIcmsUfDestino == value) return;
                _valorIcmsUfDestino = value;
                NotifyPropertyChanged(nameof(ValorIcmsUfDestino));
            }
        }

        [Column]
        public decimal ValorIcmsDesonerado
        {
            get => _valorIcmsDesonerado;
            set
            {
                if (_valorIcmsDesonerado == value) return;
                _valorIcmsDesonerado = value;
                NotifyPropertyChanged(nameof(ValorIcmsDesonerado));
            }
        }

        /// <summary>
        /// Same pattern: an exact decimal compare, then store and notify.
        /// </summary>
        [Column]
        public decimal ValorIpi
        {
            get => _valorIpi;
            set
            {
                if (_valorIpi == value) return;
                _valorIpi = value;
                NotifyPropertyChanged(nameof(ValorIpi));
            }
        }

        [Column]
        public decimal ValorPis
        {
            get => _valorPis;
            set
            {
                if (_valorPis == value) return;
                _valorPis = value;
                NotifyPropertyChanged(nameof(ValorPis));
            }
        }

        [Column]
        public decimal ValorPisSt
        {
            get => _valorPisSt;
            set
            {
                if (_valorPisSt == value) return;
                _valorPisSt = value;
                NotifyPropertyChanged(nameof(ValorPisSt));
            }
        }

        [Column]
        public decimal ValorCofins
        {
            get => _valorCofins;
            set
            {
                if (_valorCofins == value) return;
                _valorCofins = value;
                NotifyPropertyChanged(nameof(ValorCofins));
            }
        }

        [Column]
        public decimal ValorCofinsSt
        {
            get => _valorCofinsSt;
            set
            {
                if (_valorCofinsSt == value) return;
                _valorCofinsSt = value;
                NotifyPropertyChanged(nameof(ValorCofinsSt));
            }
        }

        /// <summary>
        /// Nullable key compared with Equals, so null against 0 notifies.
        /// </summary>
        [Column]
        public int? IdCstIS
        {
            get => _idCstIS;
            set
            {
                if (Equals(_idCstIS, value)) return;
                _idCstIS = value;
                NotifyPropertyChanged(nameof(IdCstIS));
            }
        }

        [Column]
        public int? IdClassTribIS
        {
            get => _idClassTribIS;
            set
            {
                if (Equals(_idClassTribIS, value)) return;
                _idClassTribIS = value;
                NotifyPropertyChanged(nameof(IdClassTribIS));
            }
        }

        /// <summary>
        /// Equals on decimal? unboxes and compares by value. 1.0m against 1.00m returns early,
        /// while null against 0m is a change that notifies.
        /// </summary>
        [Column]
        public decimal? ValorBcIs
        {
            get => _valorBcIs;
            set
            {
                if (Equals(_valorBcIs, value)) return;
                _valorBcIs = value;
                NotifyPropertyChanged(nameof(ValorBcIs));
            }
        }

        [Column]
        public decimal? AliquotaIs
        {
            get => _aliquotaIs;
            set
            {
                if (Equals(_aliquotaIs, value)) return;
                _aliquotaIs = value;
                NotifyPropertyChanged(nameof(AliquotaIs));
            }
        }

        [Column]
        public decimal? AliquotaIsEspecifica
        {
            get => _aliquotaIsEspecifica;
            set
            {
                if (Equals(_aliquotaIsEspecifica, value)) return;
                _aliquotaIsEspecifica = value;
                NotifyPropertyChanged(nameof(AliquotaIsEspecifica));
            }
        }

        /// <summary>
        /// Ordinal compare, like the other text columns: a change of case alone is stored and
        /// notified.
        /// </summary>
        [Column]
        public string UTribIs
        {
            get => _uTribIs;
            set
            {
                if (string.Equals(_uTribIs, value, StringComparison.Ordinal)) return;
                _uTribIs = value;
                NotifyPropertyChanged(nameof(UTribIs));
            }
        }

        /// <summary>
        /// Nullable quantity. Null, meaning unset, and 0 are distinct, and moving between them
        /// notifies.
        /// </summary>
        [Column]
        public decimal? QuantidadeTributavelIs
        {
            get => _quantidadeTributavelIs;
            set
            {
                if (Equals(_quantidadeTributavelIs, value)) return;
                _quantidadeTributavelIs = value;
                NotifyPropertyChanged(nameof(QuantidadeTributavelIs));
            }
        }

        [Column]
        public decimal? ValorIs
        {
            get => _valorIs;
            set
            {
                if (Equals(_valorIs, value)) return;
                _valorIs = value;
                NotifyPropertyChanged(nameof(ValorIs));
            }
        }

        /// <summary>
        /// Subscribed to the business object's PropertyChanged: when the parent key reaches the
        /// business object (a new parent gets its Id at submit), it is copied here before this
        /// row is inserted. A sender without the property is ignored.
        /// </summary>
        public void BOChanged(object sender, PropertyChangedEventArgs e)
        {
            // Filters the event. Any other property name, including null or empty, leaves this row
            // untouched.
            if (e.PropertyName != nameof(IdNota))
                return;

            // Every failure of the read below is swallowed. A null sender, a missing property, a
            // null value or a boxed type other than int all leave IdNota as it was.
            try
            {
                // Reads the value by reflection, so any sender type with a public IdNota works.
                // The result is unboxed to int, and the assignment goes through the IdNota setter,
                // which notifies only when the key actually changes.
                IdNota = (int)sender.GetType().GetProperty(nameof(IdNota)).GetValue(sender, null);
            }
            catch { }
        }
    }
}
