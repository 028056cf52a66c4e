using System;

namespace Domain.Financeiro
{
    /// <summary>
    /// A receivable: an instalment of an outgoing note or a fatura, a forecast (Tipo "Previsao") or
    /// a title (Tipo "Titulo"), with what has been received on it so far. A receivable whose
    /// origin is a fatura reads it through the repository.
    /// </summary>
    public class ContaAReceberBO : BasicBO
    {
        public const string OrigemFatura = "Fatura";

        private Vendas.FaturaBO fatura;

        public int IdEmpresa { get; set; }

        public int IdCliente { get; set; }

        public int IdAnoAgricola { get; set; }

        public int? IdUnidadeDeNegocio { get; set; }

        public int IdMoeda { get; set; }

        public int? IdNotaFiscal { get; set; }

        public int? IdPrevisao { get; set; }

        public int? IdBoleto { get; set; }

        public string Origem { get; set; }

        public int? IdOrigem { get; set; }

        public string Tipo { get; set; }

        public string Situacao { get; set; }

        public string NumeroDocumento { get; set; }

        public int NumeroParcela { get; set; }

        public DateTime? DataEmissao { get; set; }

        public DateTime DataVencimento { get; set; }

        public DateTime DataFluxoDeCaixa { get; set; }

        public decimal ValorPrincipal { get; set; }

        public decimal ValorDasRetencoes { get; set; }

        public decimal ValorDeOutrosAcrescimosAReceber { get; set; }

        public decimal ValorDosDescontosAAplicar { get; set; }

        public string Observacoes { get; set; }

        /// <summary>
        /// The sum of the amounts received on this receivable (RecebimentoDeTitulo); 0 while
        /// nothing was received.
        /// </summary>
        public decimal ValorRecebido { get; set; }

        /// <summary>
        /// The fatura the receivable is an instalment of; null when its origin is not a fatura.
        /// </summary>
        public Vendas.FaturaBO Fatura
        {
            get
            {
                if (Origem != OrigemFatura || IdOrigem == null)
                    return null;
                if (fatura == null || fatura.Id != IdOrigem.Value)
                    fatura = repositorio.Faturas.ConsultaFatura(IdOrigem.Value);
                return fatura;
            }
        }
    
        /// <summary>
        /// Applies an approved due-date change: nothing may have been received and the receivable
        /// must still be due on the date the request was made against.
        /// </summary>
        public void AlteraDataDeVencimento(DataTransfer.DTO.AlteracaoDeVencimentoDTO alteracao)
        {
            if (ValorRecebido != decimal.Zero)
                throw new Exception("Não é possível alterar o vencimento de conta a receber com recebimentos!");
            if (DataVencimento.Date != alteracao.DataVencimentOriginal.Date)
                throw new Exception("O vencimento da conta a receber foi alterado depois da solicitação!");
            DataVencimento = alteracao.DataVencimentoProposta.Date;
        }
}
}
