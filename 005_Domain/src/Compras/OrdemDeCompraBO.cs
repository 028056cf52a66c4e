using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.ContabilidadeGerencial;
using Domain.Financeiro;
using Infra.Email;
using Infra.TypeExtension;

namespace Domain.Compras
{
    /// <summary>
    /// A purchase order of a company to a supplier, with the items it orders; an item may come
    /// from purchase requisition items. Supplier invoices name the order items they deliver.
    /// With approval by authority limit (system parameter APROVAR_ORDENS_DE_COMPRA_POR_ALCADA) the
    /// approver's purchase limit must cover the order's net value in local currency.
    /// </summary>
    public class OrdemDeCompraBO : BasicBO
    {
        public Guid Uid { get; set; }
        public int IdEmpresa { get; set; }
        public int IdFornecedor { get; set; }
        public DateTime Data { get; set; }
        public string TipoDeOrdem { get; set; }
        public int Situacao { get; set; }
        public int? IdMoeda { get; set; }
        public string Observacoes { get; set; }
        public int? IdUsuarioAprovador { get; set; }
        public DateTime? DataDaAprovacao { get; set; }
        public string Titulo { get; set; }
        public int? IdAnoAgricola { get; set; }
        public int? IdInscricaoEstadual { get; set; }
        public int? IdMapa { get; set; }
        public int? IdCultura { get; set; }
        public int? IdCentroDeInvestimento { get; set; }
        public string CondicaoDePagamento { get; set; }
        public string FormaDePagamento { get; set; }
        public string PrazoDeEntrega { get; set; }
        public string NumeroDoPedido { get; set; }
        /// <summary>
        /// The exchange an integrator priced the order at (its reference date and rate); without
        /// it the rate is the one of the order's date.
        /// </summary>
        public DateTime? DataDoCambio { get; set; }
        public decimal? TaxaDeCambio { get; set; }
        public EnderecoBO EnderecoDeEntrega { get; set; }
        public EnderecoBO EnderecoDeCobranca { get; set; }
        public EnderecoBO EnderecoDeFaturamento { get; set; }
        public List<ItemBO> Itens { get; } = new List<ItemBO>();
        public List<ParcelaBO> Parcelas { get; } = new List<ParcelaBO>();

        public bool IsAprovada => Situacao == (int)Enumeradores.OrdemDeCompraSituacao.Aprovada;
        public bool IsCancelada => Situacao == (int)Enumeradores.OrdemDeCompraSituacao.Cancelada;

        public bool IsAprovacaoPorAlcada => repositorio.ParametrosDeSistema.ValorDeParametroAsBool("APROVAR_ORDENS_DE_COMPRA_POR_ALCADA");

        public decimal ValorLiquido => Itens.Sum(i => Math.Round(i.Quantidade * i.ValorUnitario, 2) - i.ValorDoDesconto - i.ValorRateioDesconto);

        /// <summary>
        /// The currency the order had when read (its changes are followed by the foreign-currency record).
        /// </summary>
        public int? IdMoedaOriginal { get; set; }

        public const string TipoDeDocumento = "Ordem de Compra";

        /// <summary>
        /// The origin of the payable forecasts made from the order's instalments.
        /// </summary>
        public const string OrigemDasPrevisoes = "OrdemDeCompra";

        private DocumentoEmMoedaEstrangeiraBO documentoEmMoedaEstrangeira;

