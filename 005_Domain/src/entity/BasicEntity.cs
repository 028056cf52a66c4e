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
            public const string ArquivoXml = "ArquivoXml";
            public const string ChaveDeAcesso = "ChaveDeAcesso";
            public const string CnpjCpfDestinatario = "CnpjCpfDestinatario";
            public const string Codigo = "Codigo";
            public const string CodigoManifestacao = "CodigoManifestacao";
            public const string Cst = "Cst";
            public const string DataDaEntrega = "DataDaEntrega";
            public const string DataDeEmissao = "DataDeEmissao";
            public const string DataDoRecebimento = "DataDoRecebimento";
            public const string DataEHoraDaBipagem = "DataEHoraDaBipagem";
            public const string Descricao = "Descricao";
            public const string Id = "Id";
            public const string IdClasseTributaria = "IdClasseTributaria";
            public const string IdContaCreditoDoValorDaOperacao = "IdContaCreditoDoValorDaOperacao";
            public const string IdContaCreditoMovEstoque = "IdContaCreditoMovEstoque";
            public const string IdContaDebito = "IdContaDebito";
            public const string IdContaDebitoDoValorDaOperacao = "IdContaDebitoDoValorDaOperacao";
            public const string IdContaDebitoMovEstoque = "IdContaDebitoMovEstoque";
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
            public const string IndOp = "IndOp";
            public const string IsAjusteCompet = "IsAjusteCompet";
            public const string IsCredPresIBSZFM = "IsCredPresIBSZFM";
            public const string IsDif = "IsDif";
            public const string IsIBSCBS = "IsIBSCBS";
            public const string IsIBSCBSMono = "IsIBSCBSMono";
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
            public const string Sequencia = "Sequencia";
            public const string SituacaoNFe = "SituacaoNFe";
            public const string TimeStamp = "TimeStamp";
            public const string TipoDeOperacao = "TipoDeOperacao";
            public const string Valor = "Valor";
            public const string ValorTotalBruto = "ValorTotalBruto";
            public const string ValorTotalDosDescontos = "ValorTotalDosDescontos";
            public const string ValorTotalLiquido = "ValorTotalLiquido";
        }

        /// <summary>
        /// Property names of the mapped entities, each read through its Name.
        /// </summary>
        protected static class __metadata
        {
            public sealed class Membro
            {
                public Membro(string name)
                {
                    Name = name;
                }

                public string Name { get; }
            }

            public static readonly Membro Codigo = new Membro("Codigo");
            public static readonly Membro CreditoPara = new Membro("CreditoPara");
            public static readonly Membro CustoUnitario = new Membro("CustoUnitario");
            public static readonly Membro DataAtualizacao = new Membro("DataAtualizacao");
            public static readonly Membro Descricao = new Membro("Descricao");
            public static readonly Membro FimVigencia = new Membro("FimVigencia");
            public static readonly Membro Id = new Membro("Id");
            public static readonly Membro IdAnoAgricola = new Membro("IdAnoAgricola");
            public static readonly Membro IdClasseTributaria = new Membro("IdClasseTributaria");
            public static readonly Membro IdClasseTributariaRegular = new Membro("IdClasseTributariaRegular");
            public static readonly Membro IdCST = new Membro("IdCST");
            public static readonly Membro IdGrupoDeEstoque = new Membro("IdGrupoDeEstoque");
            public static readonly Membro IdNaturezaDeOperacao = new Membro("IdNaturezaDeOperacao");
            public static readonly Membro IdProduto = new Membro("IdProduto");
            public static readonly Membro IdSituacaoTributaria = new Membro("IdSituacaoTributaria");
            public static readonly Membro IdSituacaoTributariaRegular = new Membro("IdSituacaoTributariaRegular");
            public static readonly Membro IndRedutorBC = new Membro("IndRedutorBC");
            public static readonly Membro InicioVigencia = new Membro("InicioVigencia");
            public static readonly Membro IsBPe = new Membro("IsBPe");
            public static readonly Membro IsBPeTA = new Membro("IsBPeTA");
            public static readonly Membro IsBPeTM = new Membro("IsBPeTM");
            public static readonly Membro IsCTe = new Membro("IsCTe");
            public static readonly Membro IsCTeOS = new Membro("IsCTeOS");
            public static readonly Membro IsDERE = new Membro("IsDERE");
            public static readonly Membro IsgCredPresOper = new Membro("IsgCredPresOper");
            public static readonly Membro IsgEstornoCred = new Membro("IsgEstornoCred");
            public static readonly Membro IsgMonoDif = new Membro("IsgMonoDif");
            public static readonly Membro IsgMonoPadrao = new Membro("IsgMonoPadrao");
            public static readonly Membro IsgMonoRet = new Membro("IsgMonoRet");
            public static readonly Membro IsgMonoReten = new Membro("IsgMonoReten");
            public static readonly Membro IsgTribRegular = new Membro("IsgTribRegular");
            public static readonly Membro IsNF3e = new Membro("IsNF3e");
            public static readonly Membro IsNFAg = new Membro("IsNFAg");
            public static readonly Membro IsNFCe = new Membro("IsNFCe");
            public static readonly Membro IsNFCom = new Membro("IsNFCom");
            public static readonly Membro IsNFe = new Membro("IsNFe");
            public static readonly Membro IsNFeABI = new Membro("IsNFeABI");
            public static readonly Membro IsNFGas = new Membro("IsNFGas");
            public static readonly Membro IsNFSe = new Membro("IsNFSe");
            public static readonly Membro IsNFSeVia = new Membro("IsNFSeVia");
            public static readonly Membro Nome = new Membro("Nome");
            public static readonly Membro PRedCBS = new Membro("PRedCBS");
            public static readonly Membro PRedIBS = new Membro("PRedIBS");
            public static readonly Membro Safra = new Membro("Safra");
            public static readonly Membro TimeStamp = new Membro("TimeStamp");
            public static readonly Membro Tipo = new Membro("Tipo");
        }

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

        protected void OnPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Reports the property read by the expression, as in <c>OnPropertyChanged(() =&gt; this.Id)</c>.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> propriedade)
        {
            MemberExpression membro = propriedade.Body as MemberExpression;
            if (membro == null)
                throw new ArgumentException("A expressão não lê uma propriedade.", nameof(propriedade));
            NotifyPropertyChanged(membro.Member.Name);
        }

        /// <summary>
        /// Called by the setters after the new value is stored: despite the name it reports the
        /// change that has just happened.
        /// </summary>
        protected void SendPropertyChanging(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
        }

        protected void __n07f2e0d28ba9804aacadc75f(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
        }
    }
}
