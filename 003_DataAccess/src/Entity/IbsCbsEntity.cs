/*
 * Maps one row of IBS and CBS figures attached to a record elsewhere, named by the Origem text and
 * the IdOrigem key. Codes are held as nullable keys and amounts as nullable decimals, in UF, Mun
 * and CBS groups plus the CredPres, Monofasia, TransfCred, ZFM and Reg sets, with a few text
 * fields. Each setter returns early when the value is unchanged and otherwise raises
 * NotifyPropertyChanged. BOChanged is subscribed to another object's PropertyChanged so that, when
 * that object announces its IdOrigem, the key is copied here before the row is inserted.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// The IBS/CBS group of one document or item (NF-e item, NFS-e, CT-e...), keyed by Origem and IdOrigem.
    /// </summary>
    [Table(Name = "IbsCbs")]
    public class IbsCbsEntity : BasicEntity
    {
        /// <summary>
        /// Backing fields start as null for every nullable and text field and as 0 for _id and
        /// _idOrigem, so a fresh row carries no tax values until they are set; a null amount stays
        /// distinct from 0 through every setter's Equals check.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private string _origem;
        private int _idOrigem;
        /// <summary>
        /// Code keys are nullable ints; null leaves the row without that code rather than pointing
        /// at key 0.
        /// </summary>
        private int? _idCST;
        private int? _idCClassTrib;
        private decimal? _vBC;
        private decimal? _pIBSUF;
        private decimal? _pDifIBSUF;
        private decimal? _vDifIBSUF;
        private decimal? _vDevTribIBSUF;
        private decimal? _pRedAliqIBSUF;
        private decimal? _pAliqEfetIBSUF;
        private decimal? _vIBSUF;
        private decimal? _pIBSMun;
        private decimal? _pDifIBSMun;
        private decimal? _vDifIBSMun;
        private decimal? _vDevTribIBSMun;
        private decimal? _pRedAliqIBSMun;
        private decimal? _pAliqEfetIBSMun;
        private decimal? _vIBSMun;
        private decimal? _vIBS;
        private decimal? _pCBS;
        private decimal? _pDifCBS;
        private decimal? _vDifCBS;
        private decimal? _vDevTribCBS;
        private decimal? _pRedAliqCBS;
        private decimal? _pAliqEfetCBS;
        private decimal? _vCBS;
        private decimal? _vBCCredPres;
        private string _cCredPres;
        private decimal? _pCredPresIBS;
        private decimal? _vCredPresIBS;
        private decimal? _vCredPresCondSusIBS;
        private decimal? _pCredPresCBS;
        private decimal? _vCredPresCBS;
        private decimal? _vCredPresCondSusCBS;
        /// <summary>
        /// The Monofasia fields split into a base quantity, AdRem values per tax, the Retencao,
        /// Retida and Diferimento subsets, and two item totals, each in its own field.
        /// </summary>
        private decimal? _qBcMonofasia;
        private decimal? _aliquotaAdRemIbs;
        private decimal? _aliquotaAdRemCbs;
        private decimal? _valorIbsMonofasico;
        private decimal? _valorCbsMonofasica;
        private decimal? _qBcMonofasiaRetencao;
        private decimal? _aliquotaAdRemIbsRetencao;
        private decimal? _valorIbsMonofasicoRetencao;
        private decimal? _aliquotaAdRemCbsRetencao;
        private decimal? _valorCbsMonofasicaRetencao;
        private decimal? _qBcMonofasiaRetida;
        private decimal? _aliquotaAdRemIbsRetida;
        private decimal? _valorIbsMonofasicoRetido;
        private decimal? _aliquotaAdRemCbsRetida;
        private decimal? _valorCbsMonofasicaRetida;
        private decimal? _percDiferimentoIbsMonofasia;
        private decimal? _valorIbsMonofasicoDiferido;
        private decimal? _percDiferimentoCbsMonofasia;
        private decimal? _valorCbsMonofasicaDiferida;
        private decimal? _valorTotalIbsMonofasicoItem;
        private decimal? _valorTotalCbsMonofasicaItem;
        private decimal? _vIBSTransfCred;
        private decimal? _vCBSTransfCred;
        /// <summary>
        /// These two ZFM values are kept as text, not dates or numbers, so their format is whatever
        /// the caller supplies.
        /// </summary>
        private string _competApurCredPresIBSZFM;
        private string _tpCredPresIBSZFM;
        private decimal? _vCredPresIBSZFM;
        /// <summary>
        /// Fields ending in Reg form a second set of code keys and UF, Mun and CBS values, stored
        /// apart from the main set and changed only through their own setters.
        /// </summary>
        private int? _idCSTReg;
        private int? _idCClassTribReg;
        private decimal? _pAliqEfetRegIBSUF;
        private decimal? _vTribRegIBSUF;
        private decimal? _pAliqEfetRegIBSMun;
        private decimal? _vTribRegIBSMun;
        private decimal? _pAliqEfetRegCBS;
        private decimal? _vTribRegCBS;

        /// <summary>
        /// Assigned by the database on insert; until then a new row reads 0 here, and IdOrigem, not
        /// this Id, is what ties it to its source record.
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
        /// Row version used by LINQ to SQL for optimistic concurrency; the setter's Equals compares
        /// array references, so a fresh array with equal bytes still raises the event.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get => _timeStamp;
            set
            {
                if (Equals(_timeStamp, value)) return;
                _timeStamp = value;
                NotifyPropertyChanged(nameof(TimeStamp));
            }
        }

        /// <summary>
        /// Names the kind of source record; ordinal comparison means a change of letter case alone
        /// counts as a new value and notifies.
        /// </summary>
        [Column]
        public string Origem
        {
            get => _origem;
            set
            {
                if (string.Equals(_origem, value, StringComparison.Ordinal)) return;
                _origem = value;
                NotifyPropertyChanged(nameof(Origem));
            }
        }

        /// <summary>
        /// Key of the source record; BOChanged writes through this setter, so copying a key equal
        /// to the current one raises no second event.
        /// </summary>
        [Column]
        public int IdOrigem
        {
            get => _idOrigem;
            set
            {
                if (_idOrigem == value) return;
                _idOrigem = value;
                NotifyPropertyChanged(nameof(IdOrigem));
            }
        }

        /// <summary>
        /// Equals on int? boxes both sides: null to null returns early, null to 0 notifies, and 3
        /// to 3 returns early.
        /// </summary>
        [Column]
        public int? IdCST
        {
            get => _idCST;
            set
            {
                if (Equals(_idCST, value)) return;
                _idCST = value;
                NotifyPropertyChanged(nameof(IdCST));
            }
        }

        /// <summary>
        /// Same nullable check as IdCST; this key and IdCST are set independently, so a row may
        /// carry one without the other.
        /// </summary>
        [Column]
        public int? IdCClassTrib
        {
            get => _idCClassTrib;
            set
            {
                if (Equals(_idCClassTrib, value)) return;
                _idCClassTrib = value;
                NotifyPropertyChanged(nameof(IdCClassTrib));
            }
        }

        /// <summary>
        /// Equals uses Decimal.Equals after boxing: with 100 stored, setting 100.00 returns early
        /// and the field keeps its old scale, printing as 100, not 100.00.
        /// </summary>
        [Column]
        public decimal? VBC
        {
            get => _vBC;
            set
            {
                if (Equals(_vBC, value)) return;
                _vBC = value;
                NotifyPropertyChanged(nameof(VBC));
            }
        }

        /// <summary>
        /// No range is checked: any decimal, negatives included, or null is stored as given.
        /// </summary>
        [Column]
        public decimal? PIBSUF
        {
            get => _pIBSUF;
            set
            {
                if (Equals(_pIBSUF, value)) return;
                _pIBSUF = value;
                NotifyPropertyChanged(nameof(PIBSUF));
            }
        }

        [Column]
        public decimal? PDifIBSUF
        {
            get => _pDifIBSUF;
            set
            {
                if (Equals(_pDifIBSUF, value)) return;
                _pDifIBSUF = value;
                NotifyPropertyChanged(nameof(PDifIBSUF));
            }
        }

        /// <summary>
        /// VDifIBSUF is not computed from PDifIBSUF here; setting PDifIBSUF to 50 leaves VDifIBSUF
        /// null or at its old value until it is assigned.
        /// </summary>
        [Column]
        public decimal? VDifIBSUF
        {
            get => _vDifIBSUF;
            set
            {
                if (Equals(_vDifIBSUF, value)) return;
                _vDifIBSUF = value;
                NotifyPropertyChanged(nameof(VDifIBSUF));
            }
        }

        /// <summary>
        /// Each setter raises one event naming its own property, so assigning the UF fields one
        /// after another gives one event per field that actually changed, in the order they are
        /// set.
        /// </summary>
        [Column]
        public decimal? VDevTribIBSUF
        {
            get => _vDevTribIBSUF;
            set
            {
                if (Equals(_vDevTribIBSUF, value)) return;
                _vDevTribIBSUF = value;
                NotifyPropertyChanged(nameof(VDevTribIBSUF));
            }
        }

        [Column]
        public decimal? PRedAliqIBSUF
        {
            get => _pRedAliqIBSUF;
            set
            {
                if (Equals(_pRedAliqIBSUF, value)) return;
                _pRedAliqIBSUF = value;
                NotifyPropertyChanged(nameof(PRedAliqIBSUF));
            }
        }

        /// <summary>
        /// Independent of PIBSUF and PRedAliqIBSUF in this class; changing either of them leaves
        /// this value untouched.
        /// </summary>
        [Column]
        public decimal? PAliqEfetIBSUF
        {
            get => _pAliqEfetIBSUF;
            set
            {
                if (Equals(_pAliqEfetIBSUF, value)) return;
                _pAliqEfetIBSUF = value;
                NotifyPropertyChanged(nameof(PAliqEfetIBSUF));
            }
        }

        /// <summary>
        /// Stored as given; nothing here recomputes it when the other UF fields change.
        /// </summary>
        [Column]
        public decimal? VIBSUF
        {
            get => _vIBSUF;
            set
            {
                if (Equals(_vIBSUF, value)) return;
                _vIBSUF = value;
                NotifyPropertyChanged(nameof(VIBSUF));
            }
        }

        /// <summary>
        /// The Mun group mirrors the UF group field for field but in separate storage, so edits to
        /// one group never touch the other.
        /// </summary>
        [Column]
        public decimal? PIBSMun
        {
            get => _pIBSMun;
            set
            {
                if (Equals(_pIBSMun, value)) return;
                _pIBSMun = value;
                NotifyPropertyChanged(nameof(PIBSMun));
            }
        }

        [Column]
        public decimal? PDifIBSMun
        {
            get => _pDifIBSMun;
            set
            {
                if (Equals(_pDifIBSMun, value)) return;
                _pDifIBSMun = value;
                NotifyPropertyChanged(nameof(PDifIBSMun));
            }
        }

        [Column]
        public decimal? VDifIBSMun
        {
            get => _vDifIBSMun;
            set
            {
                if (Equals(_vDifIBSMun, value)) return;
                _vDifIBSMun = value;
                NotifyPropertyChanged(nameof(VDifIBSMun));
            }
        }

        [Column]
        public decimal? VDevTribIBSMun
        {
            get => _vDevTribIBSMun;
            set
            {
                if (Equals(_vDevTribIBSMun, value)) return;
                _vDevTribIBSMun = value;
                NotifyPropertyChanged(nameof(VDevTribIBSMun));
            }
        }

        [Column]
        public decimal? PRedAliqIBSMun
        {
            get => _pRedAliqIBSMun;
            set
            {
                if (Equals(_pRedAliqIBSMun, value)) return;
                _pRedAliqIBSMun = value;
                NotifyPropertyChanged(nameof(PRedAliqIBSMun));
            }
        }

        /// <summary>
        /// Like its UF twin, independent of PIBSMun and PRedAliqIBSMun in this class.
        /// </summary>
        [Column]
        public decimal? PAliqEfetIBSMun
        {
            get => _pAliqEfetIBSMun;
            set
            {
                if (Equals(_pAliqEfetIBSMun, value)) return;
                _pAliqEfetIBSMun = value;
                NotifyPropertyChanged(nameof(PAliqEfetIBSMun));
            }
        }

        [Column]
        public decimal? VIBSMun
        {
            get => _vIBSMun;
            set
            {
                if (Equals(_vIBSMun, value)) return;
                _vIBSMun = value;
                NotifyPropertyChanged(nameof(VIBSMun));
            }
        }

        /// <summary>
        /// Held in its own column and not summed from VIBSUF and VIBSMun here; setting VIBSUF to 10
        /// and VIBSMun to 5 leaves VIBS as it was until it is assigned.
        /// </summary>
        [Column]
        public decimal? VIBS
        {
            get => _vIBS;
            set
            {
                if (Equals(_vIBS, value)) return;
                _vIBS = value;
                NotifyPropertyChanged(nameof(VIBS));
            }
        }

        /// <summary>
        /// The CBS group follows the same shape as the UF and Mun groups, from PCBS to VCBS.
        /// </summary>
        [Column]
        public decimal? PCBS
        {
            get => _pCBS;
            set
            {
                if (Equals(_pCBS, value)) return;
                _pCBS = value;
                NotifyPropertyChanged(nameof(PCBS));
            }
        }

        [Column]
        public decimal? PDifCBS
        {
            get => _pDifCBS;
            set
            {
                if (Equals(_pDifCBS, value)) return;
                _pDifCBS = value;
                NotifyPropertyChanged(nameof(PDifCBS));
            }
        }

        [Column]
        public decimal? VDifCBS
        {
            get => _vDifCBS;
            set
            {
                if (Equals(_vDifCBS, value)) return;
                _vDifCBS = value;
                NotifyPropertyChanged(nameof(VDifCBS));
            }
        }

        [Column]
        public decimal? VDevTribCBS
        {
            get => _vDevTribCBS;
            set
            {
                if (Equals(_vDevTribCBS, value)) return;
                _vDevTribCBS = value;
                NotifyPropertyChanged(nameof(VDevTribCBS));
            }
        }

        [Column]
        public decimal? PRedAliqCBS
        {
            get => _pRedAliqCBS;
            set
            {
                if (Equals(_pRedAliqCBS, value)) return;
                _pRedAliqCBS = value;
                NotifyPropertyChanged(nameof(PRedAliqCBS));
            }
        }

        [Column]
        public decimal? PAliqEfetCBS
        {
            get => _pAliqEfetCBS;
            set
            {
                if (Equals(_pAliqEfetCBS, value)) return;
                _pAliqEfetCBS = value;
                NotifyPropertyChanged(nameof(PAliqEfetCBS));
            }
        }

        /// <summary>
        /// Not recomputed when PCBS or VBC change; it changes only when assigned.
        /// </summary>
        [Column]
        public decimal? VCBS
        {
            get => _vCBS;
            set
            {
                if (Equals(_vCBS, value)) return;
                _vCBS = value;
                NotifyPropertyChanged(nameof(VCBS));
            }
        }

        /// <summary>
        /// Separate from VBC; setting VBC does not fill this value, and each keeps its own null or
        /// number.
        /// </summary>
        [Column]
        public decimal? VBCCredPres
        {
            get => _vBCCredPres;
            set
            {
                if (Equals(_vBCCredPres, value)) return;
                _vBCCredPres = value;
                NotifyPropertyChanged(nameof(VBCCredPres));
            }
        }

        /// <summary>
        /// A text code compared ordinally; null and the empty string count as different, so going
        /// from null to an empty string notifies.
        /// </summary>
        [Column]
        public string CCredPres
        {
            get => _cCredPres;
            set
            {
                if (string.Equals(_cCredPres, value, StringComparison.Ordinal)) return;
                _cCredPres = value;
                NotifyPropertyChanged(nameof(CCredPres));
            }
        }

        /// <summary>
        /// The CredPres fields come in an IBS set and a CBS set, each with a P, a V and a CondSus
        /// value, all independent of each other.
        /// </summary>
        [Column]
        public decimal? PCredPresIBS
        {
            get => _pCredPresIBS;
            set
            {
                if (Equals(_pCredPresIBS, value)) return;
                _pCredPresIBS = value;
                NotifyPropertyChanged(nameof(PCredPresIBS));
            }
        }

        [Column]
        public decimal? VCredPresIBS
        {
            get => _vCredPresIBS;
            set
            {
                if (Equals(_vCredPresIBS, value)) return;
                _vCredPresIBS = value;
                NotifyPropertyChanged(nameof(VCredPresIBS));
            }
        }

        /// <summary>
        /// The CondSus value is its own column, not part of VCredPresIBS; setting VCredPresIBS to
        /// 20 leaves VCredPresCondSusIBS unchanged.
        /// </summary>
        [Column]
        public decimal? VCredPresCondSusIBS
        {
            get => _vCredPresCondSusIBS;
            set
            {
                if (Equals(_vCredPresCondSusIBS, value)) return;
                _vCredPresCondSusIBS = value;
                NotifyPropertyChanged(nameof(VCredPresCondSusIBS));
            }
        }

        [Column]
        public decimal? PCredPresCBS
        {
            get => _pCredPresCBS;
            set
            {
                if (Equals(_pCredPresCBS, value)) return;
                _pCredPresCBS = value;
                NotifyPropertyChanged(nameof(PCredPresCBS));
            }
        }

        [Column]
        public decimal? VCredPresCBS
        {
            get => _vCredPresCBS;
            set
            {
                if (Equals(_vCredPresCBS, value)) return;
                _vCredPresCBS = value;
                NotifyPropertyChanged(nameof(VCredPresCBS));
            }
        }

        [Column]
        public decimal? VCredPresCondSusCBS
        {
            get => _vCredPresCondSusCBS;
            set
            {
                if (Equals(_vCredPresCondSusCBS, value)) return;
                _vCredPresCondSusCBS = value;
                NotifyPropertyChanged(nameof(VCredPresCondSusCBS));
            }
        }

        /// <summary>
        /// First field of the Monofasia set; like the rest it is stored as given, and no value in
        /// the set is derived from another.
        /// </summary>
        [Column]
        public decimal? QBcMonofasia
        {
            get => _qBcMonofasia;
            set
            {
                if (Equals(_qBcMonofasia, value)) return;
                _qBcMonofasia = value;
                NotifyPropertyChanged(nameof(QBcMonofasia));
            }
        }

        [Column]
        public decimal? AliquotaAdRemIbs
        {
            get => _aliquotaAdRemIbs;
            set
            {
                if (Equals(_aliquotaAdRemIbs, value)) return;
                _aliquotaAdRemIbs = value;
                NotifyPropertyChanged(nameof(AliquotaAdRemIbs));
            }
        }

        [Column]
        public decimal? AliquotaAdRemCbs
        {
            get => _aliquotaAdRemCbs;
            set
            {
                if (Equals(_aliquotaAdRemCbs, value)) return;
                _aliquotaAdRemCbs = value;
                NotifyPropertyChanged(nameof(AliquotaAdRemCbs));
            }
        }

        [Column]
        public decimal? ValorIbsMonofasico
        {
            get => _valorIbsMonofasico;
            set
            {
                if (Equals(_valorIbsMonofasico, value)) return;
                _valorIbsMonofasico = value;
                NotifyPropertyChanged(nameof(ValorIbsMonofasico));
            }
        }

        [Column]
        public decimal? ValorCbsMonofasica
        {
            get => _valorCbsMonofasica;
            set
            {
                if (Equals(_valorCbsMonofasica, value)) return;
                _valorCbsMonofasica = value;
                NotifyPropertyChanged(nameof(ValorCbsMonofasica));
            }
        }

        /// <summary>
        /// Retencao fields are separate from the Retida fields below; setting one never changes the
        /// other.
        /// </summary>
        [Column]
        public decimal? QBcMonofasiaRetencao
        {
            get => _qBcMonofasiaRetencao;
            set
            {
                if (Equals(_qBcMonofasiaRetencao, value)) return;
                _qBcMonofasiaRetencao = value;
                NotifyPropertyChanged(nameof(QBcMonofasiaRetencao));
            }
        }

        [Column]
        public decimal? AliquotaAdRemIbsRetencao
        {
            get => _aliquotaAdRemIbsRetencao;
            set
            {
                if (Equals(_aliquotaAdRemIbsRetencao, value)) return;
                _aliquotaAdRemIbsRetencao = value;
                NotifyPropertyChanged(nameof(AliquotaAdRemIbsRetencao));
            }
        }

        [Column]
        public decimal? ValorIbsMonofasicoRetencao
        {
            get => _valorIbsMonofasicoRetencao;
            set
            {
                if (Equals(_valorIbsMonofasicoRetencao, value)) return;
                _valorIbsMonofasicoRetencao = value;
                NotifyPropertyChanged(nameof(ValorIbsMonofasicoRetencao));
            }
        }

        [Column]
        public decimal? AliquotaAdRemCbsRetencao
        {
            get => _aliquotaAdRemCbsRetencao;
            set
            {
                if (Equals(_aliquotaAdRemCbsRetencao, value)) return;
                _aliquotaAdRemCbsRetencao = value;
                NotifyPropertyChanged(nameof(AliquotaAdRemCbsRetencao));
            }
        }

        [Column]
        public decimal? ValorCbsMonofasicaRetencao
        {
            get => _valorCbsMonofasicaRetencao;
            set
            {
                if (Equals(_valorCbsMonofasicaRetencao, value)) return;
                _valorCbsMonofasicaRetencao = value;
                NotifyPropertyChanged(nameof(ValorCbsMonofasicaRetencao));
            }
        }

        /// <summary>
        /// The Retida fields repeat the Retencao shape, with their own base quantity, AdRem values
        /// and amounts.
        /// </summary>
        [Column]
        public decimal? QBcMonofasiaRetida
        {
            get => _qBcMonofasiaRetida;
            set
            {
                if (Equals(_qBcMonofasiaRetida, value)) return;
                _qBcMonofasiaRetida = value;
                NotifyPropertyChanged(nameof(QBcMonofasiaRetida));
            }
        }

        [Column]
        public decimal? AliquotaAdRemIbsRetida
        {
            get => _aliquotaAdRemIbsRetida;
            set
            {
                if (Equals(_aliquotaAdRemIbsRetida, value)) return;
                _aliquotaAdRemIbsRetida = value;
                NotifyPropertyChanged(nameof(AliquotaAdRemIbsRetida));
            }
        }

        [Column]
        public decimal? ValorIbsMonofasicoRetido
        {
            get => _valorIbsMonofasicoRetido;
            set
            {
                if (Equals(_valorIbsMonofasicoRetido, value)) return;
                _valorIbsMonofasicoRetido = value;
                NotifyPropertyChanged(nameof(ValorIbsMonofasicoRetido));
            }
        }

        [Column]
        public decimal? AliquotaAdRemCbsRetida
        {
            get => _aliquotaAdRemCbsRetida;
            set
            {
                if (Equals(_aliquotaAdRemCbsRetida, value)) return;
                _aliquotaAdRemCbsRetida = value;
                NotifyPropertyChanged(nameof(AliquotaAdRemCbsRetida));
            }
        }

        [Column]
        public decimal? ValorCbsMonofasicaRetida
        {
            get => _valorCbsMonofasicaRetida;
            set
            {
                if (Equals(_valorCbsMonofasicaRetida, value)) return;
                _valorCbsMonofasicaRetida = value;
                NotifyPropertyChanged(nameof(ValorCbsMonofasicaRetida));
            }
        }

        /// <summary>
        /// This field and ValorIbsMonofasicoDiferido are not linked here; setting this to 40 leaves
        /// that value as it was.
        /// </summary>
        [Column]
        public decimal? PercDiferimentoIbsMonofasia
        {
            get => _percDiferimentoIbsMonofasia;
            set
            {
                if (Equals(_percDiferimentoIbsMonofasia, value)) return;
                _percDiferimentoIbsMonofasia = value;
                NotifyPropertyChanged(nameof(PercDiferimentoIbsMonofasia));
            }
        }

        [Column]
        public decimal? ValorIbsMonofasicoDiferido
        {
            get => _valorIbsMonofasicoDiferido;
            set
            {
                if (Equals(_valorIbsMonofasicoDiferido, value)) return;
                _valorIbsMonofasicoDiferido = value;
                NotifyPropertyChanged(nameof(ValorIbsMonofasicoDiferido));
            }
        }

        [Column]
        public decimal? PercDiferimentoCbsMonofasia
        {
            get => _percDiferimentoCbsMonofasia;
            set
            {
                if (Equals(_percDiferimentoCbsMonofasia, value)) return;
                _percDiferimentoCbsMonofasia = value;
                NotifyPropertyChanged(nameof(PercDiferimentoCbsMonofasia));
            }
        }

        [Column]
        public decimal? ValorCbsMonofasicaDiferida
        {
            get => _valorCbsMonofasicaDiferida;
            set
            {
                if (Equals(_valorCbsMonofasicaDiferida, value)) return;
                _valorCbsMonofasicaDiferida = value;
                NotifyPropertyChanged(nameof(ValorCbsMonofasicaDiferida));
            }
        }

        /// <summary>
        /// Stored as given, not summed from the Monofasia values above; a caller that sets the
        /// parts must also set this total for it to change.
        /// </summary>
        [Column]
        public decimal? ValorTotalIbsMonofasicoItem
        {
            get => _valorTotalIbsMonofasicoItem;
            set
            {
                if (Equals(_valorTotalIbsMonofasicoItem, value)) return;
                _valorTotalIbsMonofasicoItem = value;
                NotifyPropertyChanged(nameof(ValorTotalIbsMonofasicoItem));
            }
        }

        /// <summary>
        /// Same rule as the IBS total above: this CBS total changes only when assigned.
        /// </summary>
        [Column]
        public decimal? ValorTotalCbsMonofasicaItem
        {
            get => _valorTotalCbsMonofasicaItem;
            set
            {
                if (Equals(_valorTotalCbsMonofasicaItem, value)) return;
                _valorTotalCbsMonofasicaItem = value;
                NotifyPropertyChanged(nameof(ValorTotalCbsMonofasicaItem));
            }
        }

        /// <summary>
        /// Nullable like the other amounts; null and 0 differ, so replacing a null with 0 raises
        /// the event.
        /// </summary>
        [Column]
        public decimal? VIBSTransfCred
        {
            get => _vIBSTransfCred;
            set
            {
                if (Equals(_vIBSTransfCred, value)) return;
                _vIBSTransfCred = value;
                NotifyPropertyChanged(nameof(VIBSTransfCred));
            }
        }

        [Column]
        public decimal? VCBSTransfCred
        {
            get => _vCBSTransfCred;
            set
            {
                if (Equals(_vCBSTransfCred, value)) return;
                _vCBSTransfCred = value;
                NotifyPropertyChanged(nameof(VCBSTransfCred));
            }
        }

        /// <summary>
        /// Kept as free text with no format check, so any string, the empty one included, is
        /// stored.
        /// </summary>
        [Column]
        public string CompetApurCredPresIBSZFM
        {
            get => _competApurCredPresIBSZFM;
            set
            {
                if (string.Equals(_competApurCredPresIBSZFM, value, StringComparison.Ordinal)) return;
                _competApurCredPresIBSZFM = value;
                NotifyPropertyChanged(nameof(CompetApurCredPresIBSZFM));
            }
        }

        /// <summary>
        /// Ordinal comparison: text that differs only in case counts as a change.
        /// </summary>
        [Column]
        public string TpCredPresIBSZFM
        {
            get => _tpCredPresIBSZFM;
            set
            {
                if (string.Equals(_tpCredPresIBSZFM, value, StringComparison.Ordinal)) return;
                _tpCredPresIBSZFM = value;
                NotifyPropertyChanged(nameof(TpCredPresIBSZFM));
            }
        }

        /// <summary>
        /// Amount for the ZFM group, nullable like the other amounts and independent of the two ZFM
        /// texts above it.
        /// </summary>
        [Column]
        public decimal? VCredPresIBSZFM
        {
            get => _vCredPresIBSZFM;
            set
            {
                if (Equals(_vCredPresIBSZFM, value)) return;
                _vCredPresIBSZFM = value;
                NotifyPropertyChanged(nameof(VCredPresIBSZFM));
            }
        }

        /// <summary>
        /// Separate from IdCST; assigning one leaves the other as it was.
        /// </summary>
        [Column]
        public int? IdCSTReg
        {
            get => _idCSTReg;
            set
            {
                if (Equals(_idCSTReg, value)) return;
                _idCSTReg = value;
                NotifyPropertyChanged(nameof(IdCSTReg));
            }
        }

        [Column]
        public int? IdCClassTribReg
        {
            get => _idCClassTribReg;
            set
            {
                if (Equals(_idCClassTribReg, value)) return;
                _idCClassTribReg = value;
                NotifyPropertyChanged(nameof(IdCClassTribReg));
            }
        }

        /// <summary>
        /// Reg values come in UF, Mun and CBS pairs; each member of a pair is set on its own, and
        /// no value is computed from the other here.
        /// </summary>
        [Column]
        public decimal? PAliqEfetRegIBSUF
        {
            get => _pAliqEfetRegIBSUF;
            set
            {
                if (Equals(_pAliqEfetRegIBSUF, value)) return;
                _pAliqEfetRegIBSUF = value;
                NotifyPropertyChanged(nameof(PAliqEfetRegIBSUF));
            }
        }

        [Column]
        public decimal? VTribRegIBSUF
        {
            get => _vTribRegIBSUF;
            set
            {
                if (Equals(_vTribRegIBSUF, value)) return;
                _vTribRegIBSUF = value;
                NotifyPropertyChanged(nameof(VTribRegIBSUF));
            }
        }

        [Column]
        public decimal? PAliqEfetRegIBSMun
        {
            get => _pAliqEfetRegIBSMun;
            set
            {
                if (Equals(_pAliqEfetRegIBSMun, value)) return;
                _pAliqEfetRegIBSMun = value;
                NotifyPropertyChanged(nameof(PAliqEfetRegIBSMun));
            }
        }

        [Column]
        public decimal? VTribRegIBSMun
        {
            get => _vTribRegIBSMun;
            set
            {
                if (Equals(_vTribRegIBSMun, value)) return;
                _vTribRegIBSMun = value;
                NotifyPropertyChanged(nameof(VTribRegIBSMun));
            }
        }

        [Column]
        public decimal? PAliqEfetRegCBS
        {
            get => _pAliqEfetRegCBS;
            set
            {
                if (Equals(_pAliqEfetRegCBS, value)) return;
                _pAliqEfetRegCBS = value;
                NotifyPropertyChanged(nameof(PAliqEfetRegCBS));
            }
        }

        /// <summary>
        /// Last Reg value; like the others it keeps null apart from 0, so clearing a 0 to null
        /// raises the event.
        /// </summary>
        [Column]
        public decimal? VTribRegCBS
        {
            get => _vTribRegCBS;
            set
            {
                if (Equals(_vTribRegCBS, value)) return;
                _vTribRegCBS = value;
                NotifyPropertyChanged(nameof(VTribRegCBS));
            }
        }

        /// <summary>
        /// Subscribed to the business object's PropertyChanged: when the parent key reaches the
        /// business object (a new parent gets its Id at submit), it is copied here before this
        /// row is inserted. A sender without the property is ignored.
        /// </summary>
        public void BOChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other property name returns at once, so the handler reacts only to IdOrigem; a
            // null PropertyName, which some senders use to mean all properties, is ignored too.
            if (e.PropertyName != nameof(IdOrigem))
                return;

            // Any exception during the read is swallowed, so a failed copy leaves IdOrigem as it
            // was and raises nothing.
            try
            {
                // Reads the sender's IdOrigem by reflection and unboxes it to int: an int value of
                // 42 becomes IdOrigem 42. A property of another type, such as long, throws an
                // invalid cast, which the catch drops; an int? holding a value unboxes normally,
                // while a null one throws and is dropped.
                IdOrigem = (int)sender.GetType().GetProperty(nameof(IdOrigem)).GetValue(sender, null);
            }
            catch { }
        }
    }
}
