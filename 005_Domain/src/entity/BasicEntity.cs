using System.ComponentModel;

namespace Domain.entity
{
    /// <summary>
    /// Base of every class mapped by LINQ to SQL. Id and TimeStamp are declared here so that
    /// generic code can filter any table by key; each entity overrides them with its [Column]
    /// attributes (IsPrimaryKey, IsVersion).
    /// </summary>
    public abstract class BasicEntity : INotifyPropertyChanged
    {
        public abstract int Id { get; set; }

        public abstract byte[] TimeStamp { get; set; }

        /// <summary>
        /// Raised by the setters on a real change. LINQ to SQL writes the generated key and the
        /// new row version back through the setters at submit, so business objects subscribed
        /// here receive them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
