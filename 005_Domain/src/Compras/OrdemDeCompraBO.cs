using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.ContabilidadeGerencial;
using Domain.Financeiro;
using Infra.Email;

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
        public List<ItemBO> Itens { get; } = new List<ItemBO>();

        public bool IsAprovada => Situacao == (int)Enumeradores.OrdemDeCompraSituacao.Aprovada;
        public bool IsCancelada => Situacao == (int)Enumeradores.OrdemDeCompraSituacao.Cancelada;

        public bool IsAprovacaoPorAlcada => repositorio.ParametrosDeSistema.ValorDeParametroAsBool("APROVAR_ORDENS_DE_COMPRA_POR_ALCADA");

        public decimal ValorLiquido => Itens.Sum(i => Math.Round(i.Quantidade * i.ValorUnitario, 2));

        /// <summary>
        /// The currency the order had when read (its changes are followed by the foreign-currency record).
        /// </summary>
        public int? IdMoedaOriginal { get; set; }

        public const string TipoDeDocumento = "Ordem de Compra";

        private DocumentoEmMoedaEstrangeiraBO documentoEmMoedaEstrangeira;

        /// <summary>
        /// The order's value in its foreign currency and in local currency, at the selling rate of
        /// the order's date (or of the last of the ten days before it) unless its exchange is
        /// closed; null for an order in local currency.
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
                if (!documento.CambioFechado || documento.IdMoeda != IdMoeda.Value)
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
    }
}
