/*
 * Builds the editing DTO of one purchase order. It loads the business object from the repository
 * and reads each item's delivered quantity through OrdensDeComprasReader.listaItens. It then
 * copies the order, its items and each item's requisition origins into the DTO.
 * ConsultaUltimaOrdem finds the company's highest order Id and reuses ConsultaOrdem.
 */
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Reader
{
    public class OrdemDeCompraReader : BasicReader
    {
        /// <summary>
        /// Source of the OrdemDeCompraBO that ConsultaOrdem copies from.
        /// </summary>
        private readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// The order as the screen edits it, with its situation, value and what invoices delivered
        /// of each item; null for an unknown id.
        /// </summary>
        public OrdemDeCompraDTO ConsultaOrdem(int idOrdem)
        {
            OrdemDeCompraBO ordem = repositorio.OrdensDeCompras.Consulta(idOrdem);
            if (ordem == null)
            {
                return null;
            }
            // comSaldo is false so fully delivered items still report their delivered quantity.
            // The dictionary is keyed by order-item id, which is what the item mapping below looks
            // up.
            var entregue = new OrdensDeComprasReader().listaItens(Db.GetTable<OrdemDeCompraEntity>().Where(o => o.Id == idOrdem), null, false)
                                                        .ToDictionary(i => i.IdItemDeOrdemDeCompra, i => i.QuantidadeEntregue);
            var dto = new OrdemDeCompraDTO
            {
                IdOrdem = ordem.Id, IdEmpresa = ordem.IdEmpresa, IdFornecedor = ordem.IdFornecedor, Data = ordem.Data, TipoDeOrdem = ordem.TipoDeOrdem,
                IdMoeda = ordem.IdMoeda, Observacoes = ordem.Observacoes, Situacao = ordem.Situacao, ValorLiquido = ordem.ValorLiquido, TimeStamp = ordem.TimeStamp
            };
            dto.Itens = ordem.Itens.Select(i => new OrdemDeCompraDTO.ItemDTO
            {
                Id = i.Id, IdItem = i.IdItem, Descricao = i.Descricao, IdUnidadeDeMedida = i.IdUnidadeDeMedida, Quantidade = i.Quantidade, ValorUnitario = i.ValorUnitario,
                QuantidadeEntregue = entregue.TryGetValue(i.Id, out decimal quantidade) ? quantidade : 0m,
                Origens = i.Origens.Select(o => new OrdemDeCompraDTO.OrigemDTO { IdItemDeRequisicao = o.IdItemDeRequisicao, QuantidadeRequisitada = o.Quantidade }).ToList()
            }).ToList();
            return dto;
        }

        /// <summary>
        /// The company's last order (the highest number), or null when it has none.
        /// </summary>
        public OrdemDeCompraDTO ConsultaUltimaOrdem(int idEmpresa)
        {
            // Casting to int? makes Max return null when the company has no orders, instead of
            // throwing. The order chosen is the one with the highest Id.
            int? id = Db.GetTable<OrdemDeCompraEntity>().Where(o => o.IdEmpresa == idEmpresa).Max(o => (int?)o.Id);
            return id == null ? null : ConsultaOrdem(id.Value);
        }
    }
}
