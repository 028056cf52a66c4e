/*
 * Gives every mapped entity change notification, plus the two abstract members (key and row
 * version) that subclasses override with their column attributes. Setters call one of several
 * protected methods, all of which end in NotifyPropertyChanged, which builds a fresh
 * PropertyChangedEventArgs each time and raises the single PropertyChanged event. The expression
 * overload lets a caller name the property with a lambda instead of a string. It throws
 * ArgumentException when the lambda does not read a member.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Domain.entity
{
    /// <summary>
    /// Base of every class mapped by LINQ to SQL. Id and TimeStamp are declared here so that
    /// generic code can filter any table by key; each entity overrides them with its [Column]
    /// attributes (IsPrimaryKey, IsVersion).
    /// </summary>
    public abstract class BasicEntity : INotifyPropertyChanged
    {
        /// <summary>
        /// Property names of the mapped entities, passed by their setters to the change
        /// notification.
        /// </summary>
        protected static class PropertyNames
        {
            /// <summary>
            /// Each constant's value is identical to its name. A setter passing one of these gets
            /// compile-time checking of the spelling, but not a check that the name belongs to a
            /// property of the calling entity.
            /// </summary>
            public const string ArquivoXml = "ArquivoXml";
            public const string ChaveDeAcesso = "ChaveDeAcesso";
            public const string CnpjCpfDestinatario = "CnpjCpfDestinatario";
            public const string Codigo = "Codigo";
            public const string CodigoManifestacao = "CodigoManifestacao";
            public const string CreditoPara = "CreditoPara";
            public const string Cst = "Cst";
            public const string CustoUnitario = "CustoUnitario";
            public const string DataAtualizacao = "DataAtualizacao";
            public const string DataDaEntrega = "DataDaEntrega";
            public const string DataDeEmissao = "DataDeEmissao";
            public const string DataDoRecebimento = "DataDoRecebimento";
            public const string DataEHoraDaBipagem = "DataEHoraDaBipagem";
            public const string Descricao = "Descricao";
            public const string FimVigencia = "FimVigencia";
            public const string Id = "Id";
            public const string IdAnoAgricola = "IdAnoAgricola";
            public const string IdClasseTributaria = "IdClasseTributaria";
            public const string IdClasseTributariaRegular = "IdClasseTributariaRegular";
            public const string IdContaCreditoDoValorDaOperacao = "IdContaCreditoDoValorDaOperacao";
            public const string IdContaCreditoMovEstoque = "IdContaCreditoMovEstoque";
            public const string IdContaDebito = "IdContaDebito";
            public const string IdContaDebitoDoValorDaOperacao = "IdContaDebitoDoValorDaOperacao";
            public const string IdContaDebitoMovEstoque = "IdContaDebitoMovEstoque";
            public const string IdCST = "IdCST";
            public const string IdEmbaladeira = "IdEmbaladeira";
            public const string IdFornecedor = "IdFornecedor";
            public const string IdGrupoDeEstoque = "IdGrupoDeEstoque";
            public const string IdItemDeEstoque = "IdItemDeEstoque";
            public const string IdMapa = "IdMapa";
            public const string IdNaturezaDeOperacao = "IdNaturezaDeOperacao";
            public const string IdNota = "IdNota";
            public const string IdOrdem = "IdOrdem";
            public const string IdPalletDaProducao = "IdPalletDaProducao";
            public const string IdProduto = "IdProduto";
            public const string IdServicoISS = "IdServicoISS";
            public const string IdSituacaoTributaria = "IdSituacaoTributaria";
            public const string IdSituacaoTributariaRegular = "IdSituacaoTributariaRegular";
            public const string IndOp = "IndOp";
            public const string IndRedutorBC = "IndRedutorBC";
            public const string InicioVigencia = "InicioVigencia";
            public const string IsAjusteCompet = "IsAjusteCompet";
            public const string IsBPe = "IsBPe";
            public const string IsBPeTA = "IsBPeTA";
            public const string IsBPeTM = "IsBPeTM";
            public const string IsCredPresIBSZFM = "IsCredPresIBSZFM";
            public const string IsCTe = "IsCTe";
            public const string IsCTeOS = "IsCTeOS";
            public const string IsDERE = "IsDERE";
            public const string IsDif = "IsDif";
            public const string IsgCredPresOper = "IsgCredPresOper";
            public const string IsgEstornoCred = "IsgEstornoCred";
            public const string IsgMonoDif = "IsgMonoDif";
            public const string IsgMonoPadrao = "IsgMonoPadrao";
            public const string IsgMonoRet = "IsgMonoRet";
            public const string IsgMonoReten = "IsgMonoReten";
            public const string IsgTribRegular = "IsgTribRegular";
            public const string IsIBSCBS = "IsIBSCBS";
            public const string IsIBSCBSMono = "IsIBSCBSMono";
            public const string IsNF3e = "IsNF3e";
            public const string IsNFAg = "IsNFAg";
            public const string IsNFCe = "IsNFCe";
            public const string IsNFCom = "IsNFCom";
            public const string IsNFe = "IsNFe";
            public const string IsNFeABI = "IsNFeABI";
            public const string IsNFGas = "IsNFGas";
            public const string IsNFSe = "IsNFSe";
            public const string IsNFSeVia = "IsNFSeVia";
            public const string IsRed = "IsRed";
            public const string IsTransfCred = "IsTransfCred";
            public const string Nome = "Nome";
            public const string NomeDaRetencao = "NomeDaRetencao";
            public const string NomeDoContato = "NomeDoContato";
            public const string Nsu = "Nsu";
            public const string NumeroDoProtocolo = "NumeroDoProtocolo";
            public const string NumeroNFEntrada = "NumeroNFEntrada";
            public const string NumeroRomaneioEntrada = "NumeroRomaneioEntrada";
            public const string NumeroTicketEntrada = "NumeroTicketEntrada";
            public const string Observacoes = "Observacoes";
            public const string Percentagem = "Percentagem";
            public const string PRedCBS = "PRedCBS";
            public const string PRedIBS = "PRedIBS";
            public const string Safra = "Safra";
            public const string Sequencia = "Sequencia";
            public const string SituacaoNFe = "SituacaoNFe";
            public const string TimeStamp = "TimeStamp";
            public const string Tipo = "Tipo";
            public const string TipoDeOperacao = "TipoDeOperacao";
            public const string Valor = "Valor";
            public const string ValorTotalBruto = "ValorTotalBruto";
            public const string ValorTotalDosDescontos = "ValorTotalDosDescontos";
            public const string ValorTotalLiquido = "ValorTotalLiquido";
        }

        /// <summary>
        /// Declared abstract, so every entity supplies its own backing field and setter. The
        /// setters of Banco, Fazenda and the other entities here skip notification when the value
        /// is unchanged, so writing the same key again stays silent.
        /// </summary>
        public abstract int Id { get; set; }

        /// <summary>
        /// Holds the row version as raw bytes. It is null on a new entity object, since no entity
        /// here initializes its backing field.
        /// </summary>
        public abstract byte[] TimeStamp { get; set; }

        /// <summary>
        /// Raised by the setters on a real change. LINQ to SQL writes the generated key and the
        /// new row version back through the setters at submit, so business objects subscribed
        /// here receive them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers, the null-conditional call does nothing. The delegate is read once,
        /// so a handler removed on another thread between the check and the call cannot cause a
        /// NullReferenceException. A new args object is allocated for every notification.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Adds nothing to NotifyPropertyChanged; either name produces the same event.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Reports the property read by the expression, as in <c>OnPropertyChanged(() =&gt; this.Id)</c>.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> propriedade)
        {
            // The body must be a plain member access. When T differs from the property's type, for
            // example Func<object> over an int property, the compiler wraps the read in a
            // conversion. Body is then a UnaryExpression, the cast yields null, and the method
            // throws.
            MemberExpression membro = propriedade.Body as MemberExpression;
            if (membro == null)
                throw new ArgumentException("A expressão não lê uma propriedade.", nameof(propriedade));
            // Only the member's name is sent, not its owner. So () => other.Id reports Id as a
            // change of this entity, and a field read is accepted just as a property read is.
            NotifyPropertyChanged(membro.Member.Name);
        }

        /// <summary>
        /// Called by the setters after the new value is stored: despite the name it reports the
        /// change that has just happened.
        /// </summary>
        protected void SendPropertyChanging(string propertyName)
        {
            // Forwards with the same name, so listeners cannot tell this call apart from
            // NotifyPropertyChanged. The value they read in the handler is already the new one.
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Forwards unchanged to NotifyPropertyChanged, raising the same event as the other
        /// helpers.
        /// </summary>
        protected void __n07f2e0d28ba9804aacadc75f(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
        }
    }
}
