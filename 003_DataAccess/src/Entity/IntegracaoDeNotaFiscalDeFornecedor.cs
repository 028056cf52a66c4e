/*
 * Maps one integration record of a supplier invoice: the invoice id, the id of the object it went
 * into, the kind of integration and the value. Each one-line property stores a new value and
 * raises NotifyPropertyChanged, skipping values equal to the current one.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// What a supplier's invoice was integrated into: a payable ("CONTA A PAGAR") or the write-off of a supplier advance ("BAIXA DE ADIANTAMENTO"), with the value.
    /// </summary>
    [Table(Name = "IntegracaoDeNotaFiscalDeFornecedor")]
    public class IntegracaoDeNotaFiscalDeFornecedor : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idNotaFiscal;
        private int _idObjeto;
        private string _tipoDeIntegracao;
        private decimal _valor;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column]
        public int IdNotaFiscal { get => _idNotaFiscal; set { if (_idNotaFiscal == value) return; _idNotaFiscal = value; NotifyPropertyChanged(nameof(IdNotaFiscal)); } }

        /// <summary>
        /// Read this together with TipoDeIntegracao, since the same number names a different kind
        /// of object depending on that field.
        /// </summary>
        [Column]
        public int IdObjeto { get => _idObjeto; set { if (_idObjeto == value) return; _idObjeto = value; NotifyPropertyChanged(nameof(IdObjeto)); } }

        [Column]
        public string TipoDeIntegracao { get => _tipoDeIntegracao; set { if (String.Equals(_tipoDeIntegracao, value, StringComparison.Ordinal)) return; _tipoDeIntegracao = value; NotifyPropertyChanged(nameof(TipoDeIntegracao)); } }

        /// <summary>
        /// Decimal equality ignores scale, so setting 10.00m over 10.0m is no change. Nothing is
        /// raised, and the stored value keeps its scale of 10.0m.
        /// </summary>
        [Column]
        public decimal Valor { get => _valor; set { if (_valor == value) return; _valor = value; NotifyPropertyChanged(nameof(Valor)); } }
    }
}
