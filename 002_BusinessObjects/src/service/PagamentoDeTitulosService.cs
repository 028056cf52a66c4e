using System;
using System.Linq;
using DataAccess.Context;
using Domain.dto;

namespace BusinessObjects.service
{
    /// <summary>
    /// Pays payables on the unit of work already open on the calling thread (inside the caller's
    /// transaction): one payment per payable, audited under the session.
    /// </summary>
    public class PagamentoDeTitulosService
    {
        private readonly string sessionId;
        private readonly PagamentoDeTitulosDTO pagamento;

        public PagamentoDeTitulosService(string sessionId, PagamentoDeTitulosDTO pagamento)
        {
            this.sessionId = sessionId;
            this.pagamento = pagamento;
        }

        /// <summary>
        /// Each payable must exist and still be open for the principal paid; nothing is written
        /// when one fails.
        /// </summary>
        public void ExecutaPagamento()
        {
            if (pagamento.Titulos == null || !pagamento.Titulos.Any())
                throw new Exception("Nenhum título a pagar!");
            var repositorio = new Repositorio();
            foreach (var titulo in pagamento.Titulos)
            {
                var conta = repositorio.ContasAPagar.Consulta(titulo.IdContaAPagar);
                if (conta == null)
                    throw new Exception(string.Format("Conta a pagar {0} não encontrada!", titulo.IdContaAPagar));
                conta.Repositorio = repositorio;
                conta.Paga(pagamento.DataDoPagamento, pagamento.IdContaCorrente, titulo.ValorPrincipal, titulo.ValorDosJuros, titulo.ValorDaMulta,
                           titulo.ValorDeOutrosAcrescimos, titulo.ValorDosDescontos);
                repositorio.ContasAPagar.Salva(conta);
            }
            repositorio.SubmitChanges();
            new TransacaoRealizadaService().Salva(sessionId, "CONTAS A PAGAR", "PAGAMENTO", pagamento.Titulos.Select(t => t.IdContaAPagar).ToList());
        }
    }
}
