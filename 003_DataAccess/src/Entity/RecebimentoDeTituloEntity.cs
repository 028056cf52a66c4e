/*
 * Holds one receipt against a receivable (IdContaAReceber) as a LINQ to SQL row, with the settled
 * amounts split across separate decimal columns and an optional bank account, cheque number and
 * financial movement link. The fields are declared first; each property reads its field, and its
 * setter returns early on an equal value, so the inherited NotifyPropertyChanged runs only on a
 * real change. Id is produced by the database on insert, and TimeStamp is the version column LINQ
 * to SQL checks when the row is updated or deleted. Nothing here computes ValorRecebido from the
 * other amounts; each is stored as assigned.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A receipt of a receivable: date, bank account or cheque, the principal settled, interest,
    /// fine, other additions, exchange variation and discounts, and the amount received.
    /// </summary>
    [Table(Name = "RecebimentoDeTitulo")]
    public class RecebimentoDeTituloEntity : BasicEntity
    {
        /// <summary>
        /// On a new instance the backing fields hold their defaults: 0 for ints and decimals, null
        /// for strings and nullable ids, and DateTime.MinValue for the date.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private int _idContaAReceber;
        private DateTime _dataRecebimento;
        private int? _idContaCorrente;
        private string _numeroDoCheque;
        private int? _idMovimentacaoFinanceira;
        private decimal _valorPrincipal;
        private decimal _valorDosJuros;
        private decimal _valorDaMulta;
        private decimal _valorDeOutrosAcrescimos;
        private decimal _valorDaVariacaoCambial;
        private decimal _valorDosDescontos;
        private decimal _valorRecebido;
        private decimal _coeficienteDeRetencao;

        /// <summary>
        /// Until changes are submitted a new entity has Id 0; LINQ to SQL writes the database value
        /// back after the insert.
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

        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get => _timeStamp;
            set
            {
                // The static Equals compares arrays by reference, so a new array with identical
                // bytes still raises the notification.
                if (Equals(_timeStamp, value)) return;
                _timeStamp = value;
                NotifyPropertyChanged(nameof(TimeStamp));
            }
        }

        [Column]
        public int IdContaAReceber
        {
            get => _idContaAReceber;
            set
            {
                if (_idContaAReceber == value) return;
                _idContaAReceber = value;
                NotifyPropertyChanged(nameof(IdContaAReceber));
            }
        }

        [Column]
        public DateTime DataRecebimento
        {
            get => _dataRecebimento;
            set
            {
                // DateTime == compares ticks and ignores Kind, so equal ticks with a different
                // DateTimeKind are treated as unchanged and the old Kind is kept.
                if (_dataRecebimento == value) return;
                _dataRecebimento = value;
                NotifyPropertyChanged(nameof(DataRecebimento));
            }
        }

        [Column]
        public int? IdContaCorrente
        {
            get => _idContaCorrente;
            set
            {
                // Lifted int? equality skips null to null, while null to any account id notifies.
                if (_idContaCorrente == value) return;
                _idContaCorrente = value;
                NotifyPropertyChanged(nameof(IdContaCorrente));
            }
        }

        [Column]
        public string NumeroDoCheque
        {
            get => _numeroDoCheque;
            set
            {
                // The ordinal comparison is case-sensitive, and null is not equal to an empty
                // string.
                if (string.Equals(_numeroDoCheque, value, StringComparison.Ordinal)) return;
                _numeroDoCheque = value;
                NotifyPropertyChanged(nameof(NumeroDoCheque));
            }
        }

        [Column]
        public int? IdMovimentacaoFinanceira
        {
            get => _idMovimentacaoFinanceira;
            set
            {
                if (_idMovimentacaoFinanceira == value) return;
                _idMovimentacaoFinanceira = value;
                NotifyPropertyChanged(nameof(IdMovimentacaoFinanceira));
            }
        }

        [Column]
        public decimal ValorPrincipal
        {
            get => _valorPrincipal;
            set
            {
                // Decimal equality ignores scale, so 100.0 over a stored 100.00 returns early and
                // the old scale stays.
                if (_valorPrincipal == value) return;
                _valorPrincipal = value;
                NotifyPropertyChanged(nameof(ValorPrincipal));
            }
        }

        [Column]
        public decimal ValorDosJuros
        {
            get => _valorDosJuros;
            set
            {
                if (_valorDosJuros == value) return;
                _valorDosJuros = value;
                NotifyPropertyChanged(nameof(ValorDosJuros));
            }
        }

        [Column]
        public decimal ValorDaMulta
        {
            get => _valorDaMulta;
            set
            {
                if (_valorDaMulta == value) return;
                _valorDaMulta = value;
                NotifyPropertyChanged(nameof(ValorDaMulta));
            }
        }

        [Column]
        public decimal ValorDeOutrosAcrescimos
        {
            get => _valorDeOutrosAcrescimos;
            set
            {
                if (_valorDeOutrosAcrescimos == value) return;
                _valorDeOutrosAcrescimos = value;
                NotifyPropertyChanged(nameof(ValorDeOutrosAcrescimos));
            }
        }

        [Column]
        public decimal ValorDaVariacaoCambial
        {
            get => _valorDaVariacaoCambial;
            set
            {
                // No sign or range rule is applied; negative values are stored as given.
                if (_valorDaVariacaoCambial == value) return;
                _valorDaVariacaoCambial = value;
                NotifyPropertyChanged(nameof(ValorDaVariacaoCambial));
            }
        }

        [Column]
        public decimal ValorDosDescontos
        {
            get => _valorDosDescontos;
            set
            {
                // Discounts are kept in their own column, and nothing here subtracts them from any
                // other amount.
                if (_valorDosDescontos == value) return;
                _valorDosDescontos = value;
                NotifyPropertyChanged(nameof(ValorDosDescontos));
            }
        }

        [Column]
        public decimal ValorRecebido
        {
            get => _valorRecebido;
            set
            {
                // This value is stored independently of the other amounts; setting a component
                // does not update it.
                if (_valorRecebido == value) return;
                _valorRecebido = value;
                NotifyPropertyChanged(nameof(ValorRecebido));
            }
        }

        [Column]
        public decimal CoeficienteDeRetencao
        {
            get => _coeficienteDeRetencao;
            set
            {
                // Any decimal is accepted; no range is enforced for the coefficient.
                if (_coeficienteDeRetencao == value) return;
                _coeficienteDeRetencao = value;
                NotifyPropertyChanged(nameof(CoeficienteDeRetencao));
            }
        }
    }
}
