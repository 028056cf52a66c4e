using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace Domain.Compras
{
    /// <summary>
    /// A quotation map: a company asks several suppliers for the same items and records the unit
    /// price each quotes; the order to a supplier is generated from the items it quoted.
    /// </summary>
    public class MapaDeCotacoesBO : BasicBO
    {
        public int IdEmpresa { get; set; }
        public DateTime Data { get; set; }
        public string Descricao { get; set; }
        public List<FornecedorBO> Fornecedores { get; } = new List<FornecedorBO>();
        public List<ItemBO> Itens { get; } = new List<ItemBO>();

        /// <summary>
        /// Copies the screen's map. Suppliers and items are matched by Id, the others added and
        /// those left out dropped; a supplier without a sequence takes its position. The quotes
        /// of each item are the screen's.
        /// </summary>
        public void Atualiza(MapaDeCotacoesDTO mapaDTO)
        {
            IdEmpresa = mapaDTO.IdEmpresa;
            Data = mapaDTO.Data;
            Descricao = mapaDTO.Descricao;
            TimeStamp = mapaDTO.TimeStamp;

            var fornecedoresPorId = Fornecedores.ToDictionary(f => f.Id);
            Fornecedores.Clear();
            foreach (var fornecedorDTO in mapaDTO.Fornecedores ?? new List<MapaDeCotacoesDTO.FornecedorDTO>())
            {
                var fornecedor = fornecedoresPorId.ContainsKey(fornecedorDTO.Id) ? fornecedoresPorId[fornecedorDTO.Id] : new FornecedorBO();
                fornecedor.IdMapa = Id;
                fornecedor.IdFornecedor = fornecedorDTO.IdFornecedor;
                fornecedor.Sequencia = fornecedorDTO.Sequencia != 0 ? fornecedorDTO.Sequencia : Fornecedores.Count + 1;
                fornecedor.NomeDoContato = fornecedorDTO.NomeDoContato;
                Fornecedores.Add(fornecedor);
            }

            var itensPorId = Itens.ToDictionary(i => i.Id);
            Itens.Clear();
            foreach (var itemDTO in mapaDTO.Itens ?? new List<MapaDeCotacoesDTO.ItemDTO>())
            {
                var item = itensPorId.ContainsKey(itemDTO.Id) ? itensPorId[itemDTO.Id] : new ItemBO();
                item.IdMapa = Id;
                item.IdItemDeRequisicao = itemDTO.IdItemDeRequisicao;
                item.IdItemDeEstoque = itemDTO.IdItemDeEstoque;
                item.Descricao = itemDTO.Descricao;
                item.IdUnidadeDeMedida = itemDTO.IdUnidadeDeMedida;
                item.Quantidade = itemDTO.Quantidade;
                item.Cotacoes.Clear();
                item.Cotacoes.AddRange((itemDTO.Cotacoes ?? new List<MapaDeCotacoesDTO.CotacaoDTO>()).Select(c => new CotacaoBO { IdFornecedor = c.IdFornecedor, ValorUnitario = c.ValorUnitario }));
                Itens.Add(item);
            }
        }

        /// <summary>
        /// The purchase order to the supplier with the items it quoted, at its prices, each item
        /// tied to the requisition item it came from. Nothing is saved.
        /// </summary>
        public OrdemDeCompraDTO GeraOrdemDeCompra(int idFornecedor)
        {
            if (!Fornecedores.Any(f => f.IdFornecedor == idFornecedor))
                throw new Exception($"Fornecedor {idFornecedor} não participa do mapa de cotações {Id}!");

            var ordem = new OrdemDeCompraDTO { IdEmpresa = IdEmpresa, IdFornecedor = idFornecedor, Data = DateTime.Today, Observacoes = $"Mapa de cotações {Id}" };
            foreach (var item in Itens)
            {
                var cotacao = item.Cotacoes.FirstOrDefault(c => c.IdFornecedor == idFornecedor && c.ValorUnitario > 0);
                if (cotacao == null) continue;
                var itemDaOrdem = new OrdemDeCompraDTO.ItemDTO
                {
                    IdItem = item.IdItemDeEstoque,
                    Descricao = item.Descricao,
                    IdUnidadeDeMedida = item.IdUnidadeDeMedida,
                    Quantidade = item.Quantidade,
                    ValorUnitario = cotacao.ValorUnitario
                };
                if (item.IdItemDeRequisicao.HasValue)
                    itemDaOrdem.Origens.Add(new OrdemDeCompraDTO.OrigemDTO { IdItemDeRequisicao = item.IdItemDeRequisicao.Value, QuantidadeRequisitada = item.Quantidade });
                ordem.Itens.Add(itemDaOrdem);
            }

            if (!ordem.Itens.Any())
                throw new Exception($"O fornecedor {idFornecedor} não cotou nenhum item do mapa de cotações {Id}!");
            return ordem;
        }

        public class FornecedorBO : BasicBO
        {
            public int IdMapa { get; set; }
            public int IdFornecedor { get; set; }
            public int Sequencia { get; set; }
            public string NomeDoContato { get; set; }
        }

        public class ItemBO : BasicBO
        {
            public int IdMapa { get; set; }
            public int? IdItemDeRequisicao { get; set; }
            public int? IdItemDeEstoque { get; set; }
            public string Descricao { get; set; }
            public int? IdUnidadeDeMedida { get; set; }
            public decimal Quantidade { get; set; }
            public List<CotacaoBO> Cotacoes { get; } = new List<CotacaoBO>();
        }

        public class CotacaoBO : BasicBO
        {
            public int IdFornecedor { get; set; }
            public decimal ValorUnitario { get; set; }
        }
    }
}
