/*
 * Maps one row of the CaixaPacking table for LINQ to SQL, with one property per column. Each
 * setter stores the value and raises the inherited NotifyPropertyChanged only when the value
 * differs. Assigning the current value again does nothing and raises no notification.
 */
using Domain.entity;
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Transfer;
using Transfer.EntityFunction;

namespace DataAccess.Entity
{
    [Table(Name = "CaixaPacking")]
    public class CaixaPackingEntity : BasicEntity
    {
        /// <summary>
        /// IsDbGenerated is false, so the database does not supply this key. The caller must assign
        /// Id before inserting, and two new rows left at the default 0 would collide.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = false)]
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
                // Object.Equals on arrays compares references. Assigning a new array with
                // identical bytes therefore still counts as a change and notifies.
                if (Object.Equals(timeStamp, value)) return;
                timeStamp = value;
                NotifyPropertyChanged(PropertyNames.TimeStamp);
            }
        }
        [Column()]
        public int IdEmbaladeira
        {
            get => idEmbaladeira;
            set
            {
                if (idEmbaladeira == value) return;
                idEmbaladeira = value;
                NotifyPropertyChanged(PropertyNames.IdEmbaladeira);
            }
        }
        [Column()]
        public int IdPalletDaProducao
        {
            get => idPalletDaProducao;
            set
            {
                if (idPalletDaProducao == value) return;
                idPalletDaProducao = value;
                NotifyPropertyChanged(PropertyNames.IdPalletDaProducao);
            }
        }
        [Column()]
        public DateTime DataEHoraDaBipagem
        {
            get => dataEHoraDaBipagem;
            set
            {
                // DateTime.Equals compares ticks only. The same instant with a different Kind is
                // treated as unchanged, and the stored Kind is kept.
                if (DateTime.Equals(dataEHoraDaBipagem, value)) return;
                dataEHoraDaBipagem = value;
                NotifyPropertyChanged(PropertyNames.DataEHoraDaBipagem);
            }
        }
        private int id;
        private byte[] timeStamp;
        private int idEmbaladeira;
        private int idPalletDaProducao;
        private DateTime dataEHoraDaBipagem;

        public CaixaPackingEntity() { }
    }
}
