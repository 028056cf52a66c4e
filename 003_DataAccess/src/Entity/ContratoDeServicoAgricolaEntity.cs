/*
 * Maps one row of the ContratoDeServicoAgricola table to an object through LINQ to SQL attributes.
 * Each row holds the company and supplier ids, the contract number, the start and end dates, notes
 * and status. Every setter follows one pattern: it compares the new value with the backing field
 * and, only when they differ, stores it and calls OnPropertyChanged with a lambda naming that
 * property, so assigning an equal value notifies nothing. ContratosDeServicosAgricolasReader joins
 * IdEmpresa and IdFornecedor against the company and supplier tables to build its listing.
 */
using System;
using Domain.entity;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace DataAccess.Entity
{
    [Table(Name = "ContratoDeServicoAgricola")]
    public class ContratoDeServicoAgricolaEntity : BasicEntity
    {
        private int _Id;

        /// <summary>
        /// IsDbGenerated lets the database assign the key on insert and LINQ to SQL reads it back
        /// into this property, so a new entity's Id starts at 0 until it is submitted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id {
            get{return _Id;}
            set
            {
                if (_Id != value)
                {

                    _Id = value;
                    this.OnPropertyChanged(() => this.Id);
                }
            }
        }

        private byte[] _TimeStamp;

        /// <summary>
        /// IsVersion marks the row-version column that LINQ to SQL checks on update and delete to
        /// detect concurrent changes; the database fills it.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp {
            get{return _TimeStamp;}
            set
            {
                // This compares array references, not contents, so assigning a new array holding
                // the same bytes still counts as a change and notifies.
                if (_TimeStamp != value)
                {

                    _TimeStamp = value;
                    this.OnPropertyChanged(() => this.TimeStamp);
                }
            }
        }

        private int _IdEmpresa;

        [Column]
        public int IdEmpresa {
            get{return _IdEmpresa;}
            set
            {
                if (_IdEmpresa != value)
                {

                    _IdEmpresa = value;
                    this.OnPropertyChanged(() => this.IdEmpresa);
                }
            }
        }

        private int _IdFornecedor;

        [Column]
        public int IdFornecedor {
            get{return _IdFornecedor;}
            set
            {
                if (_IdFornecedor != value)
                {

                    _IdFornecedor = value;
                    this.OnPropertyChanged(() => this.IdFornecedor);
                }
            }
        }

        private string _NumeroContrato;

        [Column]
        public string NumeroContrato {
            get{return _NumeroContrato;}
            set
            {
                // Ordinal comparison is case-sensitive, so changing "abc" to "ABC" notifies, while
                // null to null does not.
                if (!String.Equals(_NumeroContrato, value, StringComparison.Ordinal))
                {

                    _NumeroContrato = value;
                    this.OnPropertyChanged(() => this.NumeroContrato);
                }
            }
        }

        private DateTime _DataInicio;

        [Column]
        public DateTime DataInicio {
            get{return _DataInicio;}
            set
            {
                // DateTime.Equals compares ticks only, so a value that differs just in Kind (local
                // versus UTC with the same ticks) is treated as unchanged.
                if (!DateTime.Equals(_DataInicio, value))
                {

                    _DataInicio = value;
                    this.OnPropertyChanged(() => this.DataInicio);
                }
            }
        }

        private DateTime _DataTermino;

        [Column]
        public DateTime DataTermino {
            get{return _DataTermino;}
            set
            {
                if (!DateTime.Equals(_DataTermino, value))
                {

                    _DataTermino = value;
                    this.OnPropertyChanged(() => this.DataTermino);
                }
            }
        }

        private string _Observacao;

        [Column]
        public string Observacao {
            get{return _Observacao;}
            set
            {
                if (!String.Equals(_Observacao, value, StringComparison.Ordinal))
                {

                    _Observacao = value;
                    this.OnPropertyChanged(() => this.Observacao);
                }
            }
        }

        private string _Situacao;

        [Column]
        public string Situacao {
            get{return _Situacao;}
            set
            {
                if (!String.Equals(_Situacao, value, StringComparison.Ordinal))
                {

                    _Situacao = value;
                    this.OnPropertyChanged(() => this.Situacao);
                }
            }
        }
    }
}