        /// <summary>
        /// The order's value in its foreign currency and in local currency, at the selling rate of
        /// the order's date (or of the last of the ten days before it) unless its exchange is
        /// closed or the order names its rate (TaxaDeCambio); null for an order in local currency.
        /// </summary>
        public DocumentoEmMoedaEstrangeiraBO DocumentoEmMoedaEstrangeira
        {
            get
            {
                if (IdMoeda == null || IdMoeda <= 1)
                    return null;
                if (documentoEmMoedaEstrangeira == null)
                    documentoEmMoedaEstrangeira = (Id == 0 ? null : repositorio.DocumentosEmMoedaEstrangeira.Consulta(TipoDeDocumento, Id))
                                                  ?? new DocumentoEmMoedaEstrangeiraBO { TipoDeDocumento = TipoDeDocumento, IdDocumento = Id };
                var documento = documentoEmMoedaEstrangeira;
                if (TaxaDeCambio != null)
                    documento.TaxaDeCambio = TaxaDeCambio.Value;
                else if (!documento.CambioFechado || documento.IdMoeda != IdMoeda.Value)
                {
                    repositorio.ValoresDeMoedas.CriaPool(IdMoeda.Value, Data.Date.AddDays(-10), Data.Date);
                    var valor = repositorio.ValoresDeMoedas.ConsultaValorUsandoPool(Data.Date, 10);
                    if (valor == null)
                        throw new Exception($"Cotação da moeda {IdMoeda} em {Data:dd/MM/yyyy} não encontrada!");
                    documento.TaxaDeCambio = valor.ValorVenda;
                }
                documento.IdMoeda = IdMoeda.Value;
                documento.ValorEmMoedaEstrangeira = ValorLiquido;
                documento.ValorEmMoedaCorrente = Math.Round(ValorLiquido * documento.TaxaDeCambio, 2);
                return documento;
            }
        }

        /// <summary>
        /// The net value; in a foreign currency, as its foreign-currency record values it.
        /// </summary>
        public decimal ValorLiquidoEmMoedaCorrente => DocumentoEmMoedaEstrangeira?.ValorEmMoedaCorrente ?? ValorLiquido;

        private List<RequisicaoDeCompraBO> requisicoes;

        /// <summary>
        /// The requisitions the order's items come from.
        /// </summary>
        public List<RequisicaoDeCompraBO> Requisicoes
        {
            get
            {
                if (requisicoes == null)
                {
                    var idsItens = Itens.SelectMany(i => i.Origens).Select(o => o.IdItemDeRequisicao).Distinct().ToList();
                    requisicoes = idsItens.Any() ? repositorio.RequisicoesDeCompras.ListaRequisicoesContendo(idsItens) : new List<RequisicaoDeCompraBO>();
                }
                return requisicoes;
            }
        }

        /// <summary>
        /// Copies the screen's order; items are matched by Id, the others added and those left
        /// out dropped. Aprovar marks it approved (Aprova then checks who approves); a new order
        /// otherwise waits for approval.
        /// </summary>
        public void Atualiza(OrdemDeCompraDTO ordemDTO)
        {
            if (IsCancelada)
                throw new Exception($"Ordem de compra {Id} cancelada!");
            IdEmpresa = ordemDTO.IdEmpresa;
            IdFornecedor = ordemDTO.IdFornecedor;
            Data = ordemDTO.Data;
            TipoDeOrdem = ordemDTO.TipoDeOrdem;
            IdMoeda = ordemDTO.IdMoeda;
            Observacoes = ordemDTO.Observacoes;
            TimeStamp = ordemDTO.TimeStamp;
            if (ordemDTO.Aprovar)
                Situacao = (int)Enumeradores.OrdemDeCompraSituacao.Aprovada;
            else if (Id == 0)
                Situacao = (int)Enumeradores.OrdemDeCompraSituacao.PendenteAprovacao;

            var itensPorId = Itens.ToDictionary(i => i.Id);
            Itens.Clear();
            foreach (var itemDTO in ordemDTO.Itens ?? new List<OrdemDeCompraDTO.ItemDTO>())
            {
                var item = itensPorId.ContainsKey(itemDTO.Id) ? itensPorId[itemDTO.Id] : new ItemBO();
                item.IdOrdem = Id;
                item.IdItem = itemDTO.IdItem;
                item.Descricao = itemDTO.Descricao;
                item.IdUnidadeDeMedida = itemDTO.IdUnidadeDeMedida;
                item.Quantidade = itemDTO.Quantidade;
                item.ValorUnitario = itemDTO.ValorUnitario;
                item.Origens.Clear();
                item.Origens.AddRange((itemDTO.Origens ?? new List<OrdemDeCompraDTO.OrigemDTO>())
                    .Select(o => new OrigemBO { IdItemDeRequisicao = o.IdItemDeRequisicao, Quantidade = o.QuantidadeRequisitada }));
                Itens.Add(item);
            }
            requisicoes = null;
        }

