/*
 * Maps one row of RetencaoEmFatura through LINQ to SQL attributes, linking a fatura (IdFatura) and
 * an accounting account (IdContaContabil) with a named amount. Every setter returns early when the
 * new value equals the stored one. So NotifyPropertyChanged fires only for real changes, and
 * repeated assignments of the same value stay silent.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A retention of a fatura (the whole fatura's value) with the account it is posted to.
    /// </summary>
    [Table(Name = "RetencaoEmFatura")]
    public class RetencaoEmFaturaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idFatura;
        private int _idContaContabil;
        private string _nomeDoDesconto;
        private decimal _valorDaRetencao;

        /// <summary>
        /// IsDbGenerated makes LINQ to SQL leave Id out of the insert and read the generated key
        /// back afterwards, so a new entity holds 0 here until it is submitted.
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
                if (Equals(_timeStamp, value)) return;
                _timeStamp = value;
                NotifyPropertyChanged(nameof(TimeStamp));
            }
        }

        [Column]
        public int IdFatura
        {
            get => _idFatura;
            set
            {
                if (_idFatura == value) return;
                _idFatura = value;
                NotifyPropertyChanged(nameof(IdFatura));
            }
        }

        [Column]
        public int IdContaContabil
        {
            get => _idContaContabil;
            set
            {
                if (_idContaContabil == value) return;
                _idContaContabil = value;
                NotifyPropertyChanged(nameof(IdContaContabil));
            }
        }

        [Column]
        public string NomeDoDesconto
        {
            get => _nomeDoDesconto;
            set
            {
                // Ordinal comparison is case-sensitive and culture-free, so changing "abc" to
                // "ABC" counts as a change and notifies.
                if (string.Equals(_nomeDoDesconto, value, StringComparison.Ordinal)) return;
                _nomeDoDesconto = value;
                NotifyPropertyChanged(nameof(NomeDoDesconto));
            }
        }

        [Column]
        public decimal ValorDaRetencao
        {
            get => _valorDaRetencao;
            set
            {
                // Decimal equality ignores scale, so setting 10.00 over 10.0 returns here and the
                // stored value keeps the scale of 10.0.
                if (_valorDaRetencao == value) return;
                _valorDaRetencao = value;
                NotifyPropertyChanged(nameof(ValorDaRetencao));
            }
        }
    }
}
