/*
 * Maps an invoice header row: the company, client and agricultural year it belongs to, its kind,
 * issue date and three money totals. Each column is backed by a private field, and its setter
 * raises NotifyPropertyChanged only when the new value differs, so bound views are told only of
 * real edits. The totals are stored as given; nothing in this class computes the net value from
 * gross and discounts.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A fatura (invoice grouping the documents it bills): company, client, agricultural year, kind
    /// ("Vendas", "Servicos"), issue date and its gross, discount and net totals. Its documents are
    /// the ItemDeFatura rows.
    /// </summary>
    [Table(Name = "Fatura")]
    public class FaturaEntity : BasicEntity
    {
        /// <summary>
        /// Backing fields for the mapped columns; until set they hold their type defaults: 0 for
        /// keys and totals, null for the text and the version, DateTime.MinValue for the date.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private int _idEmpresa;
        private int _idCliente;
        private int _idAnoAgricola;
        private string _tipoDeFatura;
        private DateTime _dataDeEmissao;
        private decimal _valorTotalBruto;
        private decimal _valorTotalDosDescontos;
        private decimal _valorTotalLiquido;

        /// <summary>
        /// Generated by the database on insert; a new invoice reads 0 here until LINQ to SQL writes
        /// the key back after submit.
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
        /// Row version for LINQ to SQL concurrency checks; the setter compares array references,
        /// not bytes, so an equal copy still notifies.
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

        [Column]
        public int IdEmpresa
        {
            get => _idEmpresa;
            set
            {
                if (_idEmpresa == value) return;
                _idEmpresa = value;
                NotifyPropertyChanged(nameof(IdEmpresa));
            }
        }

        [Column]
        public int IdCliente
        {
            get => _idCliente;
            set
            {
                if (_idCliente == value) return;
                _idCliente = value;
                NotifyPropertyChanged(nameof(IdCliente));
            }
        }

        [Column]
        public int IdAnoAgricola
        {
            get => _idAnoAgricola;
            set
            {
                if (_idAnoAgricola == value) return;
                _idAnoAgricola = value;
                NotifyPropertyChanged(nameof(IdAnoAgricola));
            }
        }

        /// <summary>
        /// Compared ordinally, so a kind that differs only in letter case counts as a change and
        /// raises the event.
        /// </summary>
        [Column]
        public string TipoDeFatura
        {
            get => _tipoDeFatura;
            set
            {
                if (string.Equals(_tipoDeFatura, value, StringComparison.Ordinal)) return;
                _tipoDeFatura = value;
                NotifyPropertyChanged(nameof(TipoDeFatura));
            }
        }

        /// <summary>
        /// DateTime == compares ticks only, not Kind: setting the same clock value with a different
        /// Kind returns early and keeps the old Kind.
        /// </summary>
        [Column]
        public DateTime DataDeEmissao
        {
            get => _dataDeEmissao;
            set
            {
                if (_dataDeEmissao == value) return;
                _dataDeEmissao = value;
                NotifyPropertyChanged(nameof(DataDeEmissao));
            }
        }

        [Column]
        public decimal ValorTotalBruto
        {
            get => _valorTotalBruto;
            set
            {
                if (_valorTotalBruto == value) return;
                _valorTotalBruto = value;
                NotifyPropertyChanged(nameof(ValorTotalBruto));
            }
        }

        [Column]
        public decimal ValorTotalDosDescontos
        {
            get => _valorTotalDosDescontos;
            set
            {
                if (_valorTotalDosDescontos == value) return;
                _valorTotalDosDescontos = value;
                NotifyPropertyChanged(nameof(ValorTotalDosDescontos));
            }
        }

        /// <summary>
        /// Decimal == ignores trailing zeros: with 850 stored, setting 850.00 returns early and the
        /// field keeps the scale of 850.
        /// </summary>
        [Column]
        public decimal ValorTotalLiquido
        {
            get => _valorTotalLiquido;
            set
            {
                if (_valorTotalLiquido == value) return;
                _valorTotalLiquido = value;
                NotifyPropertyChanged(nameof(ValorTotalLiquido));
            }
        }
    }
}
