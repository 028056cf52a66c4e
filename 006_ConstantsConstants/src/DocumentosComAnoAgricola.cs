using System.Collections.Generic;

namespace Constants.Constants
{
    /// <summary>
    /// The documents that carry an agricultural year and can be moved to another one with their
    /// accounting entries; the key is the name the reclassification uses, also the document's
    /// table.
    /// </summary>
    public class DocumentosComAnoAgricola
    {
        private static readonly Dictionary<string, string> descricoes = new Dictionary<string, string>
        {
            { "AbastecimentoDeCombustivel", "Abastecimento de combustível" },
            { "Adiantamento", "Adiantamento" },
            { "ConhecimentoDeTransporte", "Conhecimento de transporte" },
            { "ContaAPagar", "Conta a pagar" },
            { "ContaAReceber", "Conta a receber" },
            { "FolhaDePagamento", "Folha de pagamento" },
            { "MovimentacaoFinanceira", "Movimentação financeira" },
            { "NotaFiscalDeSaida", "Nota fiscal de saída" },
            { "OrdemDeServico", "Ordem de serviço" },
            { "RequisicaoDeMaterial", "Requisição de material" },
            { "TributoSobreFolha", "Tributo sobre folha" }
        };

        /// <summary>
        /// The name shown for a document; an unknown document is shown as given.
        /// </summary>
        public static string Descricao(string documento)
        {
            string descricao;
            return documento != null && descricoes.TryGetValue(documento, out descricao) ? descricao : documento;
        }
    }

    /// <summary>
    /// The origins stored in LancamentoContabil.Origem, for display. Some origins are stored as
    /// code names (ContasAPagar, MovimentoDeEstoque...), others already as the text shown (Nota
    /// Fiscal de Saída, Rateio...).
    /// </summary>
    public class OrigensDeLancamentosContabeis
    {
        private static readonly Dictionary<string, string> descricoes = new Dictionary<string, string>
        {
            { "ContasAPagar", "Contas a pagar" },
            { "ContasAReceber", "Contas a receber" },
            { "MovimentacaoFinanceira", "Movimentação financeira" },
            { "MovimentoDeEstoque", "Movimento de estoque" },
            { "NotaFiscalDeFornecedor", "Nota fiscal de fornecedor" },
            { "FreteDeCompra", "Frete de compra" },
            { "FreteDeVenda", "Frete de venda" },
            { "FreteDeGraos", "Frete de grãos" },
            { "BateladaDeRacao", "Batelada de ração" },
            { "RateioPorCapacidade", "Rateio por capacidade" }
        };

        /// <summary>
        /// The text shown for an origin; an origin stored as text is shown as it is.
        /// </summary>
        public static string Descricao(string origem)
        {
            string descricao;
            return origem != null && descricoes.TryGetValue(origem, out descricao) ? descricao : origem;
        }
    }
}
