/*
 * Describes a purchase order as an outside system submits it: the user's credentials, the exchange
 * details, three optional addresses, the items and the payment instalments. Each item may list the
 * requisition items it comes from. The nested types only group fields and compute, parse or check
 * nothing, so every rule on content lies with the code that reads the request.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A purchase order sent by an integrator (IntegracaoAPIService.SalvaOrdemDeCompra), checked
    /// by OrdemDeCompraIntegracaoValidator. Dates travel as text; values left out are null.
    /// </summary>
    public class OrdemDeCompraIntegracaoRequestDTO
    {
        /// <summary>
        /// A non-nullable int that defaults to 0 when never set, so leaving it out cannot be told
        /// apart from sending 0; the same holds for IdEmpresa and IdFornecedor.
        /// </summary>
        public int IdOrdem { get; set; }
        /// <summary>
        /// Carries a user name, password and computer name inside the request body itself.
        /// </summary>
        public UsuarioDTO Usuario { get; set; }
        public string Data { get; set; }
        public string TipoDeOrdem { get; set; }
        public string Titulo { get; set; }
        public int? IdAnoAgricola { get; set; }
        public int IdEmpresa { get; set; }
        public int? IdInscricaoEstadual { get; set; }
        /// <summary>
        /// Null when absent, as are Usuario and the three addresses, so readers must check before
        /// using IdMoeda or TaxaDeCambio.
        /// </summary>
        public CambioDTO Cambio { get; set; }
        public int IdFornecedor { get; set; }
        public int? IdMapa { get; set; }
        public int? IdCultura { get; set; }
        public int? IdCentroDeInvestimento { get; set; }
        public string CondicaoDePagamento { get; set; }
        public string FormaDePagamento { get; set; }
        public string PrazoDeEntrega { get; set; }
        public string NumeroDoPedido { get; set; }
        public decimal? ValorBruto { get; set; }
        public decimal? ValorDoDesconto { get; set; }
        public decimal? ValorLiquido { get; set; }
        /// <summary>
        /// Plain bools default to false, so leaving these flags out is the same as sending false.
        /// </summary>
        public bool IsPreAprovada { get; set; }
        public bool IsGerarPrevisoesDeContasAPagar { get; set; }
        public EnderecoDTO EnderecoDeEntrega { get; set; }
        public EnderecoDTO EnderecoDeCobranca { get; set; }
        public EnderecoDTO EnderecoDeFaturamento { get; set; }
        /// <summary>
        /// Has no initializer, unlike Origens: a request without items or instalments leaves Itens
        /// and Parcelas null rather than empty.
        /// </summary>
        public List<ItemDTO> Itens { get; set; }
        public List<ParcelaDTO> Parcelas { get; set; }

        public class UsuarioDTO
        {
            public string Nome { get; set; }
            public string Senha { get; set; }
            public string NomeDoComputador { get; set; }
        }

        public class CambioDTO
        {
            public int IdMoeda { get; set; }
            public string DataDeReferencia { get; set; }
            public decimal TaxaDeCambio { get; set; }
        }

        public class EnderecoDTO
        {
            public string Logradouro { get; set; }
            public string Numero { get; set; }
            public string Complemento { get; set; }
            public string Bairro { get; set; }
            public string Cidade { get; set; }
            public string Estado { get; set; }
            public string Cep { get; set; }
        }

        public class ItemDTO
        {
            /// <summary>
            /// Nullable, so an item may name its product by NomeDoProduto alone; IdUnidadeDeMedida
            /// is not nullable and defaults to 0 when not set.
            /// </summary>
            public int? IdItemDeEstoque { get; set; }
            public string NomeDoProduto { get; set; }
            public int IdUnidadeDeMedida { get; set; }
            public decimal? Quantidade { get; set; }
            public decimal? PrecoUnitario { get; set; }
            public decimal? ValorBruto { get; set; }
            public decimal? ValorDoDesconto { get; set; }
            public decimal? ValorRateioDesconto { get; set; }
            public decimal? ValorLiquido { get; set; }
            public string Destino { get; set; }
            public int? IdCultura { get; set; }
            public int? IdOperacaoAgricola { get; set; }
            public int? IdItemDeImobilizado { get; set; }
            /// <summary>
            /// Empty when the request leaves it out (SalvaOrdemDeCompra goes through the origins of every item).
            /// </summary>
            public List<OrigemDTO> Origens { get; set; } = new List<OrigemDTO>();
        }

        /// <summary>
        /// The purchase requisition item an order item comes from, with the quantity requested.
        /// </summary>
        public class OrigemDTO
        {
            public int IdItemDeRequisicao { get; set; }
            /// <summary>
            /// A plain decimal, unlike the item's nullable amounts, so an origin sent without a
            /// quantity carries 0.
            /// </summary>
            public decimal Quantidade { get; set; }
        }

        public class ParcelaDTO
        {
            public int NumeroParcela { get; set; }
            /// <summary>
            /// Kept as a string, like MesDeReferencia; Valor and NumeroParcela default to 0 when
            /// not set.
            /// </summary>
            public string DataVencimento { get; set; }
            public string MesDeReferencia { get; set; }
            public decimal Valor { get; set; }
        }
    }
}
