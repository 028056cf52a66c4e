/*
 * Provides the sales and tax repositories: tax situations, tax classes, IbsCbs, operation natures,
 * state registrations, sales orders and delivery confirmations. Each of the seven getters returns
 * the repository cached in its private field and builds it with a parameterless constructor only
 * on the first read, so one Repositorio hands the same instance to every caller.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private SituacaoTributariaRepository situacoesTributarias;
        private ClasseTributariaRepository classesTributarias;
        private IbsCbsRepository ibsCbs;
        private NaturezaDeOperacaoRepository naturezasDeOperacoes;
        private InscricaoEstadualRepository inscricoesEstaduais;
        private PedidoDeVendaRepository pedidosDeVenda;
        private ConfirmacaoDeEntregaRepository confirmacoesDeEntrega;

        public ISituacaoTributariaRepository SituacoesTributarias
        {
            get
            {
                return situacoesTributarias ?? (situacoesTributarias = new SituacaoTributariaRepository());
            }
        }

        public IClasseTributariaRepository ClassesTributarias
        {
            get
            {
                return classesTributarias ?? (classesTributarias = new ClasseTributariaRepository());
            }
        }

        /// <summary>
        /// The field ibsCbs and the property IbsCbs differ only in case; the getter reads and
        /// writes the field.
        /// </summary>
        public IIbsCbsRepository IbsCbs
        {
            get
            {
                return ibsCbs ?? (ibsCbs = new IbsCbsRepository());
            }
        }

        public INaturezaDeOperacaoRepository NaturezasDeOperacoes
        {
            get
            {
                return naturezasDeOperacoes ?? (naturezasDeOperacoes = new NaturezaDeOperacaoRepository());
            }
        }

        public IInscricaoEstadualRepository InscricoesEstaduais
        {
            get
            {
                return inscricoesEstaduais ?? (inscricoesEstaduais = new InscricaoEstadualRepository());
            }
        }

        public IPedidoDeVendaRepository PedidosDeVenda
        {
            get
            {
                return pedidosDeVenda ?? (pedidosDeVenda = new PedidoDeVendaRepository());
            }
        }

        public IConfirmacaoDeEntregaRepository ConfirmacoesDeEntrega
        {
            get
            {
                // ConfirmacoesDeEntrega uses ConfirmacaoDeEntregaRepository, a different class
                // from ConfirmacaoDeEntregaPackingRepository, and each is cached in its own field.
                return confirmacoesDeEntrega ?? (confirmacoesDeEntrega = new ConfirmacaoDeEntregaRepository());
            }
        }
    }
}
