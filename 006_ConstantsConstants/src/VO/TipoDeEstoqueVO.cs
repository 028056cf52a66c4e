using System.Collections.Generic;
using System.Linq;

namespace Constants.VO
{
    /// <summary>
    /// The kinds of stock item; a stock item stores the Id of its kind (ItemDeEstoque.IdTipo).
    /// </summary>
    public class TipoDeEstoqueVO
    {
        public static readonly TipoDeEstoqueVO Insumo = new TipoDeEstoqueVO(1, "Insumo");
        public static readonly TipoDeEstoqueVO Combustivel = new TipoDeEstoqueVO(2, "Combustível");
        public static readonly TipoDeEstoqueVO Peca = new TipoDeEstoqueVO(3, "Peça");
        public static readonly TipoDeEstoqueVO ProdutoDaFruticultura = new TipoDeEstoqueVO(4, "Produto da Fruticultura");
        public static readonly TipoDeEstoqueVO ProdutoDePackingHouse = new TipoDeEstoqueVO(5, "Produto de Packing House");

        private static readonly List<TipoDeEstoqueVO> tipos = new List<TipoDeEstoqueVO>
        {
            Insumo, Combustivel, Peca, ProdutoDaFruticultura, ProdutoDePackingHouse
        };

        private TipoDeEstoqueVO(int id, string nome)
        {
            Id = id;
            Nome = nome;
        }

        public int Id { get; private set; }

        public string Nome { get; private set; }

        /// <summary>
        /// The kind with that Id, or null when there is none.
        /// </summary>
        public static TipoDeEstoqueVO Tipo(int id)
        {
            return tipos.FirstOrDefault(t => t.Id == id);
        }
    }
}