        /// <summary>
        /// Copies an integrator's order, as OrdemDeCompraIntegracaoValidator accepted it: dates
        /// come as text, an exchange block makes it an order in that currency at the rate it
        /// gives. The integrator sends no item ids, so its items take the places of the stored
        /// ones in their order (keeping their ids), the others are added and those left over
        /// dropped; the instalments are replaced. IsPreAprovada marks it approved (Aprova then
        /// checks who approves); a new order otherwise waits for approval.
        /// </summary>
        public void Atualiza(OrdemDeCompraIntegracaoRequestDTO ordemDTO)
        {
            if (IsCancelada)
                throw new Exception($"Ordem de compra {Id} cancelada!");
            IdEmpresa = ordemDTO.IdEmpresa;
            IdFornecedor = ordemDTO.IdFornecedor;
            Data = ordemDTO.Data.ToDateTime().Value;
            TipoDeOrdem = ordemDTO.TipoDeOrdem;
            Titulo = ordemDTO.Titulo;
            IdAnoAgricola = ordemDTO.IdAnoAgricola;
            IdInscricaoEstadual = ordemDTO.IdInscricaoEstadual;
            IdMapa = ordemDTO.IdMapa;
            IdCultura = ordemDTO.IdCultura;
            IdCentroDeInvestimento = ordemDTO.IdCentroDeInvestimento;
            CondicaoDePagamento = ordemDTO.CondicaoDePagamento;
            FormaDePagamento = ordemDTO.FormaDePagamento;
            PrazoDeEntrega = ordemDTO.PrazoDeEntrega;
            NumeroDoPedido = ordemDTO.NumeroDoPedido;
            IdMoeda = ordemDTO.Cambio?.IdMoeda;
            DataDoCambio = ordemDTO.Cambio?.DataDeReferencia.ToDateTime();
            TaxaDeCambio = ordemDTO.Cambio?.TaxaDeCambio;
            EnderecoDeEntrega = EnderecoBO.De(ordemDTO.EnderecoDeEntrega);
            EnderecoDeCobranca = EnderecoBO.De(ordemDTO.EnderecoDeCobranca);
            EnderecoDeFaturamento = EnderecoBO.De(ordemDTO.EnderecoDeFaturamento);
            if (ordemDTO.IsPreAprovada)
                Situacao = (int)Enumeradores.OrdemDeCompraSituacao.Aprovada;
            else if (Id == 0)
                Situacao = (int)Enumeradores.OrdemDeCompraSituacao.PendenteAprovacao;

            var itensGravados = Itens.ToList();
            Itens.Clear();
            foreach (var itemDTO in ordemDTO.Itens)
            {
                var item = Itens.Count < itensGravados.Count ? itensGravados[Itens.Count] : new ItemBO();
                item.IdOrdem = Id;
                item.IdItem = itemDTO.IdItemDeEstoque;
                item.Descricao = itemDTO.NomeDoProduto;
                item.IdUnidadeDeMedida = itemDTO.IdUnidadeDeMedida;
                item.Quantidade = itemDTO.Quantidade ?? 0m;
                item.ValorUnitario = itemDTO.PrecoUnitario ?? 0m;
                item.ValorDoDesconto = itemDTO.ValorDoDesconto ?? 0m;
                item.ValorRateioDesconto = itemDTO.ValorRateioDesconto ?? 0m;
                item.Destino = itemDTO.Destino;
                item.IdCultura = itemDTO.IdCultura;
                item.IdOperacaoAgricola = itemDTO.IdOperacaoAgricola;
                item.IdItemDeImobilizado = itemDTO.IdItemDeImobilizado;
                item.Origens.Clear();
                item.Origens.AddRange((itemDTO.Origens ?? new List<OrdemDeCompraIntegracaoRequestDTO.OrigemDTO>())
                    .Select(o => new OrigemBO { IdItemDeRequisicao = o.IdItemDeRequisicao, Quantidade = o.Quantidade }));
                Itens.Add(item);
            }
            requisicoes = null;
            substituiParcelas(ordemDTO.Parcelas.Select(p => new ParcelaBO { NumeroParcela = p.NumeroParcela, DataVencimento = p.DataVencimento.ToDateTime().Value, MesDeReferencia = p.MesDeReferencia, Valor = p.Valor }));
        }

