/*
 * Maps one row of OperacaoDeContratoDeServicoAgricola, an operation line tied to a contract by
 * IdContratoDeServicoAgricola, with operation, crop and unit ids plus quantity, unit value and
 * total. Setters store a value and call OnPropertyChanged only when it differs from the current
 * one. BOChanged lets this entity follow another object's contract id: attached as a
 * PropertyChanged handler on that object, it copies the sender's IdContrato into
 * IdContratoDeServicoAgricola whenever that property is reported as changed. Nothing here derives
 * ValorTotal from Quantidade and Valor; all three are stored exactly as assigned.
 */
using System;
using Domain.entity;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Domain.sysUtils;
using System.ComponentModel;
using Bibliotecas.sysUtil;

namespace DataAccess.Entity
{
    [Table(Name = "OperacaoDeContratoDeServicoAgricola")]
    public class OperacaoDeContratoDeServicoAgricolaEntity : BasicEntity
    {
        /// <summary>
        /// Reads IdContrato from the sender by reflection, so any sender type that exposes a
        /// readable int property of that name works. PropertyName must match "IdContrato" exactly,
        /// and all other notifications are ignored.
        /// </summary>
        public void BOChanged (Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IdContrato")
            {
                // If the sender is null, has no IdContrato property, or holds a value that is not
                // a boxed int, the exception is swallowed and the current id stays as it was.
                // Copying an id equal to the current one raises no further notification.
                try 
                {
                    this.IdContratoDeServicoAgricola = 
                       (int)sender.GetType().GetProperty("IdContrato").GetValue (sender, null);
                }
                catch
                {

                }    
            }
        }
        
        private int _Id;


        /// <summary>
        /// The database assigns this key on insert, as in the contract entity.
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

        [Column(IsVersion = true)]
        public override byte[] TimeStamp {
            get{return _TimeStamp;}
            set
            {
                // This compares array references, so a new array with identical bytes still
                // notifies.
                if (_TimeStamp != value)
                {

                    _TimeStamp = value;
                    this.OnPropertyChanged(() => this.TimeStamp);
                }
            }
        }

        private int _IdContratoDeServicoAgricola;

        [Column]
        public int IdContratoDeServicoAgricola {
            get{return _IdContratoDeServicoAgricola;}
            set
            {
                if (_IdContratoDeServicoAgricola != value)
                {

                    _IdContratoDeServicoAgricola = value;
                    this.OnPropertyChanged(() => this.IdContratoDeServicoAgricola);
                }
            }
        }

        private int _IdOperacaoAgricola;

        [Column]
        public int IdOperacaoAgricola {
            get{return _IdOperacaoAgricola;}
            set
            {
                if (_IdOperacaoAgricola != value)
                {

                    _IdOperacaoAgricola = value;
                    this.OnPropertyChanged(() => this.IdOperacaoAgricola);
                }
            }
        }

        private int _IdCultura;

        [Column]
        public int IdCultura {
            get{return _IdCultura;}
            set
            {
                if (_IdCultura != value)
                {

                    _IdCultura = value;
                    this.OnPropertyChanged(() => this.IdCultura);
                }
            }
        }

        private int _IdUnidadeDeMedida;

        [Column]
        public int IdUnidadeDeMedida {
            get{return _IdUnidadeDeMedida;}
            set
            {
                if (_IdUnidadeDeMedida != value)
                {

                    _IdUnidadeDeMedida = value;
                    this.OnPropertyChanged(() => this.IdUnidadeDeMedida);
                }
            }
        }

        private decimal _Quantidade;

        [Column]
        public decimal Quantidade {
            get{return _Quantidade;}
            set
            {
                // Decimal equality ignores scale, so changing 2.0 to 2.00 counts as unchanged and
                // raises no notification.
                if (!Decimal.Equals(_Quantidade, value))
                {

                    _Quantidade = value;
                    this.OnPropertyChanged(() => this.Quantidade);
                }
            }
        }

        private decimal _Valor;

        [Column]
        public decimal Valor {
            get{return _Valor;}
            set
            {
                if (!Decimal.Equals(_Valor, value))
                {

                    _Valor = value;
                    this.OnPropertyChanged(() => this.Valor);
                }
            }
        }

        private decimal _ValorTotal;

        [Column]
        public decimal ValorTotal {
            get{return _ValorTotal;}
            set
            {
                if (!Decimal.Equals(_ValorTotal, value))
                {

                    _ValorTotal = value;
                    this.OnPropertyChanged(() => this.ValorTotal);
                }
            }
        }
    }
}
