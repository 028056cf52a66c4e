/*
 * Keeps the data of a purchase invoice, its items, its withheld taxes and its referenced notes as
 * properties whose setters store a value and raise OnPropertyChanged only when it differs from the
 * stored one. Text is compared ordinally, numbers, dates and nullables by value, and objects with
 * ==. The three child collections are private lists that change only through the Adiciona and
 * Remove methods, which give each added child the note's repository unless it already has one and
 * then notify the collection's property. Each item points back at its note and loads its stock
 * item from the repository on first read, caching it until IdItem changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using Domain.Estoques;
using Domain.Vendas;
using Newtonsoft.Json;

namespace Domain.Compras
{
    /// <summary>
    /// A supplier's invoice (NF-e de entrada): header, items, withheld taxes and the notes it
    /// refers to. The two Atualiza methods (NotaFiscalDeCompraBO.cs and .AtualizacaoPelaIntegracao.cs) fill it from the
    /// purchase screen and from integrated systems.
    /// </summary>
    public partial class NotaFiscalDeCompraBO
    {
        private string chaveDeAcesso;
        private string codigoDocumentoFiscalIcms;
        private DateTime dataDeEmissao;
        private DateTime dataDeEntrada;
        private DateTime? dataDeVencimento;
        private int idAnoAgricola;
        private int? idArquivoPdf;
        private int? idArquivoRSE;
        private int? idArquivoXml;
        private int idFornecedor;
        private int? idInscricaoEstadual;
        private int? idNotaDeDebito;
        private int? idPesagem;
        private int? idRemetente;
        private int idTipoDeEntrada;
        private int? idUnidadeDeNegocio;
        private int? modalidadeFrete;
        private string naturezaDaOperacao;
        /// <summary>
        /// The number is an int, so it holds digits only, while the series is kept apart as text
        /// below.
        /// </summary>
        private int numeroNotaFiscal;
        private string observacao;
        private string informacoesComplementares;
        private string serieNotaFiscal;
        private string siglaDoEstadoDeOrigem;
        private string siglaDoEstadoDeDestino;
        /// <summary>
        /// Nullable, so null and 0 are distinct values for the setter's comparison.
        /// </summary>
        private int? situacaoDeCompraSemOrdem;
        private string tag1;
        private int tipoDeOperacao;
        private decimal valorDoDesconto;
        private decimal valorImpostosARecuperar;
        private decimal valorLiquido;
        private decimal valorTotalDasRetencoesPersistidas;
        private decimal valorTotalDosProdutos;
        /// <summary>
        /// Unlike IdFornecedor, the type lets a note have no company. Assigning null over null
        /// raises nothing.
        /// </summary>
        private int? idEmpresa;
        /// <summary>
        /// Both classifications are held as DTO references. Changing one of the DTO's own fields
        /// does not pass through the setters below and raises no notification.
        /// </summary>
        private ClassificacaoContabilDTO classificacaoContabilDoDesconto;
        private ClassificacaoContabilDTO classificacaoContabilDoCredito;
        /// <summary>
        /// A plain flag with a public setter. In the code here only its property reads or writes
        /// it.
        /// </summary>
        private bool isIbsCbsDosItensAtualizado;
        /// <summary>
        /// The list object is readonly and Itens hands it out directly, so a reference that a
        /// caller keeps sees later additions and clears.
        /// </summary>
        private readonly List<Item> itens = new List<Item>();
        /// <summary>
        /// Created once with the note. RemoveRetencoes empties this object instead of replacing it,
        /// so references taken from Retencoes stay valid.
        /// </summary>
        private readonly RetencoesBO retencoes = new RetencoesBO();
        /// <summary>
        /// Same pattern as the items: readonly, exposed as is through NotasReferenciadas, and
        /// changed only by its Adiciona and Remove methods.
        /// </summary>
        private readonly List<NotaReferenciada> notasReferenciadas = new List<NotaReferenciada>();

        /// <summary>
        /// Set by Atualiza when the set of outgoing notes this note refers to changed.
        /// </summary>
        private bool isNotasDeSaidaReferenciadasAlteradas;

        public string ChaveDeAcesso
        {
            get => chaveDeAcesso;
            set
            {
                // Ordinal comparison: a key that differs by one character, case included, is
                // stored and notified. The same key again returns here.
                if (string.Equals(chaveDeAcesso, value, StringComparison.Ordinal))
                {
                    return;
                }
                chaveDeAcesso = value;
                OnPropertyChanged(nameof(ChaveDeAcesso));
            }
        }

        public string CodigoDocumentoFiscalIcms
        {
            get => codigoDocumentoFiscalIcms;
            set
            {
                if (string.Equals(codigoDocumentoFiscalIcms, value, StringComparison.Ordinal))
                {
                    return;
                }
                codigoDocumentoFiscalIcms = value;
                OnPropertyChanged(nameof(CodigoDocumentoFiscalIcms));
            }
        }

        public DateTime DataDeEmissao
        {
            get => dataDeEmissao;
            set
            {
                // DateTime.Equals ignores Kind, so re-entering the same moment marked Utc instead
                // of Local counts as unchanged and keeps the old Kind.
                if (DateTime.Equals(dataDeEmissao, value))
                {
                    return;
                }
                dataDeEmissao = value;
                OnPropertyChanged(nameof(DataDeEmissao));
            }
        }

        public DateTime DataDeEntrada
        {
            get => dataDeEntrada;
            set
            {
                if (DateTime.Equals(dataDeEntrada, value))
                {
                    return;
                }
                dataDeEntrada = value;
                OnPropertyChanged(nameof(DataDeEntrada));
            }
        }

        public DateTime? DataDeVencimento
        {
            get => dataDeVencimento;
            set
            {
                // Nullable.Equals treats null and null as equal and null and any date as
                // different. Clearing a due date notifies once, and clearing it again does
                // nothing.
                if (Nullable.Equals(dataDeVencimento, value))
                {
                    return;
                }
                dataDeVencimento = value;
                OnPropertyChanged(nameof(DataDeVencimento));
            }
        }

        public int IdAnoAgricola
        {
            get => idAnoAgricola;
            set
            {
                // A plain int: 0 is an ordinary value, and setting 0 on a new note, whose field
                // starts at 0, raises nothing.
                if (idAnoAgricola == value)
                {
                    return;
                }
                idAnoAgricola = value;
                OnPropertyChanged(nameof(IdAnoAgricola));
            }
        }

        public int? IdArquivoPdf
        {
            get => idArquivoPdf;
            set
            {
                // Null means no file here. Setting 0 over null is a change and notifies, because
                // Nullable.Equals does not treat null as 0.
                if (Nullable.Equals(idArquivoPdf, value))
                {
                    return;
                }
                idArquivoPdf = value;
                OnPropertyChanged(nameof(IdArquivoPdf));
            }
        }

        public int? IdArquivoRSE
        {
            get => idArquivoRSE;
            set
            {
                if (Nullable.Equals(idArquivoRSE, value))
                {
                    return;
                }
                idArquivoRSE = value;
                OnPropertyChanged(nameof(IdArquivoRSE));
            }
        }

        public int? IdArquivoXml
        {
            get => idArquivoXml;
            set
            {
                if (Nullable.Equals(idArquivoXml, value))
                {
                    return;
                }
                idArquivoXml = value;
                OnPropertyChanged(nameof(IdArquivoXml));
            }
        }

        public int IdFornecedor
        {
            get => idFornecedor;
            set
            {
                // A supplier id is a plain int, so it always holds a number. A new note reads 0
                // until one is assigned.
                if (idFornecedor == value)
                {
                    return;
                }
                idFornecedor = value;
                OnPropertyChanged(nameof(IdFornecedor));
            }
        }

        public int? IdInscricaoEstadual
        {
            get => idInscricaoEstadual;
            set
            {
                if (Nullable.Equals(idInscricaoEstadual, value))
                {
                    return;
                }
                idInscricaoEstadual = value;
                OnPropertyChanged(nameof(IdInscricaoEstadual));
            }
        }

        public int? IdNotaDeDebito
        {
            get => idNotaDeDebito;
            set
            {
                if (Nullable.Equals(idNotaDeDebito, value))
                {
                    return;
                }
                idNotaDeDebito = value;
                OnPropertyChanged(nameof(IdNotaDeDebito));
            }
        }

        public int? IdPesagem
        {
            get => idPesagem;
            set
            {
                if (Nullable.Equals(idPesagem, value))
                {
                    return;
                }
                idPesagem = value;
                OnPropertyChanged(nameof(IdPesagem));
            }
        }

        public int? IdRemetente
        {
            get => idRemetente;
            set
            {
                if (Nullable.Equals(idRemetente, value))
                {
                    return;
                }
                idRemetente = value;
                OnPropertyChanged(nameof(IdRemetente));
            }
        }

        public int IdTipoDeEntrada
        {
            get => idTipoDeEntrada;
            set
            {
                if (idTipoDeEntrada == value)
                {
                    return;
                }
                idTipoDeEntrada = value;
                OnPropertyChanged(nameof(IdTipoDeEntrada));
            }
        }

        public int? IdUnidadeDeNegocio
        {
            get => idUnidadeDeNegocio;
            set
            {
                if (Nullable.Equals(idUnidadeDeNegocio, value))
                {
                    return;
                }
                idUnidadeDeNegocio = value;
                OnPropertyChanged(nameof(IdUnidadeDeNegocio));
            }
        }

        public int? ModalidadeFrete
        {
            get => modalidadeFrete;
            set
            {
                // Freight mode is a nullable int, so clearing it to null differs from setting it
                // to 0.
                if (Nullable.Equals(modalidadeFrete, value))
                {
                    return;
                }
                modalidadeFrete = value;
                OnPropertyChanged(nameof(ModalidadeFrete));
            }
        }

        public string NaturezaDaOperacao
        {
            get => naturezaDaOperacao;
            set
            {
                if (string.Equals(naturezaDaOperacao, value, StringComparison.Ordinal))
                {
                    return;
                }
                naturezaDaOperacao = value;
                OnPropertyChanged(nameof(NaturezaDaOperacao));
            }
        }

        public int NumeroNotaFiscal
        {
            get => numeroNotaFiscal;
            set
            {
                if (numeroNotaFiscal == value)
                {
                    return;
                }
                numeroNotaFiscal = value;
                OnPropertyChanged(nameof(NumeroNotaFiscal));
            }
        }

        public string Observacao
        {
            get => observacao;
            set
            {
                // Free text is compared in full on each assignment. Only a change in at least one
                // character notifies, and the text is stored as given, without trimming.
                if (string.Equals(observacao, value, StringComparison.Ordinal))
                {
                    return;
                }
                observacao = value;
                OnPropertyChanged(nameof(Observacao));
            }
        }

        public string InformacoesComplementares
        {
            get => informacoesComplementares;
            set
            {
                // Same comparison as Observacao. The two texts are independent, and setting one
                // leaves the other untouched.
                if (string.Equals(informacoesComplementares, value, StringComparison.Ordinal))
                {
                    return;
                }
                informacoesComplementares = value;
                OnPropertyChanged(nameof(InformacoesComplementares));
            }
        }

        public string SerieNotaFiscal
        {
            get => serieNotaFiscal;
            set
            {
                // Series "1" and "001" are different strings under ordinal comparison, so
                // switching between them notifies.
                if (string.Equals(serieNotaFiscal, value, StringComparison.Ordinal))
                {
                    return;
                }
                serieNotaFiscal = value;
                OnPropertyChanged(nameof(SerieNotaFiscal));
            }
        }

        public string SiglaDoEstadoDeOrigem
        {
            get => siglaDoEstadoDeOrigem;
            set
            {
                // State abbreviations are compared ordinally and stored as given, so "sp" over
                // "SP" is a change and is not uppercased.
                if (string.Equals(siglaDoEstadoDeOrigem, value, StringComparison.Ordinal))
                {
                    return;
                }
                siglaDoEstadoDeOrigem = value;
                OnPropertyChanged(nameof(SiglaDoEstadoDeOrigem));
            }
        }

        public string SiglaDoEstadoDeDestino
        {
            get => siglaDoEstadoDeDestino;
            set
            {
                if (string.Equals(siglaDoEstadoDeDestino, value, StringComparison.Ordinal))
                {
                    return;
                }
                siglaDoEstadoDeDestino = value;
                OnPropertyChanged(nameof(SiglaDoEstadoDeDestino));
            }
        }

        public int? SituacaoDeCompraSemOrdem
        {
            get => situacaoDeCompraSemOrdem;
            set
            {
                if (Nullable.Equals(situacaoDeCompraSemOrdem, value))
                {
                    return;
                }
                situacaoDeCompraSemOrdem = value;
                OnPropertyChanged(nameof(SituacaoDeCompraSemOrdem));
            }
        }

        public string Tag1
        {
            get => tag1;
            set
            {
                // Compared ordinally and stored as given, with no trimming or validation.
                if (string.Equals(tag1, value, StringComparison.Ordinal))
                {
                    return;
                }
                tag1 = value;
                OnPropertyChanged(nameof(Tag1));
            }
        }

        public int TipoDeOperacao
        {
            get => tipoDeOperacao;
            set
            {
                if (tipoDeOperacao == value)
                {
                    return;
                }
                tipoDeOperacao = value;
                OnPropertyChanged(nameof(TipoDeOperacao));
            }
        }

        public decimal ValorDoDesconto
        {
            get => valorDoDesconto;
            set
            {
                // decimal.Equals compares the numeric value, not the scale. Assigning 10.00M over
                // 10.0M returns here, and the stored value keeps scale 1.
                if (decimal.Equals(valorDoDesconto, value))
                {
                    return;
                }
                valorDoDesconto = value;
                OnPropertyChanged(nameof(ValorDoDesconto));
            }
        }

        public decimal ValorImpostosARecuperar
        {
            get => valorImpostosARecuperar;
            set
            {
                if (decimal.Equals(valorImpostosARecuperar, value))
                {
                    return;
                }
                valorImpostosARecuperar = value;
                OnPropertyChanged(nameof(ValorImpostosARecuperar));
            }
        }

        public decimal ValorLiquido
        {
            get => valorLiquido;
            set
            {
                // Stored as given. The net value is not recomputed from the items or the withheld
                // taxes.
                if (decimal.Equals(valorLiquido, value))
                {
                    return;
                }
                valorLiquido = value;
                OnPropertyChanged(nameof(ValorLiquido));
            }
        }

        public decimal ValorTotalDasRetencoesPersistidas
        {
            get => valorTotalDasRetencoesPersistidas;
            set
            {
                // Stored as given. Neither AdicionaRetencao nor RemoveRetencoes changes it, so it
                // can differ from Retencoes.ValorTotal.
                if (decimal.Equals(valorTotalDasRetencoesPersistidas, value))
                {
                    return;
                }
                valorTotalDasRetencoesPersistidas = value;
                OnPropertyChanged(nameof(ValorTotalDasRetencoesPersistidas));
            }
        }

        public decimal ValorTotalDosProdutos
        {
            get => valorTotalDosProdutos;
            set
            {
                // Stored as given. Adding or removing items does not update this total.
                if (decimal.Equals(valorTotalDosProdutos, value))
                {
                    return;
                }
                valorTotalDosProdutos = value;
                OnPropertyChanged(nameof(ValorTotalDosProdutos));
            }
        }

        public int? IdEmpresa
        {
            get => idEmpresa;
            set
            {
                if (Nullable.Equals(idEmpresa, value))
                {
                    return;
                }
                idEmpresa = value;
                OnPropertyChanged(nameof(IdEmpresa));
            }
        }

        public ClassificacaoContabilDTO ClassificacaoContabilDoDesconto
        {
            get => classificacaoContabilDoDesconto;
            set
            {
                // == compares the DTO references unless ClassificacaoContabilDTO defines its own
                // operator. Assigning the same instance returns early.
                if (classificacaoContabilDoDesconto == value)
                {
                    return;
                }
                classificacaoContabilDoDesconto = value;
                OnPropertyChanged(nameof(ClassificacaoContabilDoDesconto));
            }
        }

        public ClassificacaoContabilDTO ClassificacaoContabilDoCredito
        {
            get => classificacaoContabilDoCredito;
            set
            {
                if (classificacaoContabilDoCredito == value)
                {
                    return;
                }
                classificacaoContabilDoCredito = value;
                OnPropertyChanged(nameof(ClassificacaoContabilDoCredito));
            }
        }

        public bool IsIbsCbsDosItensAtualizado
        {
            get => isIbsCbsDosItensAtualizado;
            set
            {
                if (isIbsCbsDosItensAtualizado == value)
                {
                    return;
                }
                isIbsCbsDosItensAtualizado = value;
                OnPropertyChanged(nameof(IsIbsCbsDosItensAtualizado));
            }
        }
        /// <summary>
        /// A read-only view of the flag that Atualiza sets. AdicionaNotaReferenciada and
        /// RemoveNotasReferenciadas leave it as it is.
        /// </summary>
        public bool IsNotasDeSaidaReferenciadasAlteradas => isNotasDeSaidaReferenciadasAlteradas;

        /// <summary>
        /// Exposes the private list itself as IReadOnlyList. Callers cannot add through it, so
        /// AdicionaItem is the way in, and its notification is the signal that the list changed.
        /// </summary>
        public IReadOnlyList<Item> Itens => itens;

        /// <summary>
        /// Returns the same RetencoesBO for the note's whole life. Its totals are plain properties
        /// and raise no notification of their own.
        /// </summary>
        public RetencoesBO Retencoes => retencoes;

        public IReadOnlyList<NotaReferenciada> NotasReferenciadas => notasReferenciadas;

        /// <summary>
        /// Attaches the item to this note: it shares the note's repository and takes its Id.
        /// </summary>
        public void AdicionaItem(Item item)
        {
            // An item that already has a repository keeps it. Only an item without one gets the
            // note's repository, so items loaded elsewhere are not rebound.
            item.Repositorio = item.Repositorio ?? repositorio;
            // Nota now points at this note. Another note that already lists the item keeps it in
            // its own list, because only the back-reference moves.
            item.Nota = this;
            // List.Add accepts duplicates, so adding the same item twice lists it twice.
            itens.Add(item);
            // The notification names Itens, not the added item, so listeners re-read the whole
            // list.
            OnPropertyChanged(nameof(Itens));
        }

        public void RemoveItens()
        {
            // Each item's back-reference is cleared before the list is emptied, so removed items
            // no longer reach this note through Nota.
            foreach (var item in itens)
            {
                item.Nota = null;
            }
            itens.Clear();
            // One notification covers the whole removal, and it fires even when the list was
            // already empty.
            OnPropertyChanged(nameof(Itens));
        }

        public void AdicionaRetencao(Retencao retencao)
        {
            // Same repository rule as AdicionaItem. The tax gets no back-reference to the note.
            retencao.Repositorio = retencao.Repositorio ?? repositorio;
            // Writes to the internal list directly. PercentagemTotal, ValorDaBaseDeCalculo and
            // ValorTotal are left untouched, so they do not include this tax until they are set.
            retencoes.itens.Add(retencao);
            OnPropertyChanged(nameof(Retencoes));
        }

        /// <summary>
        /// Removes every withheld tax and zeroes the totals.
        /// </summary>
        public void RemoveRetencoes()
        {
            retencoes.itens.Clear();
            // The totals are zeroed with the list so that the emptied RetencoesBO does not report
            // the removed taxes. For example, after removing IRRF of 150 and INSS of 110,
            // ValorTotal reads 0, not 260.
            retencoes.PercentagemTotal = 0M;
            retencoes.ValorDaBaseDeCalculo = 0M;
            retencoes.ValorTotal = 0M;
            // Notifies Retencoes even though the object is the same one, so listeners re-read its
            // items and totals.
            OnPropertyChanged(nameof(Retencoes));
        }

        public void AdicionaNotaReferenciada(NotaReferenciada notaReferenciada)
        {
            // Same repository rule as the other Adiciona methods, and duplicates are kept.
            notaReferenciada.Repositorio = notaReferenciada.Repositorio ?? repositorio;
            notasReferenciadas.Add(notaReferenciada);
            OnPropertyChanged(nameof(NotasReferenciadas));
        }

        public void RemoveNotasReferenciadas()
        {
            // Unlike RemoveItens, there is no back-reference to clear.
            // IsNotasDeSaidaReferenciadasAlteradas is not touched.
            notasReferenciadas.Clear();
            OnPropertyChanged(nameof(NotasReferenciadas));
        }

        /// <summary>
        /// An item of the note. IdItem names the stock item (ItemDeEstoque, loaded on first
        /// read); an item without one is a service or an expense.
        /// </summary>
        public partial class Item : BasicBO
        {
            /// <summary>
            /// The numeric note id, kept apart from the Nota reference. AdicionaItem sets Nota but
            /// not this value.
            /// </summary>
            private int idNota;
            private int? idItem;
            private int? idUnidade;
            private int? idCliente;
            private int? idLocalDeArmazenagem;
            private int? idLocalDeArmazenagemDeOrigem;
            private int? idOrdemDeCompra;
            private int? idItemDeOrdemDeCompra;
            private int? idMoedaDaOrdemDeCompra;
            private int? idUnidadeDeMedidaDaOrdemDeCompra;
            private string cfopEntrada;
            private string cfopSaida;
            private string codigoDoProduto;
            private DateTime? dataDaNotaFiscal;
            private string destino;
            private string especificacoes;
            private bool geraCreditoIcms;
            private bool geraCreditoIcmsSt;
            private bool geraCreditoIpi;
            private string nomeDoLocalDeArmazenagem;
            private string numeroDoPedido;
            private string numeroESerieDaNotaFiscal;
            private decimal quantidade;
            private decimal quantidadeDescontos;
            private decimal quantidadeLiquida;
            private decimal valor;
            private decimal valorAcrescimosEDescontos;
            private decimal valorDesconto;
            private decimal valorFinalLiquido;
            private decimal valorFrete;
            private decimal valorIcms;
            private decimal valorIcmsSt;
            private decimal valorIpi;
            private decimal valorLiquido;
            private decimal? valorLiquidoEmMoedaEstrangeira;
            private decimal valorNaoReembolsavel;
            private decimal valorOutrasDespesas;
            private decimal valorRateioFrete;
            private decimal valorSeguro;
            private decimal valorUnitario;
            private decimal valorUnitarioMedioDaOrdemDeCompra;
            private decimal valorPis;
            private decimal valorPisSt;
            private decimal valorCofins;
            private decimal valorCofinsSt;
            private string cstIcmsOrigem;
            private string cstIcmsDestino;
            private string cstPis;
            private string cstCofins;
            private decimal valorBcIcms;
            private decimal valorBcIcmsSt;
            private decimal valorBcPis;
            private decimal valorBcPisSt;
            private decimal valorBcCofins;
            private decimal valorBcCofinsSt;
            private decimal aliquotaIcms;
            private decimal aliquotaIcmsSt;
            private decimal aliquotaPis;
            private decimal aliquotaPisSt;
            private decimal aliquotaCofins;
            private decimal aliquotaCofinsSt;
            private int? idClassificaoDeProduto;
            private int? idItemDeImobilizado;
            private int? idLote;
            private string codigoDeFrota;
            private string descricaoDeItemDeImobilizado;
            private string especialidade;
            private decimal leituraHorimetro;
            private ClassificacaoContabilDTO classificacaoContabil;
            private MesDeReferenciaBO mesDeReferencia;
            private IbsCbsBO ibsCbs;
            private string nomeDoLocalDeArmazenagemDeOrigem;
            /// <summary>
            /// Cache for ItemDeEstoque: null until the first successful read, and reset by the
            /// IdItem setter.
            /// </summary>
            private ItemDeEstoqueBO itemDeEstoque;

            /// <summary>
            /// JsonIgnore keeps serialization from following the item back into its note, whose
            /// Itens contain this item again.
            /// </summary>
            [JsonIgnore]
            public NotaFiscalDeCompraBO Nota { get; internal set; }

            public int IdNota
            {
                get => idNota;
                set
                {
                    if (idNota == value)
                    {
                        return;
                    }
                    idNota = value;
                    OnPropertyChanged(nameof(IdNota));
                }
            }

            public int? IdItem
            {
                get => idItem;
                set
                {
                    if (Nullable.Equals(idItem, value))
                    {
                        return;
                    }
                    idItem = value;
                    OnPropertyChanged(nameof(IdItem));
                    // Clears the cached stock item after the new id is stored, so the next read of
                    // ItemDeEstoque loads the item this id names. An unchanged id returns earlier
                    // and keeps the cache.
                    itemDeEstoque = null;
                }
            }

            public int? IdUnidade
            {
                get => idUnidade;
                set
                {
                    if (Nullable.Equals(idUnidade, value))
                    {
                        return;
                    }
                    idUnidade = value;
                    OnPropertyChanged(nameof(IdUnidade));
                }
            }

            public int? IdCliente
            {
                get => idCliente;
                set
                {
                    if (Nullable.Equals(idCliente, value))
                    {
                        return;
                    }
                    idCliente = value;
                    OnPropertyChanged(nameof(IdCliente));
                }
            }

            public int? IdLocalDeArmazenagem
            {
                get => idLocalDeArmazenagem;
                set
                {
                    if (Nullable.Equals(idLocalDeArmazenagem, value))
                    {
                        return;
                    }
                    idLocalDeArmazenagem = value;
                    OnPropertyChanged(nameof(IdLocalDeArmazenagem));
                }
            }

            public int? IdLocalDeArmazenagemDeOrigem
            {
                get => idLocalDeArmazenagemDeOrigem;
                set
                {
                    if (Nullable.Equals(idLocalDeArmazenagemDeOrigem, value))
                    {
                        return;
                    }
                    idLocalDeArmazenagemDeOrigem = value;
                    OnPropertyChanged(nameof(IdLocalDeArmazenagemDeOrigem));
                }
            }

            public int? IdOrdemDeCompra
            {
                get => idOrdemDeCompra;
                set
                {
                    // The order id and the order-item id are separate nullables, and setting one
                    // does not change the other.
                    if (Nullable.Equals(idOrdemDeCompra, value))
                    {
                        return;
                    }
                    idOrdemDeCompra = value;
                    OnPropertyChanged(nameof(IdOrdemDeCompra));
                }
            }

            public int? IdItemDeOrdemDeCompra
            {
                get => idItemDeOrdemDeCompra;
                set
                {
                    if (Nullable.Equals(idItemDeOrdemDeCompra, value))
                    {
                        return;
                    }
                    idItemDeOrdemDeCompra = value;
                    OnPropertyChanged(nameof(IdItemDeOrdemDeCompra));
                }
            }

            public int? IdMoedaDaOrdemDeCompra
            {
                get => idMoedaDaOrdemDeCompra;
                set
                {
                    if (Nullable.Equals(idMoedaDaOrdemDeCompra, value))
                    {
                        return;
                    }
                    idMoedaDaOrdemDeCompra = value;
                    OnPropertyChanged(nameof(IdMoedaDaOrdemDeCompra));
                }
            }

            public int? IdUnidadeDeMedidaDaOrdemDeCompra
            {
                get => idUnidadeDeMedidaDaOrdemDeCompra;
                set
                {
                    if (Nullable.Equals(idUnidadeDeMedidaDaOrdemDeCompra, value))
                    {
                        return;
                    }
                    idUnidadeDeMedidaDaOrdemDeCompra = value;
                    OnPropertyChanged(nameof(IdUnidadeDeMedidaDaOrdemDeCompra));
                }
            }

            public string CfopEntrada
            {
                get => cfopEntrada;
                set
                {
                    // CFOP codes are text compared ordinally, so the same code written with and
                    // without a dot counts as different. Entry and exit codes are independent.
                    if (string.Equals(cfopEntrada, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    cfopEntrada = value;
                    OnPropertyChanged(nameof(CfopEntrada));
                }
            }

            public string CfopSaida
            {
                get => cfopSaida;
                set
                {
                    if (string.Equals(cfopSaida, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    cfopSaida = value;
                    OnPropertyChanged(nameof(CfopSaida));
                }
            }

            public string CodigoDoProduto
            {
                get => codigoDoProduto;
                set
                {
                    if (string.Equals(codigoDoProduto, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    codigoDoProduto = value;
                    OnPropertyChanged(nameof(CodigoDoProduto));
                }
            }

            public DateTime? DataDaNotaFiscal
            {
                get => dataDaNotaFiscal;
                set
                {
                    // A per-item date, independent of the note's DataDeEmissao. A null item date
                    // is not filled from the note here.
                    if (Nullable.Equals(dataDaNotaFiscal, value))
                    {
                        return;
                    }
                    dataDaNotaFiscal = value;
                    OnPropertyChanged(nameof(DataDaNotaFiscal));
                }
            }

            public string Destino
            {
                get => destino;
                set
                {
                    if (string.Equals(destino, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    destino = value;
                    OnPropertyChanged(nameof(Destino));
                }
            }

            public string Especificacoes
            {
                get => especificacoes;
                set
                {
                    if (string.Equals(especificacoes, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    especificacoes = value;
                    OnPropertyChanged(nameof(Especificacoes));
                }
            }

            public bool GeraCreditoIcms
            {
                get => geraCreditoIcms;
                set
                {
                    // Each credit flag is independent. Setting one does not change the tax values
                    // or the other flags.
                    if (geraCreditoIcms == value)
                    {
                        return;
                    }
                    geraCreditoIcms = value;
                    OnPropertyChanged(nameof(GeraCreditoIcms));
                }
            }

            public bool GeraCreditoIcmsSt
            {
                get => geraCreditoIcmsSt;
                set
                {
                    if (geraCreditoIcmsSt == value)
                    {
                        return;
                    }
                    geraCreditoIcmsSt = value;
                    OnPropertyChanged(nameof(GeraCreditoIcmsSt));
                }
            }

            public bool GeraCreditoIpi
            {
                get => geraCreditoIpi;
                set
                {
                    if (geraCreditoIpi == value)
                    {
                        return;
                    }
                    geraCreditoIpi = value;
                    OnPropertyChanged(nameof(GeraCreditoIpi));
                }
            }

            public string NomeDoLocalDeArmazenagem
            {
                get => nomeDoLocalDeArmazenagem;
                set
                {
                    // The storage place's name is held apart from IdLocalDeArmazenagem, so setting
                    // the id leaves the name as it was.
                    if (string.Equals(nomeDoLocalDeArmazenagem, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    nomeDoLocalDeArmazenagem = value;
                    OnPropertyChanged(nameof(NomeDoLocalDeArmazenagem));
                }
            }

            public string NumeroDoPedido
            {
                get => numeroDoPedido;
                set
                {
                    if (string.Equals(numeroDoPedido, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    numeroDoPedido = value;
                    OnPropertyChanged(nameof(NumeroDoPedido));
                }
            }

            public string NumeroESerieDaNotaFiscal
            {
                get => numeroESerieDaNotaFiscal;
                set
                {
                    // Number and series arrive here joined in one string, and the setter neither
                    // splits nor checks it.
                    if (string.Equals(numeroESerieDaNotaFiscal, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    numeroESerieDaNotaFiscal = value;
                    OnPropertyChanged(nameof(NumeroESerieDaNotaFiscal));
                }
            }

            public decimal Quantidade
            {
                get => quantidade;
                set
                {
                    // Stored as given. QuantidadeLiquida is not derived from this value and
                    // QuantidadeDescontos: setting 100 with 5 of discounts leaves
                    // QuantidadeLiquida unchanged until it is set to 95.
                    if (decimal.Equals(quantidade, value))
                    {
                        return;
                    }
                    quantidade = value;
                    OnPropertyChanged(nameof(Quantidade));
                }
            }

            public decimal QuantidadeDescontos
            {
                get => quantidadeDescontos;
                set
                {
                    if (decimal.Equals(quantidadeDescontos, value))
                    {
                        return;
                    }
                    quantidadeDescontos = value;
                    OnPropertyChanged(nameof(QuantidadeDescontos));
                }
            }

            public decimal QuantidadeLiquida
            {
                get => quantidadeLiquida;
                set
                {
                    if (decimal.Equals(quantidadeLiquida, value))
                    {
                        return;
                    }
                    quantidadeLiquida = value;
                    OnPropertyChanged(nameof(QuantidadeLiquida));
                }
            }

            public decimal Valor
            {
                get => valor;
                set
                {
                    // Valor is not recomputed from Quantidade and ValorUnitario. With 10 units at
                    // 2.50 it stays whatever was last assigned, not 25, until it is set.
                    if (decimal.Equals(valor, value))
                    {
                        return;
                    }
                    valor = value;
                    OnPropertyChanged(nameof(Valor));
                }
            }

            public decimal ValorAcrescimosEDescontos
            {
                get => valorAcrescimosEDescontos;
                set
                {
                    // Stored as given, apart from ValorDesconto. Neither setter adjusts the other.
                    if (decimal.Equals(valorAcrescimosEDescontos, value))
                    {
                        return;
                    }
                    valorAcrescimosEDescontos = value;
                    OnPropertyChanged(nameof(ValorAcrescimosEDescontos));
                }
            }

            public decimal ValorDesconto
            {
                get => valorDesconto;
                set
                {
                    if (decimal.Equals(valorDesconto, value))
                    {
                        return;
                    }
                    valorDesconto = value;
                    OnPropertyChanged(nameof(ValorDesconto));
                }
            }

            public decimal ValorFinalLiquido
            {
                get => valorFinalLiquido;
                set
                {
                    // Stored as given. No other setter here updates the final net value.
                    if (decimal.Equals(valorFinalLiquido, value))
                    {
                        return;
                    }
                    valorFinalLiquido = value;
                    OnPropertyChanged(nameof(ValorFinalLiquido));
                }
            }

            public decimal ValorFrete
            {
                get => valorFrete;
                set
                {
                    // The item's own freight is kept next to ValorRateioFrete, its share of a
                    // prorated freight. Neither setter touches the other.
                    if (decimal.Equals(valorFrete, value))
                    {
                        return;
                    }
                    valorFrete = value;
                    OnPropertyChanged(nameof(ValorFrete));
                }
            }

            public decimal ValorIcms
            {
                get => valorIcms;
                set
                {
                    if (decimal.Equals(valorIcms, value))
                    {
                        return;
                    }
                    valorIcms = value;
                    OnPropertyChanged(nameof(ValorIcms));
                }
            }

            public decimal ValorIcmsSt
            {
                get => valorIcmsSt;
                set
                {
                    if (decimal.Equals(valorIcmsSt, value))
                    {
                        return;
                    }
                    valorIcmsSt = value;
                    OnPropertyChanged(nameof(ValorIcmsSt));
                }
            }

            public decimal ValorIpi
            {
                get => valorIpi;
                set
                {
                    if (decimal.Equals(valorIpi, value))
                    {
                        return;
                    }
                    valorIpi = value;
                    OnPropertyChanged(nameof(ValorIpi));
                }
            }

            public decimal ValorLiquido
            {
                get => valorLiquido;
                set
                {
                    if (decimal.Equals(valorLiquido, value))
                    {
                        return;
                    }
                    valorLiquido = value;
                    OnPropertyChanged(nameof(ValorLiquido));
                }
            }

            public decimal? ValorLiquidoEmMoedaEstrangeira
            {
                get => valorLiquidoEmMoedaEstrangeira;
                set
                {
                    // Null and 0 differ for Nullable.Equals, so clearing the foreign-currency
                    // value notifies even when it was 0.
                    if (Nullable.Equals(valorLiquidoEmMoedaEstrangeira, value))
                    {
                        return;
                    }
                    valorLiquidoEmMoedaEstrangeira = value;
                    OnPropertyChanged(nameof(ValorLiquidoEmMoedaEstrangeira));
                }
            }

            public decimal ValorNaoReembolsavel
            {
                get => valorNaoReembolsavel;
                set
                {
                    // Stored as given and not subtracted from any other value by the setters here.
                    if (decimal.Equals(valorNaoReembolsavel, value))
                    {
                        return;
                    }
                    valorNaoReembolsavel = value;
                    OnPropertyChanged(nameof(ValorNaoReembolsavel));
                }
            }

            public decimal ValorOutrasDespesas
            {
                get => valorOutrasDespesas;
                set
                {
                    if (decimal.Equals(valorOutrasDespesas, value))
                    {
                        return;
                    }
                    valorOutrasDespesas = value;
                    OnPropertyChanged(nameof(ValorOutrasDespesas));
                }
            }

            public decimal ValorRateioFrete
            {
                get => valorRateioFrete;
                set
                {
                    if (decimal.Equals(valorRateioFrete, value))
                    {
                        return;
                    }
                    valorRateioFrete = value;
                    OnPropertyChanged(nameof(ValorRateioFrete));
                }
            }

            public decimal ValorSeguro
            {
                get => valorSeguro;
                set
                {
                    if (decimal.Equals(valorSeguro, value))
                    {
                        return;
                    }
                    valorSeguro = value;
                    OnPropertyChanged(nameof(ValorSeguro));
                }
            }

            public decimal ValorUnitario
            {
                get => valorUnitario;
                set
                {
                    if (decimal.Equals(valorUnitario, value))
                    {
                        return;
                    }
                    valorUnitario = value;
                    OnPropertyChanged(nameof(ValorUnitario));
                }
            }

            public decimal ValorUnitarioMedioDaOrdemDeCompra
            {
                get => valorUnitarioMedioDaOrdemDeCompra;
                set
                {
                    // Stored as given. The average is not computed from the order here.
                    if (decimal.Equals(valorUnitarioMedioDaOrdemDeCompra, value))
                    {
                        return;
                    }
                    valorUnitarioMedioDaOrdemDeCompra = value;
                    OnPropertyChanged(nameof(ValorUnitarioMedioDaOrdemDeCompra));
                }
            }

            public decimal ValorPis
            {
                get => valorPis;
                set
                {
                    if (decimal.Equals(valorPis, value))
                    {
                        return;
                    }
                    valorPis = value;
                    OnPropertyChanged(nameof(ValorPis));
                }
            }

            public decimal ValorPisSt
            {
                get => valorPisSt;
                set
                {
                    if (decimal.Equals(valorPisSt, value))
                    {
                        return;
                    }
                    valorPisSt = value;
                    OnPropertyChanged(nameof(ValorPisSt));
                }
            }

            public decimal ValorCofins
            {
                get => valorCofins;
                set
                {
                    if (decimal.Equals(valorCofins, value))
                    {
                        return;
                    }
                    valorCofins = value;
                    OnPropertyChanged(nameof(ValorCofins));
                }
            }

            public decimal ValorCofinsSt
            {
                get => valorCofinsSt;
                set
                {
                    if (decimal.Equals(valorCofinsSt, value))
                    {
                        return;
                    }
                    valorCofinsSt = value;
                    OnPropertyChanged(nameof(ValorCofinsSt));
                }
            }

            public string CstIcmsOrigem
            {
                get => cstIcmsOrigem;
                set
                {
                    // CST codes are compared ordinally, so a code with and without a leading zero
                    // counts as different.
                    if (string.Equals(cstIcmsOrigem, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    cstIcmsOrigem = value;
                    OnPropertyChanged(nameof(CstIcmsOrigem));
                }
            }

            public string CstIcmsDestino
            {
                get => cstIcmsDestino;
                set
                {
                    if (string.Equals(cstIcmsDestino, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    cstIcmsDestino = value;
                    OnPropertyChanged(nameof(CstIcmsDestino));
                }
            }

            public string CstPis
            {
                get => cstPis;
                set
                {
                    if (string.Equals(cstPis, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    cstPis = value;
                    OnPropertyChanged(nameof(CstPis));
                }
            }

            public string CstCofins
            {
                get => cstCofins;
                set
                {
                    if (string.Equals(cstCofins, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    cstCofins = value;
                    OnPropertyChanged(nameof(CstCofins));
                }
            }

            public decimal ValorBcIcms
            {
                get => valorBcIcms;
                set
                {
                    // Base, rate and value of each tax are independent setters, and none is
                    // computed from the others. For example, a base of 1000 at a rate of 18 does
                    // not set ValorIcms to 180.
                    if (decimal.Equals(valorBcIcms, value))
                    {
                        return;
                    }
                    valorBcIcms = value;
                    OnPropertyChanged(nameof(ValorBcIcms));
                }
            }

            public decimal ValorBcIcmsSt
            {
                get => valorBcIcmsSt;
                set
                {
                    // The substitution base is kept apart from the ICMS base, and setting one
                    // leaves the other as it was.
                    if (decimal.Equals(valorBcIcmsSt, value))
                    {
                        return;
                    }
                    valorBcIcmsSt = value;
                    OnPropertyChanged(nameof(ValorBcIcmsSt));
                }
            }

            public decimal ValorBcPis
            {
                get => valorBcPis;
                set
                {
                    if (decimal.Equals(valorBcPis, value))
                    {
                        return;
                    }
                    valorBcPis = value;
                    OnPropertyChanged(nameof(ValorBcPis));
                }
            }

            public decimal ValorBcPisSt
            {
                get => valorBcPisSt;
                set
                {
                    // PIS and COFINS each keep a normal and an ST set of base, rate and value, and
                    // all of them are independent of one another.
                    if (decimal.Equals(valorBcPisSt, value))
                    {
                        return;
                    }
                    valorBcPisSt = value;
                    OnPropertyChanged(nameof(ValorBcPisSt));
                }
            }

            public decimal ValorBcCofins
            {
                get => valorBcCofins;
                set
                {
                    if (decimal.Equals(valorBcCofins, value))
                    {
                        return;
                    }
                    valorBcCofins = value;
                    OnPropertyChanged(nameof(ValorBcCofins));
                }
            }

            public decimal ValorBcCofinsSt
            {
                get => valorBcCofinsSt;
                set
                {
                    if (decimal.Equals(valorBcCofinsSt, value))
                    {
                        return;
                    }
                    valorBcCofinsSt = value;
                    OnPropertyChanged(nameof(ValorBcCofinsSt));
                }
            }

            public decimal AliquotaIcms
            {
                get => aliquotaIcms;
                set
                {
                    if (decimal.Equals(aliquotaIcms, value))
                    {
                        return;
                    }
                    aliquotaIcms = value;
                    OnPropertyChanged(nameof(AliquotaIcms));
                }
            }

            public decimal AliquotaIcmsSt
            {
                get => aliquotaIcmsSt;
                set
                {
                    if (decimal.Equals(aliquotaIcmsSt, value))
                    {
                        return;
                    }
                    aliquotaIcmsSt = value;
                    OnPropertyChanged(nameof(AliquotaIcmsSt));
                }
            }

            public decimal AliquotaPis
            {
                get => aliquotaPis;
                set
                {
                    if (decimal.Equals(aliquotaPis, value))
                    {
                        return;
                    }
                    aliquotaPis = value;
                    OnPropertyChanged(nameof(AliquotaPis));
                }
            }

            public decimal AliquotaPisSt
            {
                get => aliquotaPisSt;
                set
                {
                    if (decimal.Equals(aliquotaPisSt, value))
                    {
                        return;
                    }
                    aliquotaPisSt = value;
                    OnPropertyChanged(nameof(AliquotaPisSt));
                }
            }

            public decimal AliquotaCofins
            {
                get => aliquotaCofins;
                set
                {
                    if (decimal.Equals(aliquotaCofins, value))
                    {
                        return;
                    }
                    aliquotaCofins = value;
                    OnPropertyChanged(nameof(AliquotaCofins));
                }
            }

            public decimal AliquotaCofinsSt
            {
                get => aliquotaCofinsSt;
                set
                {
                    if (decimal.Equals(aliquotaCofinsSt, value))
                    {
                        return;
                    }
                    aliquotaCofinsSt = value;
                    OnPropertyChanged(nameof(AliquotaCofinsSt));
                }
            }

            public int? IdClassificaoDeProduto
            {
                get => idClassificaoDeProduto;
                set
                {
                    if (Nullable.Equals(idClassificaoDeProduto, value))
                    {
                        return;
                    }
                    idClassificaoDeProduto = value;
                    OnPropertyChanged(nameof(IdClassificaoDeProduto));
                }
            }

            public int? IdItemDeImobilizado
            {
                get => idItemDeImobilizado;
                set
                {
                    if (Nullable.Equals(idItemDeImobilizado, value))
                    {
                        return;
                    }
                    idItemDeImobilizado = value;
                    OnPropertyChanged(nameof(IdItemDeImobilizado));
                }
            }

            public int? IdLote
            {
                get => idLote;
                set
                {
                    if (Nullable.Equals(idLote, value))
                    {
                        return;
                    }
                    idLote = value;
                    OnPropertyChanged(nameof(IdLote));
                }
            }

            public string CodigoDeFrota
            {
                get => codigoDeFrota;
                set
                {
                    // Compared ordinally and stored as given.
                    if (string.Equals(codigoDeFrota, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    codigoDeFrota = value;
                    OnPropertyChanged(nameof(CodigoDeFrota));
                }
            }

            public string DescricaoDeItemDeImobilizado
            {
                get => descricaoDeItemDeImobilizado;
                set
                {
                    if (string.Equals(descricaoDeItemDeImobilizado, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    descricaoDeItemDeImobilizado = value;
                    OnPropertyChanged(nameof(DescricaoDeItemDeImobilizado));
                }
            }

            public string Especialidade
            {
                get => especialidade;
                set
                {
                    if (string.Equals(especialidade, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    especialidade = value;
                    OnPropertyChanged(nameof(Especialidade));
                }
            }

            public decimal LeituraHorimetro
            {
                get => leituraHorimetro;
                set
                {
                    // A reading of 0 on a new item raises nothing, since the field starts at 0.
                    if (decimal.Equals(leituraHorimetro, value))
                    {
                        return;
                    }
                    leituraHorimetro = value;
                    OnPropertyChanged(nameof(LeituraHorimetro));
                }
            }

            public ClassificacaoContabilDTO ClassificacaoContabil
            {
                get => classificacaoContabil;
                set
                {
                    // Assigning null clears the classification and notifies when one was set.
                    if (classificacaoContabil == value)
                    {
                        return;
                    }
                    classificacaoContabil = value;
                    OnPropertyChanged(nameof(ClassificacaoContabil));
                }
            }

            public MesDeReferenciaBO MesDeReferencia
            {
                get => mesDeReferencia;
                set
                {
                    // MesDeReferenciaBO defines no equality of its own, so == compares references.
                    // A new object with the same Mes and Ano is a change and notifies.
                    if (mesDeReferencia == value)
                    {
                        return;
                    }
                    mesDeReferencia = value;
                    OnPropertyChanged(nameof(MesDeReferencia));
                }
            }

            public IbsCbsBO IbsCbs
            {
                get => ibsCbs;
                set
                {
                    // Replacing the object notifies. Editing the current IbsCbsBO in place does
                    // not pass through here.
                    if (ibsCbs == value)
                    {
                        return;
                    }
                    ibsCbs = value;
                    OnPropertyChanged(nameof(IbsCbs));
                }
            }

            public string NomeDoLocalDeArmazenagemDeOrigem
            {
                get => nomeDoLocalDeArmazenagemDeOrigem;
                set
                {
                    // The origin's name is held apart from IdLocalDeArmazenagemDeOrigem, so
                    // changing that id does not update it.
                    if (string.Equals(nomeDoLocalDeArmazenagemDeOrigem, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    nomeDoLocalDeArmazenagemDeOrigem = value;
                    OnPropertyChanged(nameof(NomeDoLocalDeArmazenagemDeOrigem));
                }
            }
            /// <summary>
            /// The stock item, or null when the item names none (or there is no repository to
            /// look it up in). Throws when the id names no stock item.
            /// </summary>
            [JsonIgnore]
            public ItemDeEstoqueBO ItemDeEstoque
            {
                get
                {
                    // Returns the cache, or null, without touching the repository when there is
                    // nothing to load. With no repository, a null result does not mean the id is
                    // unknown.
                    if (itemDeEstoque != null || idItem == null || repositorio == null)
                    {
                        return itemDeEstoque;
                    }
                    // Looks the id up in the item's repository, which AdicionaItem fills from the
                    // note when the item has none.
                    itemDeEstoque = repositorio.ItensDeEstoque.Consulta(idItem.Value);
                    if (itemDeEstoque == null)
                    {
                        // An id that names no stock item throws on every read, because the null
                        // result is not cached.
                        throw new Exception($"Item de estoque {idItem} não encontrado!");
                    }
                    // The loaded stock item keeps its own repository if it has one and otherwise
                    // shares this item's.
                    itemDeEstoque.Repositorio = itemDeEstoque.Repositorio ?? repositorio;
                    return itemDeEstoque;
                }
            }
        }

        /// <summary>
        /// The withheld taxes of the note and their totals.
        /// </summary>
        public class RetencoesBO
        {
            /// <summary>
            /// Internal so that the note's AdicionaRetencao and RemoveRetencoes can write to it,
            /// while outside code sees only Itens.
            /// </summary>
            internal readonly List<Retencao> itens = new List<Retencao>();

            /// <summary>
            /// The three totals are plain auto-properties. Setting them raises no notification, and
            /// nothing here keeps them in step with the list.
            /// </summary>
            public decimal PercentagemTotal { get; set; }
            public decimal ValorDaBaseDeCalculo { get; set; }
            public decimal ValorTotal { get; set; }

            public IReadOnlyList<Retencao> Itens => itens;
        }

        /// <summary>
        /// One withheld tax, known by its name (e.g. "IRRF", "INSS").
        /// </summary>
        public class Retencao : BasicBO
        {
            /// <summary>
            /// Id of the owning note. AdicionaRetencao does not set it.
            /// </summary>
            private int idNota;
            private string nomeDoImposto;
            private decimal percentagem;
            private decimal valor;

            public int IdNota
            {
                get => idNota;
                set
                {
                    if (idNota == value)
                    {
                        return;
                    }
                    idNota = value;
                    OnPropertyChanged(nameof(IdNota));
                }
            }

            public string NomeDoImposto
            {
                get => nomeDoImposto;
                set
                {
                    // Tax names are compared ordinally, so "IRRF" and "irrf" are two different
                    // values.
                    if (string.Equals(nomeDoImposto, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    nomeDoImposto = value;
                    OnPropertyChanged(nameof(NomeDoImposto));
                }
            }

            public decimal Percentagem
            {
                get => percentagem;
                set
                {
                    // Percentagem and Valor are stored independently. For example, 1.5 over a base
                    // of 10000 does not set Valor to 150.
                    if (decimal.Equals(percentagem, value))
                    {
                        return;
                    }
                    percentagem = value;
                    OnPropertyChanged(nameof(Percentagem));
                }
            }

            public decimal Valor
            {
                get => valor;
                set
                {
                    if (decimal.Equals(valor, value))
                    {
                        return;
                    }
                    valor = value;
                    OnPropertyChanged(nameof(Valor));
                }
            }
        }

        /// <summary>
        /// A note this one refers to: a supplier's note or one of our outgoing notes.
        /// </summary>
        public class NotaReferenciada : BasicBO
        {
            private int idNota;
            private int? idNotaDeFornecedorReferenciada;
            private int? idNotaDeSaidaReferenciada;

            public int IdNota
            {
                get => idNota;
                set
                {
                    // As with the other children, AdicionaNotaReferenciada does not fill this id.
                    if (idNota == value)
                    {
                        return;
                    }
                    idNota = value;
                    OnPropertyChanged(nameof(IdNota));
                }
            }

            public int? IdNotaDeFornecedorReferenciada
            {
                get => idNotaDeFornecedorReferenciada;
                set
                {
                    // Both referenced ids are nullable and independent, so setting one leaves the
                    // other as it was.
                    if (Nullable.Equals(idNotaDeFornecedorReferenciada, value))
                    {
                        return;
                    }
                    idNotaDeFornecedorReferenciada = value;
                    OnPropertyChanged(nameof(IdNotaDeFornecedorReferenciada));
                }
            }

            public int? IdNotaDeSaidaReferenciada
            {
                get => idNotaDeSaidaReferenciada;
                set
                {
                    if (Nullable.Equals(idNotaDeSaidaReferenciada, value))
                    {
                        return;
                    }
                    idNotaDeSaidaReferenciada = value;
                    OnPropertyChanged(nameof(IdNotaDeSaidaReferenciada));
                }
            }
        }
    }
}
