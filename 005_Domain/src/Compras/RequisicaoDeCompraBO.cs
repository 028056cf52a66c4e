/*
 * Keeps a purchase requisition and its items and moves it through its approval steps. Atualiza
 * copies a screen DTO onto it, matching items by Id. GeraVersao raises the version counter and
 * then stores a JSON snapshot built by GeraDTO, so each snapshot carries its own number. PreAprova
 * and Aprova each accept exactly one starting situation and throw otherwise. The closed-purchase
 * flag is a separate switch that may be set only while the requisition is approved. Both e-mail
 * requests share the text built by descreve and go through SolicitacoesDeAprovacao.Gera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Constants.Constants;
using DataTransfer.DTO;
using Infra.Email;
using Newtonsoft.Json;

namespace Domain.Compras
{
    /// <summary>
    /// A purchase requisition. Its workflow: awaiting a pre-approval request, awaiting
    /// pre-approval, awaiting action for approval, awaiting approval, approved; an approved
    /// requisition's purchase can be closed (and reopened). Each save makes a numbered version.
    /// </summary>
    public class RequisicaoDeCompraBO : BasicBO
    {
        public Guid Uid { get; set; }
        public int IdEmpresa { get; set; }
        public DateTime Data { get; set; }
        public int? IdUsuario { get; set; }
        public string Prioridade { get; set; }
        public string Observacoes { get; set; }
        public string SituacaoDaRequisicao { get; set; }
        /// <summary>
        /// This flag is separate from SituacaoDaRequisicao, so closing or reopening the purchase
        /// leaves the situation as it is.
        /// </summary>
        public bool IsCompraEncerrada { get; set; }
        public int NumeroDaUltimaVersao { get; set; }
        public List<Item> Itens { get; } = new List<Item>();

        /// <summary>
        /// The situation is a string compared by exact ordinal equality with the
        /// SituacaoDeRequisicaoDeCompra constants.
        /// </summary>
        public bool IsAprovada => SituacaoDaRequisicao == SituacaoDeRequisicaoDeCompra.Aprovada;
        public bool IsCancelada => SituacaoDaRequisicao == SituacaoDeRequisicaoDeCompra.Cancelada;
        public bool IsAguardandoProvidenciasParaAprovacao => SituacaoDaRequisicao == SituacaoDeRequisicaoDeCompra.AguardandoProvidenciasParaAprovacao;

        /// <summary>
        /// Copies the screen's data; items are matched by Id, the others added and those left out
        /// dropped. A new requisition starts in the situation the screen gives, or awaiting its
        /// pre-approval request; an existing one keeps its situation.
        /// </summary>
        public void Atualiza(RequisicaoDeCompraDTO requisicaoDTO)
        {
            IdEmpresa = requisicaoDTO.IdEmpresa;
            Data = requisicaoDTO.Data;
            IdUsuario = requisicaoDTO.IdUsuario;
            // A null priority from the screen becomes PrioridadeDeCompra.Normal.
            Prioridade = requisicaoDTO.Prioridade ?? PrioridadeDeCompra.Normal;
            Observacoes = requisicaoDTO.Observacoes;
            TimeStamp = requisicaoDTO.TimeStamp;
            if (Id == 0)
            {
                SituacaoDaRequisicao = requisicaoDTO.SituacaoDaRequisicao ?? SituacaoDeRequisicaoDeCompra.AguardandoSolicitacaoDePreAprovacao;
            }

            // Stored items are indexed before Itens is cleared, so a DTO item whose Id matches
            // keeps the same object; an unmatched Id, such as 0 for a new line, gets a new Item.
            var itensPorId = Itens.ToDictionary(i => i.Id);
            Itens.Clear();
            foreach (var itemDTO in requisicaoDTO.Itens ?? new List<RequisicaoDeCompraDTO.ItemDTO>())
            {
                var item = itensPorId.ContainsKey(itemDTO.Id) ? itensPorId[itemDTO.Id] : new Item();
                // For a requisition not yet saved, Id is still 0 here.
                item.IdRequisicaoDeCompra = Id;
                item.IdItemDeEstoque = itemDTO.IdItemDeEstoque;
                item.Descricao = itemDTO.Descricao;
                item.IdUnidadeDeMedida = itemDTO.IdUnidadeDeMedida;
                item.Quantidade = itemDTO.Quantidade;
                Itens.Add(item);
            }
        }

        /// <summary>
        /// The next version, holding the requisition as it is now.
        /// </summary>
        public VersaoDeRequisicaoDeCompraBO GeraVersao()
        {
            // The counter is raised before GeraDTO runs, so the snapshot records the new number:
            // after version 3 the result is version 4, and its Dados also say 4.
            NumeroDaUltimaVersao++;
            return new VersaoDeRequisicaoDeCompraBO
            {
                IdRequisicao = Id,
                NumeroDaVersao = NumeroDaUltimaVersao,
                DataEHora = DateTime.Now,
                Dados = JsonConvert.SerializeObject(GeraDTO())
            };
        }

        public RequisicaoDeCompraDTO GeraDTO()
        {
            return new RequisicaoDeCompraDTO
            {
                Id = Id,
                Uid = Uid,
                IdEmpresa = IdEmpresa,
                Data = Data,
                IdUsuario = IdUsuario,
                Prioridade = Prioridade,
                Observacoes = Observacoes,
                SituacaoDaRequisicao = SituacaoDaRequisicao,
                IsCompraEncerrada = IsCompraEncerrada,
                NumeroDaVersao = NumeroDaUltimaVersao,
                TimeStamp = TimeStamp,
                Itens = Itens.Select(i => new RequisicaoDeCompraDTO.ItemDTO
                {
                    Id = i.Id,
                    IdItemDeEstoque = i.IdItemDeEstoque,
                    Descricao = i.Descricao,
                    IdUnidadeDeMedida = i.IdUnidadeDeMedida,
                    Quantidade = i.Quantidade
                }).ToList()
            };
        }

        /// <summary>
        /// The e-mails asking each user to pre-approve the requisition.
        /// </summary>
        public List<ParametrosDeEmail> GeraSolicitacoesDePreAprovacao(List<int> idsUsuarios)
        {
            return SolicitacoesDeAprovacao.Gera(repositorio, idsUsuarios, $"Pré-aprovação da requisição de compra {Id}", descreve("aguarda a sua pré-aprovação"));
        }

        /// <summary>
        /// The e-mails asking each user to approve the requisition.
        /// </summary>
        public List<ParametrosDeEmail> GeraSolicitacoesDeAprovacao(List<int> idsUsuarios)
        {
            return SolicitacoesDeAprovacao.Gera(repositorio, idsUsuarios, $"Aprovação da requisição de compra {Id}", descreve("aguarda a sua aprovação"));
        }

        private string descreve(string pedido)
        {
            // An item without a description is named by its stock item id, e.g. "- 2,5 item de
            // estoque 17".
            var itens = string.Join("\r\n", Itens.Select(i => $"- {i.Quantidade:#,##0.####} {i.Descricao ?? "item de estoque " + i.IdItemDeEstoque}"));
            // TrimEnd removes the trailing line breaks left when Observacoes is null or empty, so
            // the text then ends at the item list.
            return $"A requisição de compra {Id} de {Data:dd/MM/yyyy} {pedido}.\r\n\r\n{itens}\r\n\r\n{Observacoes}".TrimEnd();
        }

        public void PreAprova()
        {
            // Only AguardandoPreAprovacao is accepted, so a second call after success throws
            // instead of repeating the step.
            if (SituacaoDaRequisicao != SituacaoDeRequisicaoDeCompra.AguardandoPreAprovacao)
                throw new Exception($"Requisição {Id} não está aguardando pré-aprovação!");
            SituacaoDaRequisicao = SituacaoDeRequisicaoDeCompra.AguardandoProvidenciasParaAprovacao;
        }

        public void Aprova()
        {
            // Only AguardandoAprovacao is accepted; the step from
            // AguardandoProvidenciasParaAprovacao to this situation is not made in this class.
            if (SituacaoDaRequisicao != SituacaoDeRequisicaoDeCompra.AguardandoAprovacao)
                throw new Exception($"Requisição {Id} não está aguardando aprovação!");
            SituacaoDaRequisicao = SituacaoDeRequisicaoDeCompra.Aprovada;
        }

        public void AtribuiSituacaoDeCompraEncerrada()
        {
            // A purchase may be closed only while the requisition is approved.
            if (!IsAprovada)
                throw new Exception($"Requisição {Id} não aprovada!");
            IsCompraEncerrada = true;
        }

        public void DesfazSituacaoDeCompraEncerrada()
        {
            // Reopening checks no situation and only clears the flag.
            IsCompraEncerrada = false;
        }

        /// <summary>
        /// A requested line, either a stock item or free text in Descricao, with its quantity in
        /// the given unit.
        /// </summary>
        public class Item : BasicBO
        {
            public int IdRequisicaoDeCompra { get; set; }
            public int? IdItemDeEstoque { get; set; }
            public string Descricao { get; set; }
            public int? IdUnidadeDeMedida { get; set; }
            public decimal Quantidade { get; set; }
        }
    }
}