        /// <summary>
        /// Replaces the instalments with an integrator's (ParcelasDeOrdemDeCompraIntegracaoValidator
        /// has checked them against the order).
        /// </summary>
        public void AtualizaParcelas(ParcelasDeOrdemDeCompraIntegracaoRequestDTO parcelasDTO)
        {
            substituiParcelas(parcelasDTO.Parcelas.Select(p => new ParcelaBO { NumeroParcela = p.NumeroParcela, DataVencimento = p.DataVencimentoConvertida, MesDeReferencia = p.MesDeReferencia, Valor = p.Valor }));
        }

        private void substituiParcelas(IEnumerable<ParcelaBO> parcelas)
        {
            Parcelas.Clear();
            foreach (var parcela in parcelas)
            {
                parcela.IdOrdem = Id;
                Parcelas.Add(parcela);
            }
        }

        /// <summary>
        /// One payable forecast per instalment (origin OrigemDasPrevisoes and the order's id), from
        /// the order's supplier, crop year and date, due when the instalment is. In a foreign
        /// currency the instalment is valued in local currency at the rate the order's
        /// foreign-currency record applies, and the forecast carries its own record.
        /// </summary>
        public List<ContaAPagarBO> GeraPrevisoesDeContasAPagar()
        {
            var documento = DocumentoEmMoedaEstrangeira;
            return Parcelas.Select(p => new ContaAPagarBO
            {
                Origem = OrigemDasPrevisoes,
                IdOrigem = Id,
                IdAnoAgricola = IdAnoAgricola,
                IdFornecedor = IdFornecedor,
                DataEmissao = Data,
                DataVencimento = p.DataVencimento,
                ValorPrincipal = documento == null ? p.Valor : Math.Round(p.Valor * documento.TaxaDeCambio, 2),
                NumeroDocumento = Id.ToString(),
                NumeroParcela = p.NumeroParcela.ToString(),
                Observacoes = $"Ordem de compra {Id}" + (string.IsNullOrWhiteSpace(Titulo) ? "" : " - " + Titulo),
                Repositorio = repositorio,
                DocumentoEmMoedaEstrangeira = documento == null ? null : new DocumentoEmMoedaEstrangeiraBO
                {
                    TipoDeDocumento = ContaAPagarBO.TipoDeDocumento,
                    IdMoeda = documento.IdMoeda,
                    ValorEmMoedaEstrangeira = p.Valor,
                    TaxaDeCambio = documento.TaxaDeCambio,
                    ValorEmMoedaCorrente = Math.Round(p.Valor * documento.TaxaDeCambio, 2),
                    CambioFechado = documento.CambioFechado
                }
            }).ToList();
        }

        /// <summary>
        /// Approves the order by the user; with approval by authority limit the user's purchase
        /// limit must cover its net value in local currency.
        /// </summary>
        public void Aprova(UsuarioBO usuario)
        {
            if (IsCancelada)
                throw new Exception($"Ordem de compra {Id} cancelada!");
            if (IsAprovacaoPorAlcada && usuario.ValorAlcadaCompras < ValorLiquidoEmMoedaCorrente)
                throw new Exception("Alçada insuficiente!");
            Situacao = (int)Enumeradores.OrdemDeCompraSituacao.Aprovada;
            IdUsuarioAprovador = usuario.Id;
            DataDaAprovacao = DateTime.Now;
        }

        /// <summary>
        /// The e-mails asking each user to approve the order.
        /// </summary>
        public List<ParametrosDeEmail> GeraSolicitacoesDeAprovacao(List<int> idsUsuarios)
        {
            var itens = string.Join("\r\n", Itens.Select(i => $"- {i.Quantidade:#,##0.####} {i.Descricao ?? "item de estoque " + i.IdItem} a {i.ValorUnitario:#,##0.00}"));
            return SolicitacoesDeAprovacao.Gera(repositorio, idsUsuarios, $"Aprovação da ordem de compra {Id}",
                $"A ordem de compra {Id} de {Data:dd/MM/yyyy}, no valor de {ValorLiquido:#,##0.00}, aguarda a sua aprovação.\r\n\r\n{itens}");
        }

