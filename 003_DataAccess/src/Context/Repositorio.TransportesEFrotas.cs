/*
 * Exposes four repositories through expression-bodied properties: ConhecimentosDeTransporte,
 * purchase deliveries, fleet service orders and fleet integration events. Each expression returns
 * its field when it is set and otherwise builds the repository, assigns it and returns the new
 * instance, so later reads reuse it.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private ConhecimentoDeTransporteRepository conhecimentosDeTransporte;
        private EntregaDeCompraRepository entregasDeCompras;
        private OrdemDeServicoFrotasRepository ordensDeServicosFrotas;
        private EventoDeIntegracaoFrotasRepository eventosDeIntegracaoFrotas;

        public IConhecimentoDeTransporteRepository ConhecimentosDeTransporte => conhecimentosDeTransporte ?? (conhecimentosDeTransporte = new ConhecimentoDeTransporteRepository());

        public IEntregaDeCompraRepository EntregasDeCompras => entregasDeCompras ?? (entregasDeCompras = new EntregaDeCompraRepository());

        public IOrdemDeServicoFrotasRepository OrdensDeServicosFrotas => ordensDeServicosFrotas ?? (ordensDeServicosFrotas = new OrdemDeServicoFrotasRepository());

        public IEventoDeIntegracaoFrotasRepository EventosDeIntegracaoFrotas => eventosDeIntegracaoFrotas ?? (eventosDeIntegracaoFrotas = new EventoDeIntegracaoFrotasRepository());
    }
}
