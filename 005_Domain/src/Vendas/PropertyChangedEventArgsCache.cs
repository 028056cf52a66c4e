/*
 * Holds one PropertyChangedEventArgs per property name as a static readonly field, built once when
 * the class is first used, so raising a change notification allocates nothing new. Each field's
 * name matches the string it carries. The objects can be shared because PropertyChangedEventArgs
 * exposes its PropertyName as read-only. Being internal, the class is reachable only from this
 * assembly.
 */
using System.ComponentModel;

namespace Domain.Vendas
{
    /// <summary>
    /// One change notification argument per property of the sales invoice, created once and
    /// reused by every notification.
    /// </summary>
    internal static class PropertyChangedEventArgsCache
    {
        /// <summary>
        /// Each string is a literal rather than nameof, so renaming a property leaves its entry
        /// here carrying the old name. Listeners that match on PropertyName would then miss the
        /// change until the string is updated by hand.
        /// </summary>
        public static readonly PropertyChangedEventArgs AnoAgricola = new PropertyChangedEventArgs("AnoAgricola");
        public static readonly PropertyChangedEventArgs ArquivoXml = new PropertyChangedEventArgs("ArquivoXml");
        public static readonly PropertyChangedEventArgs ChaveDeAcesso = new PropertyChangedEventArgs("ChaveDeAcesso");
        /// <summary>
        /// Cliente and IdCliente are separate entries, as are the other pairs of an Id field and
        /// its object (Empresa, Pedido, Pesagem, Transportadora, NaturezaDeOperacao,
        /// LocalDeEntrega, Tipo, AnoAgricola, InscricaoEstadual). A listener bound to one of a pair
        /// sees only notifications sent with that entry.
        /// </summary>
        public static readonly PropertyChangedEventArgs Cliente = new PropertyChangedEventArgs("Cliente");
        /// <summary>
        /// The Sefaz status code, rejection reason and receipt number each have their own entry,
        /// separate from SituacaoNFe further down. Nothing here groups them, so each notification
        /// names one property only.
        /// </summary>
        public static readonly PropertyChangedEventArgs CodigoSituacaoSefaz = new PropertyChangedEventArgs("CodigoSituacaoSefaz");
        public static readonly PropertyChangedEventArgs ConfirmacaoDeEntrega = new PropertyChangedEventArgs("ConfirmacaoDeEntrega");
        public static readonly PropertyChangedEventArgs DadosAgropecuarios = new PropertyChangedEventArgs("DadosAgropecuarios");
        /// <summary>
        /// DadosAgropecuarios and DadosAgropecuariosSerializados are two names. A listener watching
        /// the serialized text is not told by a notification that names the object, and the reverse
        /// also holds.
        /// </summary>
        public static readonly PropertyChangedEventArgs DadosAgropecuariosSerializados = new PropertyChangedEventArgs("DadosAgropecuariosSerializados");
        public static readonly PropertyChangedEventArgs DataDeCarregamento = new PropertyChangedEventArgs("DataDeCarregamento");
        public static readonly PropertyChangedEventArgs DataDeEmissao = new PropertyChangedEventArgs("DataDeEmissao");
        public static readonly PropertyChangedEventArgs DataDeSaida = new PropertyChangedEventArgs("DataDeSaida");
        public static readonly PropertyChangedEventArgs DataPrevistaDeEntrega = new PropertyChangedEventArgs("DataPrevistaDeEntrega");
        public static readonly PropertyChangedEventArgs DispensaConfirmacao = new PropertyChangedEventArgs("DispensaConfirmacao");
        public static readonly PropertyChangedEventArgs Empresa = new PropertyChangedEventArgs("Empresa");
        public static readonly PropertyChangedEventArgs Finalidade = new PropertyChangedEventArgs("Finalidade");
        public static readonly PropertyChangedEventArgs IdAnoAgricola = new PropertyChangedEventArgs("IdAnoAgricola");
        public static readonly PropertyChangedEventArgs IdCliente = new PropertyChangedEventArgs("IdCliente");
        public static readonly PropertyChangedEventArgs IdEmpresa = new PropertyChangedEventArgs("IdEmpresa");
        public static readonly PropertyChangedEventArgs IdInscricaoEstadual = new PropertyChangedEventArgs("IdInscricaoEstadual");
        public static readonly PropertyChangedEventArgs IdLocalDeEntrega = new PropertyChangedEventArgs("IdLocalDeEntrega");
        public static readonly PropertyChangedEventArgs IdNaturezaDeOperacao = new PropertyChangedEventArgs("IdNaturezaDeOperacao");
        public static readonly PropertyChangedEventArgs IdPedido = new PropertyChangedEventArgs("IdPedido");
        public static readonly PropertyChangedEventArgs IdPesagem = new PropertyChangedEventArgs("IdPesagem");
        public static readonly PropertyChangedEventArgs IdTipo = new PropertyChangedEventArgs("IdTipo");
        public static readonly PropertyChangedEventArgs IdTransportadora = new PropertyChangedEventArgs("IdTransportadora");
        /// <summary>
        /// The vehicle and the trailer have three entries each (UnidadeDaFederacao, its Id and the
        /// plate), six in all, kept apart so that a change to the trailer never reads as one to the
        /// vehicle.
        /// </summary>
        public static readonly PropertyChangedEventArgs IdUnidadeDaFederacaoDoReboque = new PropertyChangedEventArgs("IdUnidadeDaFederacaoDoReboque");
        public static readonly PropertyChangedEventArgs IdUnidadeDaFederacaoDoVeiculo = new PropertyChangedEventArgs("IdUnidadeDaFederacaoDoVeiculo");
        public static readonly PropertyChangedEventArgs InformacoesAdicionaisFisco = new PropertyChangedEventArgs("InformacoesAdicionaisFisco");
        public static readonly PropertyChangedEventArgs InformacoesComplementares = new PropertyChangedEventArgs("InformacoesComplementares");
        public static readonly PropertyChangedEventArgs InscricaoEstadual = new PropertyChangedEventArgs("InscricaoEstadual");
        public static readonly PropertyChangedEventArgs IsConsumidorFinal = new PropertyChangedEventArgs("IsConsumidorFinal");
        public static readonly PropertyChangedEventArgs IsDevolucao = new PropertyChangedEventArgs("IsDevolucao");
        public static readonly PropertyChangedEventArgs IsDevolucaoDeAtivoImobilizado = new PropertyChangedEventArgs("IsDevolucaoDeAtivoImobilizado");
        /// <summary>
        /// IsEntrada and IsSaida are separate entries, so a listener that follows the direction of
        /// the invoice has to match both names.
        /// </summary>
        public static readonly PropertyChangedEventArgs IsEntrada = new PropertyChangedEventArgs("IsEntrada");
        public static readonly PropertyChangedEventArgs IsNotaFiscalFatura = new PropertyChangedEventArgs("IsNotaFiscalFatura");
        public static readonly PropertyChangedEventArgs IsSaida = new PropertyChangedEventArgs("IsSaida");
        public static readonly PropertyChangedEventArgs LocalDeEntrega = new PropertyChangedEventArgs("LocalDeEntrega");
        public static readonly PropertyChangedEventArgs ModalidadeFrete = new PropertyChangedEventArgs("ModalidadeFrete");
        public static readonly PropertyChangedEventArgs MotivoRejeicaoSefaz = new PropertyChangedEventArgs("MotivoRejeicaoSefaz");
        public static readonly PropertyChangedEventArgs NaturezaDeOperacao = new PropertyChangedEventArgs("NaturezaDeOperacao");
        public static readonly PropertyChangedEventArgs NumeroNotaFiscal = new PropertyChangedEventArgs("NumeroNotaFiscal");
        public static readonly PropertyChangedEventArgs NumeroReciboSefaz = new PropertyChangedEventArgs("NumeroReciboSefaz");
        public static readonly PropertyChangedEventArgs Observacoes = new PropertyChangedEventArgs("Observacoes");
        public static readonly PropertyChangedEventArgs Pedido = new PropertyChangedEventArgs("Pedido");
        public static readonly PropertyChangedEventArgs Pesagem = new PropertyChangedEventArgs("Pesagem");
        public static readonly PropertyChangedEventArgs PlacaDoReboque = new PropertyChangedEventArgs("PlacaDoReboque");
        public static readonly PropertyChangedEventArgs PlacaDoVeiculo = new PropertyChangedEventArgs("PlacaDoVeiculo");
        public static readonly PropertyChangedEventArgs SerieNotaFiscal = new PropertyChangedEventArgs("SerieNotaFiscal");
        public static readonly PropertyChangedEventArgs SituacaoNFe = new PropertyChangedEventArgs("SituacaoNFe");
        public static readonly PropertyChangedEventArgs Tipo = new PropertyChangedEventArgs("Tipo");
        public static readonly PropertyChangedEventArgs TipoDeNotaFiscal = new PropertyChangedEventArgs("TipoDeNotaFiscal");
        public static readonly PropertyChangedEventArgs Transportadora = new PropertyChangedEventArgs("Transportadora");
        public static readonly PropertyChangedEventArgs UnidadeDaFederacaoDoReboque = new PropertyChangedEventArgs("UnidadeDaFederacaoDoReboque");
        public static readonly PropertyChangedEventArgs UnidadeDaFederacaoDoVeiculo = new PropertyChangedEventArgs("UnidadeDaFederacaoDoVeiculo");
        /// <summary>
        /// The five value entries that end the list (ValorAcrescimosEDescontos, ValorLiquido,
        /// ValorTotalDasRetencoes, ValorTotalDosProdutos, ValorTotalParaRecebimento) are
        /// independent names. A notification for one says nothing about the others, so a screen
        /// showing totals must match each name it displays.
        /// </summary>
        public static readonly PropertyChangedEventArgs ValorAcrescimosEDescontos = new PropertyChangedEventArgs("ValorAcrescimosEDescontos");
        public static readonly PropertyChangedEventArgs ValorLiquido = new PropertyChangedEventArgs("ValorLiquido");
        public static readonly PropertyChangedEventArgs ValorTotalDasRetencoes = new PropertyChangedEventArgs("ValorTotalDasRetencoes");
        public static readonly PropertyChangedEventArgs ValorTotalDosProdutos = new PropertyChangedEventArgs("ValorTotalDosProdutos");
        /// <summary>
        /// A new property needs one field here whose string is exactly the property's name, because
        /// PropertyChanged listeners compare PropertyName by string. The alphabetical order of the
        /// list has no effect at run time.
        /// </summary>
        public static readonly PropertyChangedEventArgs ValorTotalParaRecebimento = new PropertyChangedEventArgs("ValorTotalParaRecebimento");
    }
}
