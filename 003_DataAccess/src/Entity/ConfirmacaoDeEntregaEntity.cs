/*
 * Maps a ConfirmacaoDeEntrega row for LINQ to SQL, with one property per column. Each setter
 * compares the old and new value and returns early if they are equal. Otherwise it stores the
 * value and raises NotifyPropertyChanged with the matching PropertyNames key. The TimeStamp
 * version column lets LINQ to SQL detect concurrent edits when changes are submitted.
 */
using Domain.entity;
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Transfer;
using Transfer.EntityFunction;

namespace DataAccess.Entity
{
    [Table(Name = "ConfirmacaoDeEntrega")]
    public class ConfirmacaoDeEntregaEntity : BasicEntity
    {
        /// <summary>
        /// The database generates this key on insert, and LINQ to SQL writes it back into Id. A new
        /// entity can keep the default 0 until it is submitted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { 
            get => id;
            set {
                if (id == value) return;
                id = value;
                NotifyPropertyChanged(PropertyNames.Id);
            }
        }
        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get => timeStamp;
            set
            {
                if (Object.Equals(timeStamp, value)) return;
                timeStamp = value;
                NotifyPropertyChanged(PropertyNames.TimeStamp);
            }
        }
        [Column()]
        public int IdNota
        {
            get => idNota;
            set
            {
                if (idNota == value) return;
                idNota = value;
                NotifyPropertyChanged(PropertyNames.IdNota);
            }
        }
        [Column()]
        public DateTime DataDaEntrega
        {
            get => dataDaEntrega;
            set
            {
                // DateTime.Equals compares ticks only. A value for the same instant but with a
                // different Kind is treated as unchanged.
                if (DateTime.Equals(dataDaEntrega, value)) return;
                dataDaEntrega = value;
                NotifyPropertyChanged(PropertyNames.DataDaEntrega);
            }
        }
        [Column()]
        public string NumeroNFEntrada
        {
            get => numeroNFEntrada;
            set
            {
                // Ordinal equality is case-sensitive and treats two nulls as equal. Null and an
                // empty string count as different, so clearing a value from null to empty still
                // notifies.
                if (String.Equals(numeroNFEntrada, value, StringComparison.Ordinal)) return;
                numeroNFEntrada = value;
                NotifyPropertyChanged(PropertyNames.NumeroNFEntrada);
            }
        }
        [Column()]
        public string NumeroRomaneioEntrada
        {
            get => numeroRomaneioEntrada;
            set
            {
                if (String.Equals(numeroRomaneioEntrada, value, StringComparison.Ordinal)) return;
                numeroRomaneioEntrada = value;
                NotifyPropertyChanged(PropertyNames.NumeroRomaneioEntrada);
            }
        }
        [Column()]
        public string NumeroTicketEntrada
        {
            get => numeroTicketEntrada;
            set
            {
                if (String.Equals(numeroTicketEntrada, value, StringComparison.Ordinal)) return;
                numeroTicketEntrada = value;
                NotifyPropertyChanged(PropertyNames.NumeroTicketEntrada);
            }
        }
        [Column()]
        public string Observacoes
        {
            get => observacoes;
            set
            {
                // Observacoes follows the same ordinal rule. Changing only the letter case, e.g.
                // "ok" to "OK", raises a notification.
                if (String.Equals(observacoes, value, StringComparison.Ordinal)) return;
                observacoes = value;
                NotifyPropertyChanged(PropertyNames.Observacoes);
            }
        }
        private int id;
        private byte[] timeStamp;
        private int idNota;
        private DateTime dataDaEntrega;
        private string numeroNFEntrada;
        private string numeroRomaneioEntrada;
        private string numeroTicketEntrada;
        private string observacoes;

        public ConfirmacaoDeEntregaEntity() { }
    }
}
