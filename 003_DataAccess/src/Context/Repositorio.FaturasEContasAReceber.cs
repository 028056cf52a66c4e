/*
 * Adds to Repositorio the repositories for invoices, grain sale contracts, taxes, accounts
 * receivable, receipts of titles, receivable credits, ContasIRPF and debit notes. Every getter
 * follows one pattern. The null-coalescing operator returns the cached field when it is set, and
 * otherwise evaluates the parenthesised assignment, whose value is the newly built repository, so
 * the first caller already gets the stored instance. Nothing is built in advance, so a unit of
 * work that never reads, say, Impostos never creates an ImpostoRepository.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private FaturaRepository faturas;
        private ContratoDeVendaDeGraosRepository contratosDeVendaDeGraos;
        private ImpostoRepository impostos;
        private ContaAReceberRepository contasAReceber;
        private RecebimentoDeTituloRepository recebimentosDeTitulos;
        private CreditoDeContaAReceberRepository creditosDeContasAReceber;
        private ContaIRPFRepository contasIRPF;
        private NotaDeDebitoRepository notasDeDebito;

        public IFaturaRepository Faturas
        {
            get
            {
                // On the first read faturas is null, so a FaturaRepository is built and stored; a
                // second read of Faturas on the same Repositorio returns that object, not a new
                // one.
                return faturas ?? (faturas = new FaturaRepository());
            }
        }

        public IContratoDeVendaDeGraosRepository ContratosDeVendaDeGraos
        {
            get
            {
                return contratosDeVendaDeGraos ?? (contratosDeVendaDeGraos = new ContratoDeVendaDeGraosRepository());
            }
        }

        public IImpostoRepository Impostos
        {
            get
            {
                return impostos ?? (impostos = new ImpostoRepository());
            }
        }

        public IContaAReceberRepository ContasAReceber
        {
            get
            {
                return contasAReceber ?? (contasAReceber = new ContaAReceberRepository());
            }
        }

        public IRecebimentoDeTituloRepository RecebimentosDeTitulos
        {
            get
            {
                return recebimentosDeTitulos ?? (recebimentosDeTitulos = new RecebimentoDeTituloRepository());
            }
        }

        public ICreditoDeContaAReceberRepository CreditosDeContasAReceber
        {
            get
            {
                return creditosDeContasAReceber ?? (creditosDeContasAReceber = new CreditoDeContaAReceberRepository());
            }
        }

        public IContaIRPFRepository ContasIRPF
        {
            get
            {
                return contasIRPF ?? (contasIRPF = new ContaIRPFRepository());
            }
        }

        public INotaDeDebitoRepository NotasDeDebito
        {
            get
            {
                return notasDeDebito ?? (notasDeDebito = new NotaDeDebitoRepository());
            }
        }
    }
}
