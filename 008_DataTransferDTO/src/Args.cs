/*
 * Keeps one PropertyChangedEventArgs per property name in static readonly fields, built once when
 * the class is first used. PropertyChangedEventArgs carries only a read-only PropertyName, so
 * every sender and every raise can share one instance instead of each setter call creating a new
 * one. Each field's identifier equals the string it wraps, so a caller picks the argument by the
 * property's own name. The fields are listed in alphabetical order.
 */
using System.ComponentModel;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Argumentos de PropertyChanged, um por nome de propriedade, criados uma vez e reaproveitados
    /// pelos DTOs que notificam com OnPropertyChanged(PropertyChangedEventArgs).
    /// </summary>
    internal static class Args
    {
        /// <summary>
        /// The string must match the property's name exactly, letter case included: a listener that
        /// compares PropertyName with a property name sees no change when the two differ.
        /// </summary>
        public static readonly PropertyChangedEventArgs Ativo = new PropertyChangedEventArgs("Ativo");
        public static readonly PropertyChangedEventArgs Data = new PropertyChangedEventArgs("Data");
        public static readonly PropertyChangedEventArgs FormaDeCobrancaDosCustosDeArmazenagem = new PropertyChangedEventArgs("FormaDeCobrancaDosCustosDeArmazenagem");
        public static readonly PropertyChangedEventArgs FormaDeCobrancaDosCustosDeRecepcao = new PropertyChangedEventArgs("FormaDeCobrancaDosCustosDeRecepcao");
        /// <summary>
        /// Generic names such as Id and TimeStamp serve every class that has a property of that
        /// name, since the argument holds no reference to its sender.
        /// </summary>
        public static readonly PropertyChangedEventArgs Id = new PropertyChangedEventArgs("Id");
        public static readonly PropertyChangedEventArgs IdAnoAgricola = new PropertyChangedEventArgs("IdAnoAgricola");
        public static readonly PropertyChangedEventArgs IdCliente = new PropertyChangedEventArgs("IdCliente");
        public static readonly PropertyChangedEventArgs IdContrato = new PropertyChangedEventArgs("IdContrato");
        public static readonly PropertyChangedEventArgs IdEmpresa = new PropertyChangedEventArgs("IdEmpresa");
        public static readonly PropertyChangedEventArgs IdItemDeEstoque = new PropertyChangedEventArgs("IdItemDeEstoque");
        public static readonly PropertyChangedEventArgs IdLocalDeArmazenagem = new PropertyChangedEventArgs("IdLocalDeArmazenagem");
        public static readonly PropertyChangedEventArgs IdTabelaDeCustosDeRecepcao = new PropertyChangedEventArgs("IdTabelaDeCustosDeRecepcao");
        public static readonly PropertyChangedEventArgs IdUnidadeDeNegocio = new PropertyChangedEventArgs("IdUnidadeDeNegocio");
        /// <summary>
        /// A list property gets one event for the whole list; the argument does not say which ids
        /// changed.
        /// </summary>
        public static readonly PropertyChangedEventArgs IdsContasCorrentes = new PropertyChangedEventArgs("IdsContasCorrentes");
        public static readonly PropertyChangedEventArgs IdsEmpresas = new PropertyChangedEventArgs("IdsEmpresas");
        /// <summary>
        /// Ativo and IsAtiva are separate names with separate instances; raising one for a property
        /// named the other announces the wrong property.
        /// </summary>
        public static readonly PropertyChangedEventArgs IsAtiva = new PropertyChangedEventArgs("IsAtiva");
        public static readonly PropertyChangedEventArgs IsIncluirQualquerContaCorrente = new PropertyChangedEventArgs("IsIncluirQualquerContaCorrente");
        public static readonly PropertyChangedEventArgs IsIncluirQualquerEmpresa = new PropertyChangedEventArgs("IsIncluirQualquerEmpresa");
        public static readonly PropertyChangedEventArgs Nome = new PropertyChangedEventArgs("Nome");
        public static readonly PropertyChangedEventArgs NomeDoCliente = new PropertyChangedEventArgs("NomeDoCliente");
        public static readonly PropertyChangedEventArgs NomeDoItemDeEstoque = new PropertyChangedEventArgs("NomeDoItemDeEstoque");
        public static readonly PropertyChangedEventArgs NomeDoLocalDeArmazenagem = new PropertyChangedEventArgs("NomeDoLocalDeArmazenagem");
        public static readonly PropertyChangedEventArgs NomesDasContasCorrentes = new PropertyChangedEventArgs("NomesDasContasCorrentes");
        public static readonly PropertyChangedEventArgs NomesDasEmpresas = new PropertyChangedEventArgs("NomesDasEmpresas");
        public static readonly PropertyChangedEventArgs PercentagemDeQuebraTecnica = new PropertyChangedEventArgs("PercentagemDeQuebraTecnica");
        public static readonly PropertyChangedEventArgs Periodo = new PropertyChangedEventArgs("Periodo");
        public static readonly PropertyChangedEventArgs Produtos = new PropertyChangedEventArgs("Produtos");
        public static readonly PropertyChangedEventArgs QuantidadeContratada = new PropertyChangedEventArgs("QuantidadeContratada");
        public static readonly PropertyChangedEventArgs Safra = new PropertyChangedEventArgs("Safra");
        public static readonly PropertyChangedEventArgs TaxaDeArmazenagem = new PropertyChangedEventArgs("TaxaDeArmazenagem");
        public static readonly PropertyChangedEventArgs TimeStamp = new PropertyChangedEventArgs("TimeStamp");
        public static readonly PropertyChangedEventArgs UltimaDataDeReferencia = new PropertyChangedEventArgs("UltimaDataDeReferencia");
        /// <summary>
        /// A new property needs its own field here, with an identifier equal to its string and
        /// placed in the list's alphabetical order.
        /// </summary>
        public static readonly PropertyChangedEventArgs UltimoValor = new PropertyChangedEventArgs("UltimoValor");
    }
}
