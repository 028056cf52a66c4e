/*
 * Maps a RetencaoEmNaturezaDeOperacao row: a named percentage tied to one IdNaturezaDeOperacao and
 * one debit account. Each column sits behind a setter that notifies only on a real change.
 * BOChanged keeps IdNaturezaDeOperacao in step with another object. It reads that object's
 * same-named property whenever its PropertyChanged event reports it.
 */
using Domain.entity;
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Transfer;
using Transfer.EntityFunction;

namespace DataAccess.Entity
{
    [Table(Name = "RetencaoEmNaturezaDeOperacao")]
    public class RetencaoEmNaturezaDeOperacaoEntity : BasicEntity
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
        public int IdNaturezaDeOperacao
        {
            get => idNaturezaDeOperacao;
            set
            {
                if (idNaturezaDeOperacao == value) return;
                idNaturezaDeOperacao = value;
                NotifyPropertyChanged(PropertyNames.IdNaturezaDeOperacao);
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
        public string Nome
        {
            get => nome;
            set
            {
                if (String.Equals(nome, value, StringComparison.Ordinal)) return;
                nome = value;
                NotifyPropertyChanged(PropertyNames.Nome);
            }
        }
        [Column()]
        public decimal Percentagem
        {
            get => percentagem;
            set
            {
                // decimal.Equals compares numeric value, not scale. Setting 5.00m over 5.0m is
                // treated as unchanged, and the stored scale stays 5.0m.
                if (decimal.Equals(percentagem, value)) return;
                percentagem = value;
                NotifyPropertyChanged(PropertyNames.Percentagem);
            }
        }
        /// <summary>
        /// Backing fields start at their defaults: 0 for the ids and Percentagem, and null for Nome
        /// and TimeStamp until set or loaded.
        /// </summary>
        private int id;
        private byte[] timeStamp;
        private int idNaturezaDeOperacao;
        private int idContaDebito;
        private string nome;
        private decimal percentagem;

        public RetencaoEmNaturezaDeOperacaoEntity() { }

        public void BOChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only an IdNaturezaDeOperacao notification is acted on, and the name comparison is
            // exact and case-sensitive.
            if (e.PropertyName != nameof(IdNaturezaDeOperacao))
                return;

            // If the sender has no such property, or its value does not unbox to int, the
            // exception is discarded. IdNaturezaDeOperacao then keeps its previous value.
            try
            {
                IdNaturezaDeOperacao = (int)sender
                    .GetType()
                    .GetProperty(nameof(IdNaturezaDeOperacao))
                    .GetValue(sender, null);
            }
            catch { }
        }
    }
}