        public EmpresaBO Empresa => repositorio.Empresas.ConsultaEmpresa(IdEmpresa);

        /// <summary>
        /// Purchases controlled by commitment (Empresa.ControlarComprasPorEmpenho): every item is
        /// committed by approved requisition items and orders no more than their quantity.
        /// </summary>
        public void ValidaEmpenho()
        {
            foreach (var item in Itens)
            {
                var origens = Requisicoes.SelectMany(r => r.Itens.Select(i => new { Requisicao = r, Item = i }))
                                         .Where(o => item.Origens.Any(origem => origem.IdItemDeRequisicao == o.Item.Id)).ToList();
                if (!origens.Any())
                    throw new Exception($"Item {item.Descricao ?? item.IdItem?.ToString()} da ordem de compra {Id} sem requisição de compra empenhada!");
                if (origens.Any(o => !o.Requisicao.IsAprovada))
                    throw new Exception($"Item {item.Descricao ?? item.IdItem?.ToString()} da ordem de compra {Id} com requisição de compra não aprovada!");
                if (item.Quantidade > origens.Sum(o => o.Item.Quantidade))
                    throw new Exception($"Quantidade do item {item.Descricao ?? item.IdItem?.ToString()} da ordem de compra {Id} maior que a empenhada!");
            }
        }

        public void Cancela()
        {
            if (IsCancelada)
                throw new Exception($"Ordem de compra {Id} já cancelada!");
            Situacao = (int)Enumeradores.OrdemDeCompraSituacao.Cancelada;
        }

        public class ItemBO : BasicBO
        {
            public int IdOrdem { get; set; }
            public int? IdItem { get; set; }
            public string Descricao { get; set; }
            public int? IdUnidadeDeMedida { get; set; }
            public decimal Quantidade { get; set; }
            public decimal ValorUnitario { get; set; }
            public decimal ValorDoDesconto { get; set; }
            public decimal ValorRateioDesconto { get; set; }
            public string Destino { get; set; }
            public int? IdCultura { get; set; }
            public int? IdOperacaoAgricola { get; set; }
            public int? IdItemDeImobilizado { get; set; }
            public List<OrigemBO> Origens { get; } = new List<OrigemBO>();

            /// <summary>
            /// The supplier invoices and bills of lading may not deliver more than was ordered.
            /// </summary>
            public void ValidaQuantidadeEntregue()
            {
                var entregue = repositorio.EntregasDeCompras.ConsultaQuantidadeEntregue(Id);
                if (entregue > Quantidade)
                    throw new Exception($"Quantidade entregue do item {Descricao ?? IdItem?.ToString()} ({entregue:#,##0.####}) maior que a da ordem de compra ({Quantidade:#,##0.####})!");
            }
        }

        public class OrigemBO : BasicBO
        {
            public int IdItemDeRequisicao { get; set; }
            public decimal Quantidade { get; set; }
        }

        /// <summary>
        /// An instalment: due date, reference month (yyyyMM) and value in the order's currency.
        /// </summary>
        public class ParcelaBO : BasicBO
        {
            public int IdOrdem { get; set; }
            public int NumeroParcela { get; set; }
            public DateTime DataVencimento { get; set; }
            public string MesDeReferencia { get; set; }
            public decimal Valor { get; set; }
        }

        /// <summary>
        /// A delivery, billing or invoicing address of the order, as the integrator gives it.
        /// </summary>
        public class EnderecoBO
        {
            public string Logradouro { get; set; }
            public string Numero { get; set; }
            public string Complemento { get; set; }
            public string Bairro { get; set; }
            public string Cidade { get; set; }
            public string Estado { get; set; }
            public string Cep { get; set; }

            public static EnderecoBO De(OrdemDeCompraIntegracaoRequestDTO.EnderecoDTO endereco)
            {
                return endereco == null ? null : new EnderecoBO
                {
                    Logradouro = endereco.Logradouro, Numero = endereco.Numero, Complemento = endereco.Complemento, Bairro = endereco.Bairro,
                    Cidade = endereco.Cidade, Estado = endereco.Estado, Cep = endereco.Cep
                };
            }
        }
    }
}
