using Infra.Type;

namespace Domain.Graos
{
    /// <summary>
    /// Storage costs of one stock item at one storage location in one fortnight. Quantities are
    /// in kg: what entered and left, the stock, the base the storage fee and technical loss are
    /// calculated on, and the product retained; the money costs are in CustoRecepcao and
    /// CustoArmazenagem. IdFaturavel is set once the fortnight is sent to billing.
    /// </summary>
    public class CustoDeArmazenagemBO : BasicBO
    {
        public int IdLocalDeArmazenagem { get; set; }
        public int IdItemDeEstoque { get; set; }
        public int Ano { get; set; }
        public int Mes { get; set; }
        public int NumeroDaQuinzena { get; set; }
        public int Entradas { get; set; }
        public int Saidas { get; set; }
        public int Estoque { get; set; }
        public int BaseDeCalculo { get; set; }
        public int QuebraTecnica { get; set; }
        public int RetencaoRecepcao { get; set; }
        public int RetencaoArmazenagem { get; set; }
        public decimal CustoRecepcao { get; set; }
        public decimal CustoArmazenagem { get; set; }
        public int? IdFaturavel { get; set; }

        public Quinzena Quinzena => new Quinzena(Ano, Mes, NumeroDaQuinzena);

        /// <summary>
        /// What the fortnight charges in money, reception and storage together.
        /// </summary>
        public decimal CustoMonetario => CustoRecepcao + CustoArmazenagem;

        /// <summary>
        /// Drops the technical loss of the fortnight; the stock of the following fortnights is
        /// worked out again by the caller.
        /// </summary>
        public void ZeraQuebraTecnica()
        {
            QuebraTecnica = 0;
        }

        /// <summary>
        /// The hash of the key text: location with 3 digits, item with 5, year with 4, month with
        /// 2 and fortnight with 1 (location 7, item 120, March 2023, second fortnight give
        /// "007001202023032"). CustoDeArmazenagemService matches movements and slips to the costs
        /// by the hash of the same text.
        /// </summary>
        public override int GetHashCode()
        {
            return (IdLocalDeArmazenagem.ToString("000")
                    + IdItemDeEstoque.ToString("00000")
                    + Ano.ToString("0000")
                    + Mes.ToString("00")
                    + NumeroDaQuinzena.ToString("0")).GetHashCode();
        }
    }
}
