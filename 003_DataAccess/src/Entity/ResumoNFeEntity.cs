/*
 * Holds one NF-e summary row for LINQ to SQL, with the issuer's identifiers, issue date, value, a
 * numeric situation and manifestation code, and the full XML text in ArquivoXml. Every property
 * follows the same pattern: compare with the private backing field, return early on equality, and
 * otherwise store the value and call the inherited NotifyPropertyChanged with the property name.
 * Id is generated by the database on insert, and TimeStamp is the version column LINQ to SQL uses
 * for concurrency checks. The issuer's Cnpj and Cpf sit in separate columns, while the recipient
 * uses a single CnpjCpfDestinatario column.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// The summary of an NF-e issued against one of our companies, kept from the SEFAZ document distribution (or from its XML): issuer, value, situation, the recipient's manifestation and, once read, the whole XML.
    /// </summary>
    [Table(Name = "ResumoNFe")]
    public class ResumoNFeEntity : BasicEntity
    {
        /// <summary>
        /// On a new instance the strings and DataDoRecebimento are null, the ints and Valor are 0,
        /// and DataDeEmissao is DateTime.MinValue.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private string _uid;
        private string _nsu;
        private string _chaveDeAcesso;
        private string _cnpj;
        private string _cpf;
        private string _razaoSocial;
        private string _inscricaoEstadual;
        private DateTime _dataDeEmissao;
        private int _tipoDeOperacao;
        private decimal _valor;
        private string _digestValue;
        private DateTime? _dataDoRecebimento;
        private int _situacaoNFe;
        private int _codigoManifestacao;
        private string _cnpjCpfDestinatario;
        private string _arquivoXml;
        private string _numeroNotaFiscal;
        private string _serieNotaFiscal;
        private string _inscricaoEstadualDestinatario;
        private string _naturezaDaOperacao;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        /// <summary>
        /// Arrays are compared by reference, so a freshly read array with the same bytes still
        /// notifies.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column]
        public string Uid { get => _uid; set { if (String.Equals(_uid, value, StringComparison.Ordinal)) return; _uid = value; NotifyPropertyChanged(nameof(Uid)); } }

        /// <summary>
        /// Nsu is a string, so leading zeros are kept and comparison is ordinal, not numeric:
        /// "0001" and "1" are different.
        /// </summary>
        [Column]
        public string Nsu { get => _nsu; set { if (String.Equals(_nsu, value, StringComparison.Ordinal)) return; _nsu = value; NotifyPropertyChanged(nameof(Nsu)); } }

        [Column]
        public string ChaveDeAcesso { get => _chaveDeAcesso; set { if (String.Equals(_chaveDeAcesso, value, StringComparison.Ordinal)) return; _chaveDeAcesso = value; NotifyPropertyChanged(nameof(ChaveDeAcesso)); } }

        [Column]
        public string Cnpj { get => _cnpj; set { if (String.Equals(_cnpj, value, StringComparison.Ordinal)) return; _cnpj = value; NotifyPropertyChanged(nameof(Cnpj)); } }

        [Column]
        public string Cpf { get => _cpf; set { if (String.Equals(_cpf, value, StringComparison.Ordinal)) return; _cpf = value; NotifyPropertyChanged(nameof(Cpf)); } }

        [Column]
        public string RazaoSocial { get => _razaoSocial; set { if (String.Equals(_razaoSocial, value, StringComparison.Ordinal)) return; _razaoSocial = value; NotifyPropertyChanged(nameof(RazaoSocial)); } }

        [Column]
        public string InscricaoEstadual { get => _inscricaoEstadual; set { if (String.Equals(_inscricaoEstadual, value, StringComparison.Ordinal)) return; _inscricaoEstadual = value; NotifyPropertyChanged(nameof(InscricaoEstadual)); } }

        /// <summary>
        /// DateTime == ignores Kind and compares ticks, so reassigning equal ticks with another
        /// Kind is skipped.
        /// </summary>
        [Column]
        public DateTime DataDeEmissao { get => _dataDeEmissao; set { if (_dataDeEmissao == value) return; _dataDeEmissao = value; NotifyPropertyChanged(nameof(DataDeEmissao)); } }

        /// <summary>
        /// The value is stored as a raw int; no mapping of its values is done here.
        /// </summary>
        [Column]
        public int TipoDeOperacao { get => _tipoDeOperacao; set { if (_tipoDeOperacao == value) return; _tipoDeOperacao = value; NotifyPropertyChanged(nameof(TipoDeOperacao)); } }

        /// <summary>
        /// Decimal equality ignores scale, so 150.0 over a stored 150.00 is skipped and the old
        /// scale remains.
        /// </summary>
        [Column]
        public decimal Valor { get => _valor; set { if (_valor == value) return; _valor = value; NotifyPropertyChanged(nameof(Valor)); } }

        [Column]
        public string DigestValue { get => _digestValue; set { if (String.Equals(_digestValue, value, StringComparison.Ordinal)) return; _digestValue = value; NotifyPropertyChanged(nameof(DigestValue)); } }

        /// <summary>
        /// With object.Equals on boxed DateTime? values, null and null are equal, while null and a
        /// date are not.
        /// </summary>
        [Column]
        public DateTime? DataDoRecebimento { get => _dataDoRecebimento; set { if (Equals(_dataDoRecebimento, value)) return; _dataDoRecebimento = value; NotifyPropertyChanged(nameof(DataDoRecebimento)); } }

        /// <summary>
        /// SituacaoNFe and CodigoManifestacao are plain ints; their meaning is not decoded here and
        /// any value is accepted.
        /// </summary>
        [Column]
        public int SituacaoNFe { get => _situacaoNFe; set { if (_situacaoNFe == value) return; _situacaoNFe = value; NotifyPropertyChanged(nameof(SituacaoNFe)); } }

        [Column]
        public int CodigoManifestacao { get => _codigoManifestacao; set { if (_codigoManifestacao == value) return; _codigoManifestacao = value; NotifyPropertyChanged(nameof(CodigoManifestacao)); } }

        [Column]
        public string CnpjCpfDestinatario { get => _cnpjCpfDestinatario; set { if (String.Equals(_cnpjCpfDestinatario, value, StringComparison.Ordinal)) return; _cnpjCpfDestinatario = value; NotifyPropertyChanged(nameof(CnpjCpfDestinatario)); } }

        /// <summary>
        /// Comparing a large XML string walks it character by character when the lengths match, and
        /// null and an empty string count as different.
        /// </summary>
        [Column]
        public string ArquivoXml { get => _arquivoXml; set { if (String.Equals(_arquivoXml, value, StringComparison.Ordinal)) return; _arquivoXml = value; NotifyPropertyChanged(nameof(ArquivoXml)); } }

        /// <summary>
        /// Number and series are strings, so "001" and "1" differ under the ordinal check.
        /// </summary>
        [Column]
        public string NumeroNotaFiscal { get => _numeroNotaFiscal; set { if (String.Equals(_numeroNotaFiscal, value, StringComparison.Ordinal)) return; _numeroNotaFiscal = value; NotifyPropertyChanged(nameof(NumeroNotaFiscal)); } }

        [Column]
        public string SerieNotaFiscal { get => _serieNotaFiscal; set { if (String.Equals(_serieNotaFiscal, value, StringComparison.Ordinal)) return; _serieNotaFiscal = value; NotifyPropertyChanged(nameof(SerieNotaFiscal)); } }

        [Column]
        public string InscricaoEstadualDestinatario { get => _inscricaoEstadualDestinatario; set { if (String.Equals(_inscricaoEstadualDestinatario, value, StringComparison.Ordinal)) return; _inscricaoEstadualDestinatario = value; NotifyPropertyChanged(nameof(InscricaoEstadualDestinatario)); } }

        [Column]
        public string NaturezaDaOperacao { get => _naturezaDaOperacao; set { if (String.Equals(_naturezaDaOperacao, value, StringComparison.Ordinal)) return; _naturezaDaOperacao = value; NotifyPropertyChanged(nameof(NaturezaDaOperacao)); } }
    }
}
