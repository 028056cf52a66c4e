using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using Domain.Estoques;

namespace Domain.Packing
{
    /// <summary>
    /// Technical sheet of a packed product: the product a box holds, its net weight, and the
    /// packaging items (with the quantity per box) that each box consumes.
    /// </summary>
    public class FichaTecnicaPackingBO : BasicBO
    {
        private ItemDeEstoqueBO produto;
        private int idProduto;

        public string Descricao { get; set; }
        public decimal PesoLiquido { get; set; }
        public List<ItemBO> Itens { get; } = new List<ItemBO>();

        public int IdProduto
        {
            get { return idProduto; }
            set
            {
                if (idProduto == value) return;
                idProduto = value;
                // The product is reloaded for the new id.
                produto = null;
                OnPropertyChanged(nameof(IdProduto));
            }
        }

        /// <summary>
        /// Loaded on first use and kept; a product that does not exist throws.
        /// </summary>
        public ItemDeEstoqueBO Produto
        {
            get
            {
                if (produto != null) return produto;
                produto = repositorio.ItensDeEstoque.Consulta(IdProduto);
                if (produto == null) throw new Exception(string.Format("Produto {0} não encontrado!", IdProduto));
                produto.Repositorio = produto.Repositorio ?? repositorio;
                return produto;
            }
        }

        /// <summary>
        /// Copies the client's values, the TimeStamp included. The items are rebuilt from the
        /// DTO: an item the DTO leaves out is dropped from the sheet, and one without an Id is new.
        /// </summary>
        public void Atualiza(FichaTecnicaPackingDTO fichaDTO)
        {
            if (string.IsNullOrWhiteSpace(fichaDTO.Descricao)) throw new Exception("Descrição da ficha técnica não informada!");
            if (fichaDTO.PesoLiquido <= 0) throw new Exception("O peso líquido da ficha técnica deve ser maior que zero!");
            var itens = fichaDTO.Itens ?? new List<FichaTecnicaPackingDTO.ItemDTO>();
            if (itens.Any(i => i.Quantidade <= 0)) throw new Exception("A quantidade de cada item da ficha técnica deve ser maior que zero!");

            Descricao = fichaDTO.Descricao.Trim();
            IdProduto = fichaDTO.IdProduto;
            PesoLiquido = fichaDTO.PesoLiquido;
            TimeStamp = fichaDTO.TimeStamp;
            Itens.Clear();
            Itens.AddRange(itens.Select(i => new ItemBO { Id = i.Id, IdFichaTecnica = Id, IdItemDeEstoque = i.IdItemDeEstoque, Quantidade = i.Quantidade, Repositorio = repositorio }));
        }

        /// <summary>
        /// One packaging item of the sheet and the quantity of it one box takes.
        /// </summary>
        public class ItemBO : BasicBO
        {
            private ItemDeEstoqueBO itemDeEstoque;
            private int idItemDeEstoque;

            public int IdFichaTecnica { get; set; }
            public decimal Quantidade { get; set; }

            public int IdItemDeEstoque
            {
                get { return idItemDeEstoque; }
                set
                {
                    if (idItemDeEstoque == value) return;
                    idItemDeEstoque = value;
                    itemDeEstoque = null;
                    OnPropertyChanged(nameof(IdItemDeEstoque));
                }
            }

            public ItemDeEstoqueBO ItemDeEstoque
            {
                get
                {
                    if (itemDeEstoque != null) return itemDeEstoque;
                    itemDeEstoque = repositorio.ItensDeEstoque.Consulta(IdItemDeEstoque);
                    if (itemDeEstoque == null) throw new Exception(string.Format("Item de estoque {0} não encontrado!", IdItemDeEstoque));
                    itemDeEstoque.Repositorio = itemDeEstoque.Repositorio ?? repositorio;
                    return itemDeEstoque;
                }
            }
        }
    }
}
