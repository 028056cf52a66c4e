/*
 * Gives every business object a key and row version, a repository handle, a lazily created
 * identifier and an INotifyPropertyChanged event that all setter helpers funnel into. The Id and
 * TimeStamp setters push each new value into the identifier once it exists. EntityChanged is meant
 * to be subscribed to a persisted entity's PropertyChanged, so values the database assigns flow
 * back by reflection into the same-named property here, which in turn updates the identifier and
 * raises this object's own event. Two nested classes hold property-name constants for setters that
 * report changes by string.
 */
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
            /// <summary>
            /// Each constant's value equals its name, so passing one to OnPropertyChanged reports
            /// the same name nameof would; a misspelt value would notify a property that does not
            /// exist.
            /// </summary>
            public const string AnoAgricola = "AnoAgricola";
            public const string Area = "Area";
            public const string AreaUtil = "AreaUtil";
            public const string Ativo = "Ativo";
            public const string CentroDeCusto = "CentroDeCusto";
            public const string Ciclo = "Ciclo";
            public const string Codigo = "Codigo";
            public const string CodigoENome = "CodigoENome";
            public const string CoeficienteDeAjuste = "CoeficienteDeAjuste";
            public const string Cor = "Cor";
            public const string Cultura = "Cultura";
            public const string DataDePlantioFinal = "DataDePlantioFinal";
            public const string DataDePlantioInicial = "DataDePlantioInicial";
            public const string DataMedia = "DataMedia";
            public const string Descricao = "Descricao";
            public const string Empresa = "Empresa";
            public const string Fazenda = "Fazenda";
            public const string Germinacao = "Germinacao";
            public const string Id = "Id";
            public const string IdAnoAgricola = "IdAnoAgricola";
            public const string IdCentroDeCusto = "IdCentroDeCusto";
            public const string IdCultura = "IdCultura";
            public const string IdEmpresa = "IdEmpresa";
            public const string IdFazenda = "IdFazenda";
            public const string IdTalhao = "IdTalhao";
            public const string IdVariedade = "IdVariedade";
            public const string Nome = "Nome";
            public const string NomeDaCulturaEVariedade = "NomeDaCulturaEVariedade";
            public const string OrdemDePlantio = "OrdemDePlantio";
            public const string PercentagemColhida = "PercentagemColhida";
            public const string Pms = "Pms";
            public const string Populacao = "Populacao";
            public const string ProducaoEstimada = "ProducaoEstimada";
            public const string Produtividade = "Produtividade";
            public const string QuantidadeTotalDeSementes = "QuantidadeTotalDeSementes";
            public const string QuantidadeUnitariaDeSementes = "QuantidadeUnitariaDeSementes";
            public const string Safra = "Safra";
            public const string Situacao = "Situacao";
            public const string Talhao = "Talhao";
            public const string TeorDeArgila = "TeorDeArgila";
            public const string TimeStamp = "TimeStamp";
            public const string TipoDeCultura = "TipoDeCultura";
            public const string Variedade = "Variedade";
        }

        /// <summary>
        /// Property names reported through OnPropertyChanged.
        /// </summary>
        protected static class NomesDePropriedades
        {
            /// <summary>
            /// Being protected, these constants are visible only to BasicBO and its subclasses; as
            /// with Mapping, each value must match the property name exactly because subscribers
            /// look properties up by that string.
            /// </summary>
            public const string AliquotaCofins = "AliquotaCofins";
            public const string AliquotaCofinsSt = "AliquotaCofinsSt";
            public const string AliquotaIcms = "AliquotaIcms";
            public const string AliquotaIcmsDesonerado = "AliquotaIcmsDesonerado";
            public const string AliquotaIcmsInterestadual = "AliquotaIcmsInterestadual";
            public const string AliquotaIcmsSt = "AliquotaIcmsSt";
            public const string AliquotaIcmsUfDestino = "AliquotaIcmsUfDestino";
            public const string AliquotaIpi = "AliquotaIpi";
            public const string AliquotaIs = "AliquotaIs";
            public const string AliquotaIsEspecifica = "AliquotaIsEspecifica";
            public const string AliquotaPis = "AliquotaPis";
            public const string AliquotaPisSt = "AliquotaPisSt";
            public const string CEnqIpi = "CEnqIpi";
            public const string ClasseTributaria = "ClasseTributaria";
            public const string CodificacaoDoCredito = "CodificacaoDoCredito";
            public const string CodificacaoDoDebito = "CodificacaoDoDebito";
            public const string Codigo = "Codigo";
            public const string CodigoBeneficioFiscalUF = "CodigoBeneficioFiscalUF";
            public const string Csosn = "Csosn";
            public const string CstCofins = "CstCofins";
            public const string CstIcms = "CstIcms";
            public const string CstIpi = "CstIpi";
            public const string CstPis = "CstPis";
            public const string CustoMedio = "CustoMedio";
            public const string DataDeLancamento = "DataDeLancamento";
            public const string DataDeReferencia = "DataDeReferencia";
            public const string DataEHora = "DataEHora";
            public const string DataReferencia = "DataReferencia";
            public const string Descricao = "Descricao";
            public const string EmbalamentoProprio = "EmbalamentoProprio";
            public const string Historico = "Historico";
            public const string IbsCbs = "IbsCbs";
            public const string IdClasseTributaria = "IdClasseTributaria";
            public const string IdClassTribIS = "IdClassTribIS";
            public const string IdCliente = "IdCliente";
            public const string IdContratoDeServicos = "IdContratoDeServicos";
            public const string IdCstIS = "IdCstIS";
            public const string IdFichaTecnica1 = "IdFichaTecnica1";
            public const string IdFichaTecnica2 = "IdFichaTecnica2";
            public const string IdFichaTecnica3 = "IdFichaTecnica3";
            public const string IdImovelRural = "IdImovelRural";
            public const string IdImportador = "IdImportador";
            public const string IdItem = "IdItem";
            public const string IdLavouraDeOrigem1 = "IdLavouraDeOrigem1";
            public const string IdLavouraDeOrigem2 = "IdLavouraDeOrigem2";
            public const string IdLocal = "IdLocal";
            public const string IdLocalDeArmazenagemEmbalagens = "IdLocalDeArmazenagemEmbalagens";
            public const string IdLote = "IdLote";
            public const string IdOrigem = "IdOrigem";
            public const string IdPackingHouse = "IdPackingHouse";
            public const string IdPesagem = "IdPesagem";
            public const string IdProduto = "IdProduto";
            public const string IdServicoISS = "IdServicoISS";
            public const string IdSituacaoTributaria = "IdSituacaoTributaria";
            public const string IdsNotasFiscaisDeSaida = "IdsNotasFiscaisDeSaida";
            public const string IdTaxa = "IdTaxa";
            public const string IdUnidadeDeMedida = "IdUnidadeDeMedida";
            public const string IdUnidadeDeVolume = "IdUnidadeDeVolume";
            public const string IdUsuario = "IdUsuario";
            public const string IndOp = "IndOp";
            public const string IsEntrada = "IsEntrada";
            public const string IsIsentoDeRetencoes = "IsIsentoDeRetencoes";
            public const string IsSaida = "IsSaida";
            public const string ItemDeConfirmacaoDeEntrega = "ItemDeConfirmacaoDeEntrega";
            public const string ItemDeEstoque = "ItemDeEstoque";
            public const string LavouraDeOrigem1 = "LavouraDeOrigem1";
            public const string LavouraDeOrigem2 = "LavouraDeOrigem2";
            public const string LocalDeArmazenagem = "LocalDeArmazenagem";
            public const string LocalDePecuaria = "LocalDePecuaria";
            public const string Lote = "Lote";
            public const string ModalidadeBcIcms = "ModalidadeBcIcms";
            public const string ModalidadeBcIcmsSt = "ModalidadeBcIcmsSt";
            public const string MotivoDesoneracaoIcms = "MotivoDesoneracaoIcms";
            public const string MovimentoDeEstoque = "MovimentoDeEstoque";
            public const string Multiplo = "Multiplo";
            public const string Natureza = "Natureza";
            public const string Nome = "Nome";
            public const string NomeImportador = "NomeImportador";
            public const string Nota = "Nota";
            public const string Numero = "Numero";
            public const string NumeroDeVolumes = "NumeroDeVolumes";
            public const string NumeroDocumento = "NumeroDocumento";
            public const string Origem = "Origem";
            public const string PackingHouse = "PackingHouse";
            public const string PercDiferimentoIcms = "PercDiferimentoIcms";
            public const string PercReducaoBcIcms = "PercReducaoBcIcms";
            public const string Quantidade = "Quantidade";
            public const string QuantidadeTributavelIs = "QuantidadeTributavelIs";
            public const string SituacaoTributaria = "SituacaoTributaria";
            public const string UTribIs = "UTribIs";
            public const string Valor = "Valor";
            public const string ValorAcrescimosEDescontos = "ValorAcrescimosEDescontos";
            public const string ValorBcCofins = "ValorBcCofins";
            public const string ValorBcCofinsSt = "ValorBcCofinsSt";
            public const string ValorBcIcms = "ValorBcIcms";
            public const string ValorBcIcmsDesonerado = "ValorBcIcmsDesonerado";
            public const string ValorBcIcmsSt = "ValorBcIcmsSt";
            public const string ValorBcIcmsUfDestino = "ValorBcIcmsUfDestino";
            public const string ValorBcIs = "ValorBcIs";
            public const string ValorBcPis = "ValorBcPis";
            public const string ValorBcPisSt = "ValorBcPisSt";
            public const string ValorCofins = "ValorCofins";
            public const string ValorCofinsSt = "ValorCofinsSt";
            public const string ValorDosTributos = "ValorDosTributos";
            public const string ValorFrete = "ValorFrete";
            public const string ValorIcmsDesonerado = "ValorIcmsDesonerado";
            public const string ValorIcmsDevido = "ValorIcmsDevido";
            public const string ValorIcmsDiferido = "ValorIcmsDiferido";
            public const string ValorIpi = "ValorIpi";
            public const string ValorIs = "ValorIs";
            public const string ValorLiquido = "ValorLiquido";
            public const string ValorOutrasDespesas = "ValorOutrasDespesas";
            public const string ValorPis = "ValorPis";
            public const string ValorPisSt = "ValorPisSt";
            public const string ValorSeguro = "ValorSeguro";
        }

        private int id;

        /// <summary>
        /// Virtual so subclasses can override it; an override that skips this setter also skips the
        /// identifier sync and the change event.
        /// </summary>
        public virtual int Id
        {
            get
            {
                return id;
            }
            set
            {
                // Returning on an equal value means a key echoed back through EntityChanged that
                // matches the current one raises no event.
                if (id == value)
                    return;
                id = value;
                // Only an identifier already handed out needs updating; one created later copies
                // the current Id in its getter. Example: a client reads Identificador while Id is
                // 0, submit sets Id to 57, and that same DTO instance now reports 57.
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
                // The static Equals on two byte arrays compares references, not contents, so
                // assigning a fresh array with identical bytes still counts as a change, updates
                // the identifier and raises the event.
                if (Equals(timeStamp, value))
                    return;
                timeStamp = value;
                // Keeps an identifier handed out earlier carrying the row version set at submit,
                // just as the Id setter keeps its key current.
                if (identificador != null)
                    identificador.TimeStamp = value;
                OnPropertyChanged(nameof(TimeStamp));
            }
        }

        /// <summary>
        /// Subclasses use this field directly for lookups and pass it on to objects they create, so
        /// those objects work through the same repository.
        /// </summary>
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
                // Reference comparison means reassigning the same repository instance raises no
                // event, while a different instance raises it even if both reach the same data.
                if (ReferenceEquals(repositorio, value))
                    return;
                repositorio = value;
                OnPropertyChanged(nameof(Repositorio));
            }
        }

        /// <summary>
        /// Null until Identificador is first read, which is why the Id and TimeStamp setters test
        /// it before writing through.
        /// </summary>
        private IdentificadorDTO identificador;

        /// <summary>
        /// The same instance for the life of the object; it follows the Id and TimeStamp set at
        /// submit, so an identifier taken before SubmitChanges carries the generated key after it.
        /// </summary>
        public IdentificadorDTO Identificador
        {
            get
            {
                // Created on first read from the current Id and TimeStamp, then cached, so every
                // later read returns this same instance and the setters keep it current.
                return identificador ?? (identificador = new IdentificadorDTO { Id = Id, TimeStamp = TimeStamp });
            }
        }

        /// <summary>
        /// Every helper below funnels into this one event, with the property name as its only
        /// payload; handlers must read the new value from the sender.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Allocates new event args on each call, even when nothing is subscribed.
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The null-conditional invoke reads the delegate once before calling it, so an object
            // with no subscribers raises nothing and one that loses its last subscriber meanwhile
            // does not throw.
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// NotifyPropertyChanged, LogPropertyChanged and Atualizou add no behavior of their own;
        /// each is another name for OnPropertyChanged(string), so subclasses may use any of them
        /// with the same result.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected void LogPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Reports a change of the named property; the setters call it only on a real change.
        /// </summary>
        protected void Atualizou(string propertyName)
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
            // Events with a null or empty name, which by the INotifyPropertyChanged convention
            // mean all properties changed, are ignored rather than copying every property.
            if (sender == null || string.IsNullOrEmpty(e.PropertyName))
                return;
            // Both lookups match the exact, case-sensitive name among public instance properties,
            // so the entity and this object must use identical names for a value to flow back.
            PropertyInfo origem = sender.GetType().GetProperty(e.PropertyName, BindingFlags.Public | BindingFlags.Instance);
            PropertyInfo destino = GetType().GetProperty(e.PropertyName, BindingFlags.Public | BindingFlags.Instance);
            // A name missing on either side, or a read-only destination such as Identificador,
            // ends the copy silently with no error.
            if (origem == null || destino == null || !origem.CanRead || !destino.CanWrite)
                return;
            // The value is read from the sender when the handler runs, not carried in the event
            // args, so it reflects the sender's state at that moment.
            object valor = origem.GetValue(sender, null);
            // For a nullable destination the conversion target is its underlying type; for example
            // int? converts to int.
            Type tipo = Nullable.GetUnderlyingType(destino.PropertyType) ?? destino.PropertyType;
            // Conversion runs only when the value is not already assignable. Example: an entity's
            // long Id of 57 meets the int Id here and Convert.ChangeType yields int 57; a long
            // beyond int's range throws OverflowException, and a type without IConvertible throws
            // InvalidCastException.
            if (valor != null && !destino.PropertyType.IsInstanceOfType(valor))
                valor = Convert.ChangeType(valor, tipo);
            // Setting through the public property, not the field, runs its setter, so an Id or
            // TimeStamp copied here also updates the identifier and raises this object's
            // PropertyChanged.
            destino.SetValue(this, valor, null);
        }
    }
}
