using System.Collections.Generic;
using System.Linq;

namespace Constants.VO
{
    /// <summary>
    /// The kinds of outgoing invoice; an invoice stores the Id of its kind (NotaFiscalDeSaida.IdTipo).
    /// A "nota fiscal fatura" is itself the bill of the sale, so it carries the installments.
    /// </summary>
    public class TipoDeNotaFiscalDeSaidaVO
    {
        public static readonly TipoDeNotaFiscalDeSaidaVO NotaFiscal = new TipoDeNotaFiscalDeSaidaVO(1, "Nota Fiscal");
        public static readonly TipoDeNotaFiscalDeSaidaVO NotaFiscalFatura = new TipoDeNotaFiscalDeSaidaVO(2, "Nota Fiscal Fatura");

        private static readonly List<TipoDeNotaFiscalDeSaidaVO> tipos = new List<TipoDeNotaFiscalDeSaidaVO>
        {
            NotaFiscal, NotaFiscalFatura
        };

        private TipoDeNotaFiscalDeSaidaVO(int id, string nome)
        {
            Id = id;
            Nome = nome;
        }

        public int Id { get; private set; }

        public string Nome { get; private set; }

        /// <summary>
        /// The kind with that Id, or null when there is none.
        /// </summary>
        public static TipoDeNotaFiscalDeSaidaVO Tipo(int id)
        {
            return tipos.FirstOrDefault(t => t.Id == id);
        }
    }
}
