/*
 * Maps one row of the ClasseTributaria table to an object through LINQ to SQL attributes, so the
 * data context can read rows into instances and write changes back. Each mapped property wraps a
 * private field. Its setter returns early when the new value equals the current one, and otherwise
 * stores the value and calls OnPropertyChanged with the matching PropertyNames member. Equality
 * depends on the type: ordinal for strings, Nullable.Equals for decimals and dates, and reference
 * equality for the byte-array version stamp. No property reads or depends on another, so callers
 * may set them in any order.
 */
using Domain.entity;
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace DataAccess.Entity
{
    /// <summary>
    /// The Table attribute binds the class to the ClasseTributaria table. Properties marked with
    /// Column take part in queries, inserts and updates, and members without it are ignored by the
    /// mapping.
    /// </summary>
    [Table(Name = "ClasseTributaria")]
    public class ClasseTributariaEntity : BasicEntity
    {
        /// <summary>
        /// These are backing fields for the mapped properties. Writing a field directly bypasses
        /// the equality guard and the change notification in its setter, so code that must notify
        /// should go through the property.
        /// </summary>
        int id;
        byte[] timeStamp;
        int idCST;
        string codigo;
        string nome;
        string descricao;
        string tipo;
        decimal? pRedIBS;
        decimal? pRedCBS;
        string indRedutorBC;
        bool isgTribRegular;
        bool isgCredPresOper;
        bool isgMonoPadrao;
        bool isgMonoReten;
        bool isgMonoRet;
        bool isgMonoDif;
        bool isgEstornoCred;
        string creditoPara;
        DateTime? inicioVigencia;
        DateTime? fimVigencia;
        DateTime? dataAtualizacao;
        bool isNFeABI;
        bool isNFe;
        bool isNFCe;
        bool isCTe;
        bool isCTeOS;
        bool isBPe;
        bool isBPeTA;
        bool isBPeTM;
        bool isNF3e;
        bool isNFSe;
        bool isNFSeVia;
        bool isNFCom;
        bool isNFAg;
        bool isNFGas;
        bool isDERE;

        /// <summary>
        /// Because the value is database generated, it is not sent on insert. LINQ to SQL reads the
        /// new key back after the insert, and since no Storage field is named it assigns it through
        /// this setter, which raises the notification.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id
        {
            get { return id; }
            set
            {
                // Every setter starts with this guard. Assigning the value a property already
                // holds is a no-op and fires no notification, so repeated assignments from binding
                // or loading do not mark anything as changed.
                if (id == value)
                    return;

                id = value;
                OnPropertyChanged(PropertyNames.Id);
            }
        }

        /// <summary>
        /// As the version column, LINQ to SQL compares this value during update and delete to
        /// detect whether another writer changed the row since it was read. It also refreshes the
        /// value after a successful write.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get { return timeStamp; }
            set
            {
                // object.Equals on two arrays compares references, not contents. Two separate
                // arrays holding the same bytes therefore count as different, so assigning a
                // freshly read copy stores it and raises the notification.
                if (object.Equals(timeStamp, value))
                    return;

                timeStamp = value;
                OnPropertyChanged(PropertyNames.TimeStamp);
            }
        }

        /// <summary>
        /// This is a plain integer column. A new instance holds 0 until a caller or a loaded row
        /// sets it.
        /// </summary>
        [Column()]
        public int IdCST
        {
            get { return idCST; }
            set
            {
                if (idCST == value)
                    return;

                idCST = value;
                OnPropertyChanged(PropertyNames.IdCST);
            }
        }

        [Column()]
        public string Codigo
        {
            get { return codigo; }
            set
            {
                // The ordinal comparison is case sensitive, so changing "a1" to "A1" stores and
                // notifies. Null and the empty string are also unequal here, so replacing null
                // with "" counts as a change.
                if (string.Equals(codigo, value, StringComparison.Ordinal))
                    return;

                codigo = value;
                OnPropertyChanged(PropertyNames.Codigo);
            }
        }

        [Column()]
        public string Nome
        {
            get { return nome; }
            set
            {
                if (string.Equals(nome, value, StringComparison.Ordinal))
                    return;

                nome = value;
                OnPropertyChanged(PropertyNames.Nome);
            }
        }

        [Column()]
        public string Descricao
        {
            get { return descricao; }
            set
            {
                if (string.Equals(descricao, value, StringComparison.Ordinal))
                    return;

                descricao = value;
                OnPropertyChanged(PropertyNames.Descricao);
            }
        }

        [Column()]
        public string Tipo
        {
            get { return tipo; }
            set
            {
                if (string.Equals(tipo, value, StringComparison.Ordinal))
                    return;

                tipo = value;
                OnPropertyChanged(PropertyNames.Tipo);
            }
        }

        /// <summary>
        /// This nullable decimal column maps null to a database NULL.
        /// </summary>
        [Column()]
        public decimal? PRedIBS
        {
            get { return pRedIBS; }
            set
            {
                // Decimal equality compares numeric value and ignores scale. Setting 12.50m when
                // 12.5m is held returns early and keeps 12.5m, while going from null to 0m is a
                // change because null never equals a value.
                if (Nullable.Equals(pRedIBS, value))
                    return;

                pRedIBS = value;
                OnPropertyChanged(PropertyNames.PRedIBS);
            }
        }

        /// <summary>
        /// This uses the same nullable decimal rules as PRedIBS. A value that differs only in
        /// trailing zeros is not stored.
        /// </summary>
        [Column()]
        public decimal? PRedCBS
        {
            get { return pRedCBS; }
            set
            {
                if (Nullable.Equals(pRedCBS, value))
                    return;

                pRedCBS = value;
                OnPropertyChanged(PropertyNames.PRedCBS);
            }
        }

        /// <summary>
        /// This is a free-text column compared ordinally, like the other string properties, so case
        /// and null-versus-empty differences count as changes.
        /// </summary>
        [Column()]
        public string IndRedutorBC
        {
            get { return indRedutorBC; }
            set
            {
                if (string.Equals(indRedutorBC, value, StringComparison.Ordinal))
                    return;

                indRedutorBC = value;
                OnPropertyChanged(PropertyNames.IndRedutorBC);
            }
        }

        /// <summary>
        /// The DbType tells LINQ to SQL that the column is a smallint. The bool property is
        /// converted to and from that integer type when rows are read and written.
        /// </summary>
        [Column(DbType = "smallint")]
        public bool IsgTribRegular
        {
            get { return isgTribRegular; }
            set
            {
                if (isgTribRegular == value)
                    return;

                isgTribRegular = value;
                OnPropertyChanged(PropertyNames.IsgTribRegular);
            }
        }

        /// <summary>
        /// This is the same smallint-backed flag pattern as IsgTribRegular. Each flag is
        /// independent, and a new instance starts at false.
        /// </summary>
        [Column(DbType = "smallint")]
        public bool IsgCredPresOper
        {
            get { return isgCredPresOper; }
            set
            {
                if (isgCredPresOper == value)
                    return;

                isgCredPresOper = value;
                OnPropertyChanged(PropertyNames.IsgCredPresOper);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsgMonoPadrao
        {
            get { return isgMonoPadrao; }
            set
            {
                if (isgMonoPadrao == value)
                    return;

                isgMonoPadrao = value;
                OnPropertyChanged(PropertyNames.IsgMonoPadrao);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsgMonoReten
        {
            get { return isgMonoReten; }
            set
            {
                if (isgMonoReten == value)
                    return;

                isgMonoReten = value;
                OnPropertyChanged(PropertyNames.IsgMonoReten);
            }
        }

        /// <summary>
        /// IsgMonoRet and IsgMonoReten are separate columns with separate fields and notification
        /// names. Setting one does not affect the other.
        /// </summary>
        [Column(DbType = "smallint")]
        public bool IsgMonoRet
        {
            get { return isgMonoRet; }
            set
            {
                if (isgMonoRet == value)
                    return;

                isgMonoRet = value;
                OnPropertyChanged(PropertyNames.IsgMonoRet);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsgMonoDif
        {
            get { return isgMonoDif; }
            set
            {
                if (isgMonoDif == value)
                    return;

                isgMonoDif = value;
                OnPropertyChanged(PropertyNames.IsgMonoDif);
            }
        }

        /// <summary>
        /// This is the last of the Isg flags, mapped to a smallint column like the others.
        /// </summary>
        [Column(DbType = "smallint")]
        public bool IsgEstornoCred
        {
            get { return isgEstornoCred; }
            set
            {
                if (isgEstornoCred == value)
                    return;

                isgEstornoCred = value;
                OnPropertyChanged(PropertyNames.IsgEstornoCred);
            }
        }

        /// <summary>
        /// This string column uses the same ordinal equality guard as the other text properties.
        /// </summary>
        [Column()]
        public string CreditoPara
        {
            get { return creditoPara; }
            set
            {
                if (string.Equals(creditoPara, value, StringComparison.Ordinal))
                    return;

                creditoPara = value;
                OnPropertyChanged(PropertyNames.CreditoPara);
            }
        }

        /// <summary>
        /// This nullable date column maps null to a database NULL.
        /// </summary>
        [Column()]
        public DateTime? InicioVigencia
        {
            get { return inicioVigencia; }
            set
            {
                // Nullable.Equals on DateTime compares ticks only and ignores Kind. A Local and a
                // Utc value with identical ticks count as equal, so the second assignment is
                // dropped and the original Kind is kept.
                if (Nullable.Equals(inicioVigencia, value))
                    return;

                inicioVigencia = value;
                OnPropertyChanged(PropertyNames.InicioVigencia);
            }
        }

        /// <summary>
        /// The setters do not check this value against InicioVigencia, so the two dates can be
        /// assigned in either order without an intermediate failure.
        /// </summary>
        [Column()]
        public DateTime? FimVigencia
        {
            get { return fimVigencia; }
            set
            {
                if (Nullable.Equals(fimVigencia, value))
                    return;

                fimVigencia = value;
                OnPropertyChanged(PropertyNames.FimVigencia);
            }
        }

        /// <summary>
        /// This class changes the value only when a caller assigns it. Nothing in the setters of
        /// other properties updates it.
        /// </summary>
        [Column()]
        public DateTime? DataAtualizacao
        {
            get { return dataAtualizacao; }
            set
            {
                if (Nullable.Equals(dataAtualizacao, value))
                    return;

                dataAtualizacao = value;
                OnPropertyChanged(PropertyNames.DataAtualizacao);
            }
        }

        /// <summary>
        /// The flags from here to the end of the class follow one pattern. Each is a bool stored in
        /// a smallint column with its own field and notification name, and each defaults to false
        /// on a new instance.
        /// </summary>
        [Column(DbType = "smallint")]
        public bool IsNFeABI
        {
            get { return isNFeABI; }
            set
            {
                if (isNFeABI == value)
                    return;

                isNFeABI = value;
                OnPropertyChanged(PropertyNames.IsNFeABI);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsNFe
        {
            get { return isNFe; }
            set
            {
                if (isNFe == value)
                    return;

                isNFe = value;
                OnPropertyChanged(PropertyNames.IsNFe);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsNFCe
        {
            get { return isNFCe; }
            set
            {
                if (isNFCe == value)
                    return;

                isNFCe = value;
                OnPropertyChanged(PropertyNames.IsNFCe);
            }
        }

        /// <summary>
        /// This is an independent smallint-backed flag, and setting it does not alter IsCTeOS.
        /// </summary>
        [Column(DbType = "smallint")]
        public bool IsCTe
        {
            get { return isCTe; }
            set
            {
                if (isCTe == value)
                    return;

                isCTe = value;
                OnPropertyChanged(PropertyNames.IsCTe);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsCTeOS
        {
            get { return isCTeOS; }
            set
            {
                if (isCTeOS == value)
                    return;

                isCTeOS = value;
                OnPropertyChanged(PropertyNames.IsCTeOS);
            }
        }

        /// <summary>
        /// IsBPe, IsBPeTA and IsBPeTM are three separate columns. Each has its own guard, and none
        /// of them is derived from another.
        /// </summary>
        [Column(DbType = "smallint")]
        public bool IsBPe
        {
            get { return isBPe; }
            set
            {
                if (isBPe == value)
                    return;

                isBPe = value;
                OnPropertyChanged(PropertyNames.IsBPe);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsBPeTA
        {
            get { return isBPeTA; }
            set
            {
                if (isBPeTA == value)
                    return;

                isBPeTA = value;
                OnPropertyChanged(PropertyNames.IsBPeTA);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsBPeTM
        {
            get { return isBPeTM; }
            set
            {
                if (isBPeTM == value)
                    return;

                isBPeTM = value;
                OnPropertyChanged(PropertyNames.IsBPeTM);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsNF3e
        {
            get { return isNF3e; }
            set
            {
                if (isNF3e == value)
                    return;

                isNF3e = value;
                OnPropertyChanged(PropertyNames.IsNF3e);
            }
        }

        /// <summary>
        /// This is a smallint-backed flag separate from IsNFSeVia. Each of the two raises only its
        /// own notification.
        /// </summary>
        [Column(DbType = "smallint")]
        public bool IsNFSe
        {
            get { return isNFSe; }
            set
            {
                if (isNFSe == value)
                    return;

                isNFSe = value;
                OnPropertyChanged(PropertyNames.IsNFSe);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsNFSeVia
        {
            get { return isNFSeVia; }
            set
            {
                if (isNFSeVia == value)
                    return;

                isNFSeVia = value;
                OnPropertyChanged(PropertyNames.IsNFSeVia);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsNFCom
        {
            get { return isNFCom; }
            set
            {
                if (isNFCom == value)
                    return;

                isNFCom = value;
                OnPropertyChanged(PropertyNames.IsNFCom);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsNFAg
        {
            get { return isNFAg; }
            set
            {
                if (isNFAg == value)
                    return;

                isNFAg = value;
                OnPropertyChanged(PropertyNames.IsNFAg);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsNFGas
        {
            get { return isNFGas; }
            set
            {
                if (isNFGas == value)
                    return;

                isNFGas = value;
                OnPropertyChanged(PropertyNames.IsNFGas);
            }
        }

        /// <summary>
        /// This is the final smallint-backed flag. It uses the same equal-value guard, so
        /// reassigning false on a new instance raises nothing.
        /// </summary>
        [Column(DbType = "smallint")]
        public bool IsDERE
        {
            get { return isDERE; }
            set
            {
                if (isDERE == value)
                    return;

                isDERE = value;
                OnPropertyChanged(PropertyNames.IsDERE);
            }
        }

    }
}
