using System;
using Domain.ContabilidadeGerencial;
using Infra.TypeExtension;

namespace Domain.Financeiro
{
    /// <summary>
    /// An advance to a supplier on its advance account, made by a document of another area
    /// (Origem, IdOrigem), such as a fill-up of the supplier's vehicle with the company's fuel.
    /// </summary>
    public class AdiantamentoAFornecedorBO : BasicBO
    {
        public int IdEmpresa { get; set; }

        public int IdContaDeAdiantamento { get; set; }

        /// <summary>
        /// The ledger account of the advance account.
        /// </summary>
        public int IdContaContabil { get; set; }

        public int? IdClienteFornecedor { get; set; }

        public int IdAnoAgricola { get; set; }

        public DateTime Data { get; set; }

        public decimal Valor { get; set; }

        public string Historico { get; set; }

        public string Origem { get; set; }

        public int IdOrigem { get; set; }

        /// <summary>
        /// Stock account of the fuel given as the advance (not stored: set by the fill-up that
        /// generates the advance, for its entry).
        /// </summary>
        public int IdContaContabilDoCombustivel { get; set; }

        /// <summary>
        /// The entry of an advance given in fuel (origin "Adiantamento", the advance's id): its
        /// value debited to the advance account, on the supplier, and credited to the fuel's stock
        /// account.
        /// </summary>
        public LancamentoContabilBO ContabilizaAdiantamentoEmCombustivel()
        {
            var lancamento = new LancamentoContabilBO
            {
                DataReferencia = Data,
                Historico = ("ADIANTAMENTO EM COMBUSTÍVEL - " + Historico).Truncate(150),
                IdAnoAgricola = IdAnoAgricola,
                IdEmpresa = IdEmpresa,
                IdOrigem = Id,
                Origem = "Adiantamento",
                Valor = Valor,
                Repositorio = repositorio
            };
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
            {
                IdContaContabil = IdContaContabil,
                IdClienteFornecedor = IdClienteFornecedor,
                ValorDebito = Valor
            });
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
            {
                IdContaContabil = IdContaContabilDoCombustivel,
                ValorCredito = Valor
            });
            lancamento.Valida();
            return lancamento;
        }
    }
}
