using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Base dos DTOs que avisam as telas quando uma propriedade muda. Os setters dos DTOs
    /// chamam um dos três métodos abaixo (nomes de épocas diferentes do gerador), todos com o
    /// nome da propriedade alterada.
    /// </summary>
    public class DTOBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string nomeDaPropriedade)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nomeDaPropriedade));
        }

        protected void NotificarAlteracao(string nomeDaPropriedade)
        {
            RaisePropertyChanged(nomeDaPropriedade);
        }

        protected void NotificarAlteracaoDePropriedade(string nomeDaPropriedade)
        {
            RaisePropertyChanged(nomeDaPropriedade);
        }
    }
}

namespace DataTransfer.DTO
{
    /// <summary>
    /// DTOBase com a notificação pela propriedade tipada: OnEntityPropertyChanged(p => p.Nome)
    /// avisa a alteração de "Nome".
    /// </summary>
    public class DTOBase<T> : DTOBase where T : DTOBase<T>
    {
        [PropertyChanged.SuppressPropertyChangedWarnings]
        protected void OnEntityPropertyChanged(Expression<Func<T, object>> propriedade)
        {
            var corpo = propriedade.Body;
            // Propriedades de tipo valor chegam embrulhadas numa conversão para object.
            if (corpo is UnaryExpression conversao)
                corpo = conversao.Operand;

            RaisePropertyChanged(((MemberExpression)corpo).Member.Name);
        }
    }
}
