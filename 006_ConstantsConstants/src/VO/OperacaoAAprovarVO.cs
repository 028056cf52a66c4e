/*
 * Type-safe enumeration of the operations that need approval. Each instance is a static readonly
 * field built through the private constructor, so no other instance can exist and reference
 * equality is enough to compare them. Operacao turns a stored code back into its instance by
 * scanning the operacoes list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Constants.VO
{
    /// <summary>
    /// The operations that wait for an approval; an approval stores the Codigo of its operation
    /// (Aprovacao.CodigoDaOperacao).
    /// </summary>
    public class OperacaoAAprovarVO
    {
        public static readonly OperacaoAAprovarVO AlteracaoDeVencimentoDeContaAPagar = new OperacaoAAprovarVO(1, "Alteração de vencimento de conta a pagar");
        public static readonly OperacaoAAprovarVO AlteracaoDeVencimentoDeContaAReceber = new OperacaoAAprovarVO(2, "Alteração de vencimento de conta a receber");
        public static readonly OperacaoAAprovarVO AlteracaoDeDuplicatasDeFaturaDeVenda = new OperacaoAAprovarVO(3, "Alteração de duplicatas de fatura de venda");
        public static readonly OperacaoAAprovarVO AlteracaoDeDuplicatasDeNFDeVenda = new OperacaoAAprovarVO(4, "Alteração de duplicatas de NF de venda");
        public static readonly OperacaoAAprovarVO AjusteDeEstoque = new OperacaoAAprovarVO(5, "Ajuste de estoque");
        public static readonly OperacaoAAprovarVO CompraSemOrdem = new OperacaoAAprovarVO(6, "Compra sem ordem");
        public static readonly OperacaoAAprovarVO MedicaoAcimaDaContratada = new OperacaoAAprovarVO(7, "Medição acima da contratada");
        public static readonly OperacaoAAprovarVO PagamentoDeTituloComAcrescimo = new OperacaoAAprovarVO(8, "Pagamento de título com acréscimo");
        public static readonly OperacaoAAprovarVO VendaAInadimplente = new OperacaoAAprovarVO(9, "Venda a inadimplente");

        /// <summary>
        /// Lookup table for Operacao: a new operation must be added here as well as declared above,
        /// or Operacao returns null for its code. It comes after the fields because static
        /// initializers run in text order; placed above them, it would be filled with nulls.
        /// </summary>
        private static readonly List<OperacaoAAprovarVO> operacoes = new List<OperacaoAAprovarVO>
        {
            AlteracaoDeVencimentoDeContaAPagar, AlteracaoDeVencimentoDeContaAReceber, AlteracaoDeDuplicatasDeFaturaDeVenda,
            AlteracaoDeDuplicatasDeNFDeVenda, AjusteDeEstoque, CompraSemOrdem, MedicaoAcimaDaContratada,
            PagamentoDeTituloComAcrescimo, VendaAInadimplente
        };

        private OperacaoAAprovarVO(int codigo, string descricao)
        {
            Codigo = codigo;
            Descricao = descricao;
        }

        /// <summary>
        /// This number is what gets stored, so an existing operation's code must never change or
        /// saved approvals would point at another operation.
        /// </summary>
        public int Codigo { get; private set; }

        public string Descricao { get; private set; }

        /// <summary>
        /// The operation with that Codigo, or null when there is none.
        /// </summary>
        public static OperacaoAAprovarVO Operacao(int codigo)
        {
            // Linear scan over nine entries with unique codes: Operacao(7) returns
            // MedicaoAcimaDaContratada, while Operacao(0) or Operacao(10) returns null.
            return operacoes.FirstOrDefault(o => o.Codigo == codigo);
        }
    }
}
