using System;
using System.ComponentModel;
using System.Reflection;
using DataTransfer.DTO;
using Domain.interfaces;

namespace Domain
{
    /// <summary>
    /// Base of the business objects: key and row version, change notification, the repository
    /// the object works through and the identifier returned to clients after a save.
    /// </summary>
    public abstract class BasicBO : INotifyPropertyChanged
    {
        /// <summary>
        /// Property names of the business objects, used by their setters to report a change.
        /// </summary>
        public static class Mapping
        {
            public const string Ativo = "Ativo";
            public const string Ciclo = "Ciclo";
            public const string Cor = "Cor";
            public const string IdCultura = "IdCultura";
            public const string Nome = "Nome";
        }

        private int id;

        public virtual int Id
        {
            get
            {
                return id;
            }
            set
            {
                if (id == value)
                    return;
                id = value;
                if (identificador != null)
                    identificador.Id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        private byte[] timeStamp;

        public virtual byte[] TimeStamp
        {
            get
            {
                return timeStamp;
            }
            set
            {
                if (Equals(timeStamp, value))
                    return;
                timeStamp = value;
                if (identificador != null)
                    identificador.TimeStamp = value;
                OnPropertyChanged(nameof(TimeStamp));
            }
        }

        protected IRepositorio repositorio;

        /// <summary>
        /// The repository whose SubmitChanges persists this object and through which it looks up
        /// related objects.
        /// </summary>
        public IRepositorio Repositorio
        {
            get
            {
                return repositorio;
            }
            set
            {
                if (ReferenceEquals(repositorio, value))
                    return;
                repositorio = value;
                OnPropertyChanged(nameof(Repositorio));
            }
        }

        private IdentificadorDTO identificador;

        /// <summary>
        /// The same instance for the life of the object; it follows the Id and TimeStamp set at
        /// submit, so an identifier taken before SubmitChanges carries the generated key after it.
        /// </summary>
        public IdentificadorDTO Identificador
        {
            get
            {
                return identificador ?? (identificador = new IdentificadorDTO { Id = Id, TimeStamp = TimeStamp });
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected void LogPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Receives the changes of the entity this object was saved to (the key and row version
        /// that the database sets at submit) and copies the changed value into the property of the
        /// same name.
        /// </summary>
        public void EntityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == null || string.IsNullOrEmpty(e.PropertyName))
                return;
            PropertyInfo origem = sender.GetType().GetProperty(e.PropertyName, BindingFlags.Public | BindingFlags.Instance);
            PropertyInfo destino = GetType().GetProperty(e.PropertyName, BindingFlags.Public | BindingFlags.Instance);
            if (origem == null || destino == null || !origem.CanRead || !destino.CanWrite)
                return;
            object valor = origem.GetValue(sender, null);
            Type tipo = Nullable.GetUnderlyingType(destino.PropertyType) ?? destino.PropertyType;
            if (valor != null && !destino.PropertyType.IsInstanceOfType(valor))
                valor = Convert.ChangeType(valor, tipo);
            destino.SetValue(this, valor, null);
        }
    }
}
