/*
 * Holds one purchase requisition as a LINQ to SQL row: the database assigns Id on insert,
 * TimeStamp is the version column checked on update and delete, and IdUsuario is optional. Each
 * single-line property compares the new value with its backing field, returns early when they are
 * equal, and otherwise stores the value and calls the inherited NotifyPropertyChanged with its own
 * name.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A purchase requisition of a company: who asked, priority, its situation in the approval workflow and whether its purchase is closed.
    /// </summary>
    [Table(Name = "RequisicaoDeCompra")]
    public class RequisicaoDeCompraEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private string _uid;
        private int _idEmpresa;
        private DateTime _data;
        private int? _idUsuario;
        private string _prioridade;
        private string _observacoes;
        private string _situacao;
        private bool _isCompraEncerrada;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        /// <summary>
        /// Uid is a plain string compared ordinally; nothing here generates or validates it.
        /// </summary>
        [Column]
        public string Uid { get => _uid; set { if (String.Equals(_uid, value, StringComparison.Ordinal)) return; _uid = value; NotifyPropertyChanged(nameof(Uid)); } }

        [Column]
        public int IdEmpresa { get => _idEmpresa; set { if (_idEmpresa == value) return; _idEmpresa = value; NotifyPropertyChanged(nameof(IdEmpresa)); } }

        /// <summary>
        /// DateTime equality uses ticks only, so a value with equal ticks but another Kind is
        /// skipped.
        /// </summary>
        [Column]
        public DateTime Data { get => _data; set { if (_data == value) return; _data = value; NotifyPropertyChanged(nameof(Data)); } }

        /// <summary>
        /// The boxed comparison through object.Equals treats null and null as equal and null and
        /// any id as different, matching lifted ==.
        /// </summary>
        [Column]
        public int? IdUsuario { get => _idUsuario; set { if (Equals(_idUsuario, value)) return; _idUsuario = value; NotifyPropertyChanged(nameof(IdUsuario)); } }

        [Column]
        public string Prioridade { get => _prioridade; set { if (String.Equals(_prioridade, value, StringComparison.Ordinal)) return; _prioridade = value; NotifyPropertyChanged(nameof(Prioridade)); } }

        [Column]
        public string Observacoes { get => _observacoes; set { if (String.Equals(_observacoes, value, StringComparison.Ordinal)) return; _observacoes = value; NotifyPropertyChanged(nameof(Observacoes)); } }

        /// <summary>
        /// Situacao and Prioridade are free strings compared case-sensitively; no allowed values
        /// are checked here.
        /// </summary>
        [Column]
        public string Situacao { get => _situacao; set { if (String.Equals(_situacao, value, StringComparison.Ordinal)) return; _situacao = value; NotifyPropertyChanged(nameof(Situacao)); } }

        [Column]
        public bool IsCompraEncerrada { get => _isCompraEncerrada; set { if (_isCompraEncerrada == value) return; _isCompraEncerrada = value; NotifyPropertyChanged(nameof(IsCompraEncerrada)); } }
    }
}
