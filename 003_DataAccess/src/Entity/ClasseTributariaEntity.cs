using Domain.entity;
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace DataAccess.Entity
{
    /// <summary>
    /// Maps one tax classification row. Every setter returns early when the value is unchanged, so
    /// OnPropertyChanged fires only on a real change and unchanged fields are never reported as
    /// edited.
    /// </summary>
    [Table(Name = "ClasseTributaria")]
    public class ClasseTributariaEntity : BasicEntity
    {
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
        /// The database assigns the key on insert. The value set here before saving is replaced by
        /// the generated one afterwards, and that assignment also raises a change notification.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id
        {
            get { return id; }
            set
            {
                if (id == value)
                    return;

                id = value;
                OnPropertyChanged(__metadata.Id.Name);
            }
        }

        /// <summary>
        /// Version column used by LINQ to SQL for optimistic concurrency. An update whose stored
        /// version no longer matches this value fails with a change conflict instead of
        /// overwriting.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get { return timeStamp; }
            set
            {
                // object.Equals on arrays compares references. A new array holding the same bytes
                // still counts as a change and raises the notification.
                if (object.Equals(timeStamp, value))
                    return;

                timeStamp = value;
                OnPropertyChanged(__metadata.TimeStamp.Name);
            }
        }

        [Column()]
        public int IdCST
        {
            get { return idCST; }
            set
            {
                if (idCST == value)
                    return;

                idCST = value;
                OnPropertyChanged(__metadata.IdCST.Name);
            }
        }

        [Column()]
        public string Codigo
        {
            get { return codigo; }
            set
            {
                // Ordinal comparison, so case counts. Going from "a" to "A" is a change, while
                // null to null is not. Null to an empty string is also a change.
                if (string.Equals(codigo, value, StringComparison.Ordinal))
                    return;

                codigo = value;
                OnPropertyChanged(__metadata.Codigo.Name);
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
                OnPropertyChanged(__metadata.Nome.Name);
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
                OnPropertyChanged(__metadata.Descricao.Name);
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
                OnPropertyChanged(__metadata.Tipo.Name);
            }
        }

        [Column()]
        public decimal? PRedIBS
        {
            get { return pRedIBS; }
            set
            {
                // Nullable.Equals treats two nulls as equal, and treats null and 0 as different.
                // Clearing a reduction percentage to null is therefore reported even when the old
                // value was 0.
                if (Nullable.Equals(pRedIBS, value))
                    return;

                pRedIBS = value;
                OnPropertyChanged(__metadata.PRedIBS.Name);
            }
        }

        [Column()]
        public decimal? PRedCBS
        {
            get { return pRedCBS; }
            set
            {
                if (Nullable.Equals(pRedCBS, value))
                    return;

                pRedCBS = value;
                OnPropertyChanged(__metadata.PRedCBS.Name);
            }
        }

        [Column()]
        public string IndRedutorBC
        {
            get { return indRedutorBC; }
            set
            {
                if (string.Equals(indRedutorBC, value, StringComparison.Ordinal))
                    return;

                indRedutorBC = value;
                OnPropertyChanged(__metadata.IndRedutorBC.Name);
            }
        }

        /// <summary>
        /// The column is stored as smallint while the property exposes bool. LINQ to SQL converts
        /// between them, so queries and inserts use the numeric column type.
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
                OnPropertyChanged(__metadata.IsgTribRegular.Name);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsgCredPresOper
        {
            get { return isgCredPresOper; }
            set
            {
                if (isgCredPresOper == value)
                    return;

                isgCredPresOper = value;
                OnPropertyChanged(__metadata.IsgCredPresOper.Name);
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
                OnPropertyChanged(__metadata.IsgMonoPadrao.Name);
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
                OnPropertyChanged(__metadata.IsgMonoReten.Name);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsgMonoRet
        {
            get { return isgMonoRet; }
            set
            {
                if (isgMonoRet == value)
                    return;

                isgMonoRet = value;
                OnPropertyChanged(__metadata.IsgMonoRet.Name);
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
                OnPropertyChanged(__metadata.IsgMonoDif.Name);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsgEstornoCred
        {
            get { return isgEstornoCred; }
            set
            {
                if (isgEstornoCred == value)
                    return;

                isgEstornoCred = value;
                OnPropertyChanged(__metadata.IsgEstornoCred.Name);
            }
        }

        [Column()]
        public string CreditoPara
        {
            get { return creditoPara; }
            set
            {
                if (string.Equals(creditoPara, value, StringComparison.Ordinal))
                    return;

                creditoPara = value;
                OnPropertyChanged(__metadata.CreditoPara.Name);
            }
        }

        /// <summary>
        /// Start and end of validity may each be null. This class does not check that the start
        /// comes before the end.
        /// </summary>
        [Column()]
        public DateTime? InicioVigencia
        {
            get { return inicioVigencia; }
            set
            {
                // DateTime equality compares ticks only, ignoring Kind. The same instant marked
                // Local and Utc counts as equal and raises no notification.
                if (Nullable.Equals(inicioVigencia, value))
                    return;

                inicioVigencia = value;
                OnPropertyChanged(__metadata.InicioVigencia.Name);
            }
        }

        [Column()]
        public DateTime? FimVigencia
        {
            get { return fimVigencia; }
            set
            {
                if (Nullable.Equals(fimVigencia, value))
                    return;

                fimVigencia = value;
                OnPropertyChanged(__metadata.FimVigencia.Name);
            }
        }

        [Column()]
        public DateTime? DataAtualizacao
        {
            get { return dataAtualizacao; }
            set
            {
                if (Nullable.Equals(dataAtualizacao, value))
                    return;

                dataAtualizacao = value;
                OnPropertyChanged(__metadata.DataAtualizacao.Name);
            }
        }

        /// <summary>
        /// This flag and the ones below mark which fiscal document types the classification applies
        /// to. Each flag is an independent smallint column, so any combination, including none, can
        /// be stored.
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
                OnPropertyChanged(__metadata.IsNFeABI.Name);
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
                OnPropertyChanged(__metadata.IsNFe.Name);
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
                OnPropertyChanged(__metadata.IsNFCe.Name);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsCTe
        {
            get { return isCTe; }
            set
            {
                if (isCTe == value)
                    return;

                isCTe = value;
                OnPropertyChanged(__metadata.IsCTe.Name);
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
                OnPropertyChanged(__metadata.IsCTeOS.Name);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsBPe
        {
            get { return isBPe; }
            set
            {
                if (isBPe == value)
                    return;

                isBPe = value;
                OnPropertyChanged(__metadata.IsBPe.Name);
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
                OnPropertyChanged(__metadata.IsBPeTA.Name);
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
                OnPropertyChanged(__metadata.IsBPeTM.Name);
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
                OnPropertyChanged(__metadata.IsNF3e.Name);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsNFSe
        {
            get { return isNFSe; }
            set
            {
                if (isNFSe == value)
                    return;

                isNFSe = value;
                OnPropertyChanged(__metadata.IsNFSe.Name);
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
                OnPropertyChanged(__metadata.IsNFSeVia.Name);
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
                OnPropertyChanged(__metadata.IsNFCom.Name);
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
                OnPropertyChanged(__metadata.IsNFAg.Name);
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
                OnPropertyChanged(__metadata.IsNFGas.Name);
            }
        }

        [Column(DbType = "smallint")]
        public bool IsDERE
        {
            get { return isDERE; }
            set
            {
                if (isDERE == value)
                    return;

                isDERE = value;
                OnPropertyChanged(__metadata.IsDERE.Name);
            }
        }

    }
}
