/*
 * Maps a SituacaoTributaria row: a Cst code with its Descricao plus seven boolean flags, each held
 * in a smallint column. Every setter compares against the current value and returns if equal.
 * Otherwise it stores the value and raises NotifyPropertyChanged with its PropertyNames key, so
 * listeners hear only real changes. The TimeStamp version column lets LINQ to SQL reject an update
 * when the row was changed elsewhere after it was read.
 */
using Domain.entity;
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Transfer;
using Transfer.EntityFunction;

namespace DataAccess.Entity
{
    [Table(Name = "SituacaoTributaria")]
    public class SituacaoTributariaEntity : BasicEntity
    {
        /// <summary>
        /// The database assigns Id on insert, and LINQ to SQL reads it back into the entity.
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
                // Version values are byte arrays compared by reference. Any newly loaded array
                // notifies even when its bytes match the old one.
                if (Object.Equals(timeStamp, value)) return;
                timeStamp = value;
                NotifyPropertyChanged(PropertyNames.TimeStamp);
            }
        }
        [Column()]
        public string Cst
        {
            get => cst;
            set
            {
                // Cst is compared ordinally as text. A code differing by case or by leading zeros,
                // e.g. "01" versus "1", counts as a change.
                if (String.Equals(cst, value, StringComparison.Ordinal)) return;
                cst = value;
                NotifyPropertyChanged(PropertyNames.Cst);
            }
        }
        [Column()]
        public string Descricao
        {
            get => descricao;
            set
            {
                if (String.Equals(descricao, value, StringComparison.Ordinal)) return;
                descricao = value;
                NotifyPropertyChanged(PropertyNames.Descricao);
            }
        }
        /// <summary>
        /// The column is declared smallint while the property is bool, so the mapping converts
        /// between the two when reading and writing. The flag defaults to false on a new entity.
        /// </summary>
        [Column(DbType = "smallint")]
        public bool IsIBSCBS
        {
            get => isIBSCBS;
            set
            {
                // This is a plain bool comparison, so writing the same flag again is ignored and
                // no notification fires.
                if (isIBSCBS == value) return;
                isIBSCBS = value;
                NotifyPropertyChanged(PropertyNames.IsIBSCBS);
            }
        }
        [Column(DbType = "smallint")]
        public bool IsIBSCBSMono
        {
            get => isIBSCBSMono;
            set
            {
                if (isIBSCBSMono == value) return;
                isIBSCBSMono = value;
                NotifyPropertyChanged(PropertyNames.IsIBSCBSMono);
            }
        }
        [Column(DbType = "smallint")]
        public bool IsRed
        {
            get => isRed;
            set
            {
                if (isRed == value) return;
                isRed = value;
                NotifyPropertyChanged(PropertyNames.IsRed);
            }
        }
        [Column(DbType = "smallint")]
        public bool IsDif
        {
            get => isDif;
            set
            {
                if (isDif == value) return;
                isDif = value;
                NotifyPropertyChanged(PropertyNames.IsDif);
            }
        }
        [Column(DbType = "smallint")]
        public bool IsTransfCred
        {
            get => isTransfCred;
            set
            {
                if (isTransfCred == value) return;
                isTransfCred = value;
                NotifyPropertyChanged(PropertyNames.IsTransfCred);
            }
        }
        [Column(DbType = "smallint")]
        public bool IsCredPresIBSZFM
        {
            get => isCredPresIBSZFM;
            set
            {
                if (isCredPresIBSZFM == value) return;
                isCredPresIBSZFM = value;
                NotifyPropertyChanged(PropertyNames.IsCredPresIBSZFM);
            }
        }
        [Column(DbType = "smallint")]
        public bool IsAjusteCompet
        {
            get => isAjusteCompet;
            set
            {
                if (isAjusteCompet == value) return;
                isAjusteCompet = value;
                NotifyPropertyChanged(PropertyNames.IsAjusteCompet);
            }
        }
        /// <summary>
        /// The seven flags start false, and the strings and TimeStamp start null until loaded or
        /// set.
        /// </summary>
        private int id;
        private byte[] timeStamp;
        private string cst;
        private string descricao;
        private bool isIBSCBS;
        private bool isIBSCBSMono;
        private bool isRed;
        private bool isDif;
        private bool isTransfCred;
        private bool isCredPresIBSZFM;
        private bool isAjusteCompet;

        /// <summary>
        /// The parameterless constructor lets LINQ to SQL create the entity when materializing
        /// rows, before it fills in the columns.
        /// </summary>
        public SituacaoTributariaEntity() { }
    }
}
