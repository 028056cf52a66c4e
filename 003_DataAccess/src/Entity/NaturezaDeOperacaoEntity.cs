/*
 * Holds one operation-nature row for LINQ to SQL. Text codes are strings, rates and percentages
 * are nullable decimals, and the switches are plain booleans. Every setter returns early when the
 * new value equals the stored one; otherwise it stores the value and calls NotifyPropertyChanged
 * with the property name, so each real change gives exactly one call. The equality test depends on
 * the type: ordinal for strings, == for ints and booleans, and object.Equals for nullable decimals
 * and the byte array. Only Id and TimeStamp carry extra mapping options.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An operation nature of outgoing invoices: its type, the flags that drive stock, accounting and receivables, and the tax defaults its items start from.
    /// </summary>
    [Table(Name = "NaturezaDeOperacao")]
    public class NaturezaDeOperacaoEntity : BasicEntity
    {
        /// <summary>
        /// There is one backing field per mapped column, and the properties read and write only
        /// these. Nothing here sets a starting value, so a new instance holds the language
        /// defaults: 0, false or null.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private string _nome;
        private string _descricao;
        private int _idTipo;
        private bool _isAtiva;
        private bool _isContabilizavel;
        private bool _isContratoDeVendaObrigatorio;
        private bool _isDevolucao;
        private bool _isHabilitadoParaNFe;
        private bool _isMovimentacaoDeMercadorias;
        private bool _isMovimentacaoDeEstoque;
        private bool _isGerarContasAReceber;
        private string _cfop;
        private string _cEnqIpi;
        private string _cstIcms;
        private string _cstPis;
        private string _cstCofins;
        private string _cstIpi;
        private string _csosn;
        private string _modalidadeBcIcms;
        private string _modalidadeBcIcmsSt;
        private decimal? _percReducaoBcIcms;
        private decimal? _aliquotaIcms;
        private decimal? _aliquotaIcmsSt;
        private decimal? _aliquotaPis;
        private decimal? _aliquotaPisSt;
        private decimal? _aliquotaCofins;
        private decimal? _aliquotaCofinsSt;
        private decimal? _aliquotaIpi;
        private decimal? _percDiferimentoIcms;
        private string _codigoBeneficioFiscalUF;
        private string _informacoesAdicionaisFisco;

        /// <summary>
        /// With IsDbGenerated, LINQ to SQL leaves this column out of the INSERT and writes the
        /// database's value back through this setter after SubmitChanges. Until then a new instance
        /// keeps 0.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id
        {
            get => _id;
            set
            {
                if (_id == value) return;
                _id = value;
                NotifyPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// As the version column, this value is added by LINQ to SQL to the WHERE clause of updates
        /// and deletes. If another writer changed the row after it was loaded, SubmitChanges raises
        /// a change conflict. After a write, the new version is read back into this property.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get => _timeStamp;
            set
            {
                // Arrays are compared by reference here, so a fresh array with identical bytes is
                // treated as a new value and notifies.
                if (Equals(_timeStamp, value)) return;
                _timeStamp = value;
                NotifyPropertyChanged(nameof(TimeStamp));
            }
        }

        [Column]
        public string Nome
        {
            get => _nome;
            set
            {
                // The comparison is ordinal, so changing "Venda" to "venda" counts as a change.
                // Null to empty string also notifies, while null to null returns early.
                if (string.Equals(_nome, value, StringComparison.Ordinal)) return;
                _nome = value;
                NotifyPropertyChanged(nameof(Nome));
            }
        }

        /// <summary>
        /// Descricao is separate from Nome: either may be null, and no uniqueness or length is
        /// checked here.
        /// </summary>
        [Column]
        public string Descricao
        {
            get => _descricao;
            set
            {
                if (string.Equals(_descricao, value, StringComparison.Ordinal)) return;
                _descricao = value;
                NotifyPropertyChanged(nameof(Descricao));
            }
        }

        [Column]
        public int IdTipo
        {
            get => _idTipo;
            set
            {
                // IdTipo is a raw int with no range check, so any value, including 0 or a negative
                // number, is stored and notified.
                if (_idTipo == value) return;
                _idTipo = value;
                NotifyPropertyChanged(nameof(IdTipo));
            }
        }

        /// <summary>
        /// IsAtiva starts false on a new instance, so an entity created in code stays inactive
        /// until this is set to true.
        /// </summary>
        [Column]
        public bool IsAtiva
        {
            get => _isAtiva;
            set
            {
                // A bool setter notifies at most once per flip: setting true twice in a row
                // notifies only the first time.
                if (_isAtiva == value) return;
                _isAtiva = value;
                NotifyPropertyChanged(nameof(IsAtiva));
            }
        }

        [Column]
        public bool IsContabilizavel
        {
            get => _isContabilizavel;
            set
            {
                if (_isContabilizavel == value) return;
                _isContabilizavel = value;
                NotifyPropertyChanged(nameof(IsContabilizavel));
            }
        }

        /// <summary>
        /// The entity only stores this flag; nothing in this class reads or checks it.
        /// </summary>
        [Column]
        public bool IsContratoDeVendaObrigatorio
        {
            get => _isContratoDeVendaObrigatorio;
            set
            {
                if (_isContratoDeVendaObrigatorio == value) return;
                _isContratoDeVendaObrigatorio = value;
                NotifyPropertyChanged(nameof(IsContratoDeVendaObrigatorio));
            }
        }

        [Column]
        public bool IsDevolucao
        {
            get => _isDevolucao;
            set
            {
                if (_isDevolucao == value) return;
                _isDevolucao = value;
                NotifyPropertyChanged(nameof(IsDevolucao));
            }
        }

        [Column]
        public bool IsHabilitadoParaNFe
        {
            get => _isHabilitadoParaNFe;
            set
            {
                if (_isHabilitadoParaNFe == value) return;
                _isHabilitadoParaNFe = value;
                NotifyPropertyChanged(nameof(IsHabilitadoParaNFe));
            }
        }

        [Column]
        public bool IsMovimentacaoDeMercadorias
        {
            get => _isMovimentacaoDeMercadorias;
            set
            {
                if (_isMovimentacaoDeMercadorias == value) return;
                _isMovimentacaoDeMercadorias = value;
                NotifyPropertyChanged(nameof(IsMovimentacaoDeMercadorias));
            }
        }

        /// <summary>
        /// This flag is independent of IsMovimentacaoDeMercadorias. The class keeps no rule linking
        /// the two, so any of the four combinations can be saved.
        /// </summary>
        [Column]
        public bool IsMovimentacaoDeEstoque
        {
            get => _isMovimentacaoDeEstoque;
            set
            {
                if (_isMovimentacaoDeEstoque == value) return;
                _isMovimentacaoDeEstoque = value;
                NotifyPropertyChanged(nameof(IsMovimentacaoDeEstoque));
            }
        }

        [Column]
        public bool IsGerarContasAReceber
        {
            get => _isGerarContasAReceber;
            set
            {
                if (_isGerarContasAReceber == value) return;
                _isGerarContasAReceber = value;
                NotifyPropertyChanged(nameof(IsGerarContasAReceber));
            }
        }

        /// <summary>
        /// Cfop is stored as text, so leading zeros or punctuation survive exactly as entered, and
        /// no format check is made here.
        /// </summary>
        [Column]
        public string Cfop
        {
            get => _cfop;
            set
            {
                if (string.Equals(_cfop, value, StringComparison.Ordinal)) return;
                _cfop = value;
                NotifyPropertyChanged(nameof(Cfop));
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

        [Column]
        public string CstIcms
        {
            get => _cstIcms;
            set
            {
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
        /// Csosn and CstIcms are separate columns; nothing here keeps them mutually exclusive or
        /// fills one from the other.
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

        /// <summary>
        /// ModalidadeBcIcms is kept as a string rather than a number, so "0" and "00" are distinct
        /// values both for the equality test and in storage.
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

        /// <summary>
        /// This value is nullable, so null (no value) is distinct from 0, and setting 0 over null
        /// notifies.
        /// </summary>
        [Column]
        public decimal? PercReducaoBcIcms
        {
            get => _percReducaoBcIcms;
            set
            {
                // object.Equals boxes both values and compares decimals by value, ignoring scale.
                // With 12.0 stored, assigning 12.00 returns early, and the field keeps 12.0 with
                // its original scale.
                if (Equals(_percReducaoBcIcms, value)) return;
                _percReducaoBcIcms = value;
                NotifyPropertyChanged(nameof(PercReducaoBcIcms));
            }
        }

        /// <summary>
        /// No range check is made: 18, 0.18 or -1 is stored as given, and nothing here fixes
        /// whether a rate is written as a percentage or a fraction.
        /// </summary>
        [Column]
        public decimal? AliquotaIcms
        {
            get => _aliquotaIcms;
            set
            {
                if (Equals(_aliquotaIcms, value)) return;
                _aliquotaIcms = value;
                NotifyPropertyChanged(nameof(AliquotaIcms));
            }
        }

        [Column]
        public decimal? AliquotaIcmsSt
        {
            get => _aliquotaIcmsSt;
            set
            {
                if (Equals(_aliquotaIcmsSt, value)) return;
                _aliquotaIcmsSt = value;
                NotifyPropertyChanged(nameof(AliquotaIcmsSt));
            }
        }

        [Column]
        public decimal? AliquotaPis
        {
            get => _aliquotaPis;
            set
            {
                if (Equals(_aliquotaPis, value)) return;
                _aliquotaPis = value;
                NotifyPropertyChanged(nameof(AliquotaPis));
            }
        }

        /// <summary>
        /// Each ST rate has its own column beside the normal rate; setting one never touches its
        /// pair.
        /// </summary>
        [Column]
        public decimal? AliquotaPisSt
        {
            get => _aliquotaPisSt;
            set
            {
                if (Equals(_aliquotaPisSt, value)) return;
                _aliquotaPisSt = value;
                NotifyPropertyChanged(nameof(AliquotaPisSt));
            }
        }

        [Column]
        public decimal? AliquotaCofins
        {
            get => _aliquotaCofins;
            set
            {
                if (Equals(_aliquotaCofins, value)) return;
                _aliquotaCofins = value;
                NotifyPropertyChanged(nameof(AliquotaCofins));
            }
        }

        [Column]
        public decimal? AliquotaCofinsSt
        {
            get => _aliquotaCofinsSt;
            set
            {
                if (Equals(_aliquotaCofinsSt, value)) return;
                _aliquotaCofinsSt = value;
                NotifyPropertyChanged(nameof(AliquotaCofinsSt));
            }
        }

        [Column]
        public decimal? AliquotaIpi
        {
            get => _aliquotaIpi;
            set
            {
                if (Equals(_aliquotaIpi, value)) return;
                _aliquotaIpi = value;
                NotifyPropertyChanged(nameof(AliquotaIpi));
            }
        }

        /// <summary>
        /// No link to AliquotaIcms is kept, so changing one never updates or validates the other.
        /// </summary>
        [Column]
        public decimal? PercDiferimentoIcms
        {
            get => _percDiferimentoIcms;
            set
            {
                if (Equals(_percDiferimentoIcms, value)) return;
                _percDiferimentoIcms = value;
                NotifyPropertyChanged(nameof(PercDiferimentoIcms));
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
        /// No length check happens here; any limit comes from the database column when
        /// SubmitChanges writes the row.
        /// </summary>
        [Column]
        public string InformacoesAdicionaisFisco
        {
            get => _informacoesAdicionaisFisco;
            set
            {
                if (string.Equals(_informacoesAdicionaisFisco, value, StringComparison.Ordinal)) return;
                _informacoesAdicionaisFisco = value;
                NotifyPropertyChanged(nameof(InformacoesAdicionaisFisco));
            }
        }
    }
}
