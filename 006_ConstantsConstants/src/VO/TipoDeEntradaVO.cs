using System.Collections.Generic;
using System.Linq;

namespace Constants.VO
{
    /// <summary>
    /// The kinds of entry of a supplier's invoice; the invoice stores the Id of its kind
    /// (NotaFiscalDeFornecedor.IdTipoDeEntrada). A fiscal receipt (CF-e) bought before its invoice
    /// is issued is later covered by an invoice of kind AcobertamentoDeCF, its parent note.
    /// </summary>
    public class TipoDeEntradaVO
    {
        public static readonly TipoDeEntradaVO Compra = new TipoDeEntradaVO(1, "Compra");
        public static readonly TipoDeEntradaVO Bonificacao = new TipoDeEntradaVO(2, "Bonificação");
        public static readonly TipoDeEntradaVO CompraComCFePosteriorEmissaoDeNF = new TipoDeEntradaVO(3, "Compra com CF-e e posterior emissão de NF");
        public static readonly TipoDeEntradaVO AcobertamentoDeCF = new TipoDeEntradaVO(4, "Acobertamento de CF");
        public static readonly TipoDeEntradaVO DebitoAutomatico = new TipoDeEntradaVO(5, "Débito automático");

        private static readonly List<TipoDeEntradaVO> tipos = new List<TipoDeEntradaVO>
        {
            Compra, Bonificacao, CompraComCFePosteriorEmissaoDeNF, AcobertamentoDeCF, DebitoAutomatico
        };

        private TipoDeEntradaVO(int id, string nome)
        {
            Id = id;
            Nome = nome;
        }

        public int Id { get; private set; }

        public string Nome { get; private set; }

        /// <summary>
        /// An invoice debited straight to the account (its accounting is not split by item).
        /// </summary>
        public bool IsDebitoAutomatico => this == DebitoAutomatico;

        /// <summary>
        /// The kind with that Id, or null when there is none.
        /// </summary>
        public static TipoDeEntradaVO Tipo(int id)
        {
            return tipos.FirstOrDefault(t => t.Id == id);
        }
    }
}
