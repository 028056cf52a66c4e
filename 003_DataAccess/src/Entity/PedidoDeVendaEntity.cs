/*
 * Maps one PedidoDeVenda row to LINQ to SQL: the owning company, the order number as text, a
 * total, and an optional client and order date. Each setter compares with its underscore field and
 * returns early when they are equal; otherwise it stores the value and calls NotifyPropertyChanged
 * with the property name.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A sales order of a company, by its number, with the total the invoices that bill it are charged against.
    /// </summary>
    [Table(Name = "PedidoDeVenda")]
    public class PedidoDeVendaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idEmpresa;
        private string _numero;
        private decimal _valorTotal;
        private int? _idCliente;
        private DateTime? _dataDoPedido;

        /// <summary>
        /// The database fills this key on insert, so an order built in code holds zero until it is
        /// inserted.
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
        /// LINQ to SQL reads this row version for optimistic concurrency. Equals on arrays is a
        /// reference check, so reloading with equal bytes still notifies.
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
        public string Numero
        {
            get => _numero;
            set
            {
                // Numero is text, so the ordinal comparison keeps leading zeros: "007" and "7" are
                // different numbers.
                if (string.Equals(_numero, value, StringComparison.Ordinal)) return;
                _numero = value;
                NotifyPropertyChanged(nameof(Numero));
            }
        }

        [Column]
        public decimal ValorTotal
        {
            get => _valorTotal;
            set
            {
                // ValorTotal is only stored; nothing in this class sums anything against it.
                // Decimal == makes 150.0 and 150.00 the same value.
                if (_valorTotal == value) return;
                _valorTotal = value;
                NotifyPropertyChanged(nameof(ValorTotal));
            }
        }

        [Column]
        public int? IdCliente
        {
            get => _idCliente;
            set
            {
                // IdCliente and DataDoPedido are nullable and compared with boxed Equals, where
                // two nulls are equal. This class allows an order with no client or date.
                if (Equals(_idCliente, value)) return;
                _idCliente = value;
                NotifyPropertyChanged(nameof(IdCliente));
            }
        }

        [Column]
        public DateTime? DataDoPedido
        {
            get => _dataDoPedido;
            set
            {
                if (Equals(_dataDoPedido, value)) return;
                _dataDoPedido = value;
                NotifyPropertyChanged(nameof(DataDoPedido));
            }
        }
    }
}
