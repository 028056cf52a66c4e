/*
 * Maps a RegraDeContabilizacaoEmNaturezaDeOperacao row, linking one IdNaturezaDeOperacao to
 * optional account, product and stock-group ids. Each id is exposed through a change-notifying
 * property that stays silent when the value is unchanged. BOChanged is meant to be attached as a
 * PropertyChanged handler on another object. When that object reports that its
 * IdNaturezaDeOperacao changed, the value is copied here by reflection. This in turn raises this
 * entity's own notification if the value differs.
 */
using Domain.entity;
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Transfer;
using Transfer.EntityFunction;

namespace DataAccess.Entity
{   
    [Table(Name = "RegraDeContabilizacaoEmNaturezaDeOperacao")]
    public class RegraDeContabilizacaoEmNaturezaDeOperacaoEntity : BasicEntity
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
        public int? IdContaDebitoDoValorDaOperacao
        {
            get => idContaDebitoDoValorDaOperacao;
            set
            {
                // Nullable.Equals<int> treats two nulls as equal and null versus 0 as different.
                // Setting 0 over an empty column therefore counts as a change.
                if (Nullable.Equals<int>(idContaDebitoDoValorDaOperacao, value)) return;
                idContaDebitoDoValorDaOperacao = value;
                NotifyPropertyChanged(PropertyNames.IdContaDebitoDoValorDaOperacao);
            }
        }
        [Column()]
        public int? IdContaCreditoDoValorDaOperacao
        {
            get => idContaCreditoDoValorDaOperacao;
            set
            {
                if (Nullable.Equals<int>(idContaCreditoDoValorDaOperacao, value)) return;
                idContaCreditoDoValorDaOperacao = value;
                NotifyPropertyChanged(PropertyNames.IdContaCreditoDoValorDaOperacao);
            }
        }
        [Column()]
        public int? IdContaDebitoMovEstoque
        {
            get => idContaDebitoMovEstoque;
            set
            {
                if (Nullable.Equals<int>(idContaDebitoMovEstoque, value)) return;
                idContaDebitoMovEstoque = value;
                NotifyPropertyChanged(PropertyNames.IdContaDebitoMovEstoque);
            }
        }
        [Column()]
        public int? IdContaCreditoMovEstoque
        {
            get => idContaCreditoMovEstoque;
            set
            {
                if (Nullable.Equals<int>(idContaCreditoMovEstoque, value)) return;
                idContaCreditoMovEstoque = value;
                NotifyPropertyChanged(PropertyNames.IdContaCreditoMovEstoque);
            }
        }
        [Column()]
        public int? IdProduto
        {
            get => idProduto;
            set
            {
                if (Nullable.Equals<int>(idProduto, value)) return;
                idProduto = value;
                NotifyPropertyChanged(PropertyNames.IdProduto);
            }
        }
        [Column()]
        public int? IdGrupoDeEstoque
        {
            get => idGrupoDeEstoque;
            set
            {
                if (Nullable.Equals<int>(idGrupoDeEstoque, value)) return;
                idGrupoDeEstoque = value;
                NotifyPropertyChanged(PropertyNames.IdGrupoDeEstoque);
            }
        }
        private int id;
        private byte[] timeStamp;
        private int idNaturezaDeOperacao;
        private int? idContaDebitoDoValorDaOperacao;
        private int? idContaCreditoDoValorDaOperacao;
        private int? idContaDebitoMovEstoque;
        private int? idContaCreditoMovEstoque;
        private int? idProduto;
        private int? idGrupoDeEstoque;

        public RegraDeContabilizacaoEmNaturezaDeOperacaoEntity() { }

        /// <summary>
        /// The sender's property is matched only by name. Any object exposing an
        /// IdNaturezaDeOperacao property can drive this handler, whatever its type.
        /// </summary>
        public void BOChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events for any other property are ignored, so the handler can stay subscribed while
            // the sender changes unrelated fields.
            if (e.PropertyName != nameof(IdNaturezaDeOperacao))
                return;

            // Any failure is swallowed and the current value is kept. GetProperty returns null
            // when the sender lacks the property. The unboxing cast throws when the value is null
            // or not a boxed int, e.g. a long.
            try
            {
                // Assigning through the property rather than the field keeps the equality check
                // and notification. Copying an identical id raises nothing.
                IdNaturezaDeOperacao = (int)sender.GetType()
                    .GetProperty(nameof(IdNaturezaDeOperacao))
                    .GetValue(sender, null);
            }
            catch { }
        }
    }
}
