/*
 * Maps a RetencaoEmNotaFiscalDeSaida row, recording a retention's name, percentage, amount and
 * debit account against one IdNota. Every setter returns early on an equal value; otherwise it
 * stores the value and raises NotifyPropertyChanged. BOChanged follows another object's IdNota.
 * Subscribed to that object's PropertyChanged, it copies the IdNota here whenever that object
 * reports it changed.
 */
using Domain.entity;
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Transfer;
using Transfer.EntityFunction;

namespace DataAccess.Entity
{
    [Table(Name = "RetencaoEmNotaFiscalDeSaida")]
    public class RetencaoEmNotaFiscalDeSaidaEntity : BasicEntity
    {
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
        public int IdContaDebito
        {
            get => idContaDebito;
            set
            {
                if (idContaDebito == value) return;
                idContaDebito = value;
                NotifyPropertyChanged(PropertyNames.IdContaDebito);
            }
        }
        [Column()]
        public string NomeDaRetencao
        {
            get => nomeDaRetencao;
            set
            {
                if (String.Equals(nomeDaRetencao, value, StringComparison.Ordinal)) return;
                nomeDaRetencao = value;
                NotifyPropertyChanged(PropertyNames.NomeDaRetencao);
            }
        }
        [Column()]
        public decimal Percentagem
        {
            get => percentagem;
            set
            {
                if (decimal.Equals(percentagem, value)) return;
                percentagem = value;
                NotifyPropertyChanged(PropertyNames.Percentagem);
            }
        }
        /// <summary>
        /// Valor is set independently of Percentagem; this class does not compute one from the
        /// other.
        /// </summary>
        [Column()]
        public decimal Valor
        {
            get => valor;
            set
            {
                // Decimal equality ignores scale, so 10.50m replacing 10.5m raises no
                // notification.
                if (decimal.Equals(valor, value)) return;
                valor = value;
                NotifyPropertyChanged(PropertyNames.Valor);
            }
        }
        private int id;
        private byte[] timeStamp;
        private int idNota;
        private int idContaDebito;
        private string nomeDaRetencao;
        private decimal percentagem;
        private decimal valor;

        public RetencaoEmNotaFiscalDeSaidaEntity() { }

        public void BOChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The handler filters on the IdNota name, so unrelated property changes on the sender
            // do nothing.
            if (e.PropertyName != nameof(IdNota))
                return;

            // Reflection failures, such as a sender without IdNota or a null value, are caught
            // silently and leave IdNota unchanged.
            try
            {
                // Going through the IdNota setter means this entity raises its own notification
                // only when the copied id differs, e.g. from 0 to 42.
                IdNota = (int)sender
                    .GetType()
                    .GetProperty(nameof(IdNota))
                    .GetValue(sender, null);
            }
            catch { }
        }
    }
}
