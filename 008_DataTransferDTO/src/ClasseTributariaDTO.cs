/*
 * Plain data with no logic: codes, names, flags and dates are stored as given and nothing here
 * derives one value from another.
 */
using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A tax class (cClassTrib) of IBS/CBS: its situation code, reduction percentages, the
    /// groups it allows and the documents it may appear on.
    /// </summary>
    public class ClasseTributariaDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public int IdCST { get; set; }
        public string Codigo { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }
        public string Tipo { get; set; }
        /// <summary>
        /// The reduction percentages are nullable, so a missing percentage stays distinct from a
        /// reduction of zero.
        /// </summary>
        public decimal? PRedIBS { get; set; }
        public decimal? PRedCBS { get; set; }
        public string IndRedutorBC { get; set; }
        /// <summary>
        /// Each Isg flag is an independent boolean for the group named after the prefix, so any
        /// number of groups, including none, may be allowed at once.
        /// </summary>
        public bool IsgTribRegular { get; set; }
        public bool IsgCredPresOper { get; set; }
        public bool IsgMonoPadrao { get; set; }
        public bool IsgMonoReten { get; set; }
        public bool IsgMonoRet { get; set; }
        public bool IsgMonoDif { get; set; }
        public bool IsgEstornoCred { get; set; }
        public string CreditoPara { get; set; }
        /// <summary>
        /// The validity and update dates are nullable, so a class may come with no start, end or
        /// update date.
        /// </summary>
        public DateTime? InicioVigencia { get; set; }
        public DateTime? FimVigencia { get; set; }
        public DateTime? DataAtualizacao { get; set; }
        /// <summary>
        /// One independent flag per document type; a class can be marked for any number of them,
        /// including none.
        /// </summary>
        public bool IsNFeABI { get; set; }
        public bool IsNFe { get; set; }
        public bool IsNFCe { get; set; }
        public bool IsCTe { get; set; }
        public bool IsCTeOS { get; set; }
        public bool IsBPe { get; set; }
        public bool IsBPeTA { get; set; }
        public bool IsBPeTM { get; set; }
        public bool IsNF3e { get; set; }
        public bool IsNFSe { get; set; }
        public bool IsNFSeVia { get; set; }
        public bool IsNFCom { get; set; }
        public bool IsNFAg { get; set; }
        public bool IsNFGas { get; set; }
        public bool IsDERE { get; set; }
    }
}
