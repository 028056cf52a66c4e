using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private EventoDFeRepository eventosDFe;
        private ControleNsuRepository controlesNsu;
        private NotaFiscalDeCompraRepository notasFiscaisDeCompra;
        private OrdemDeCompraRepository ordensDeCompras;

        public IEventoDFeRepository EventosDFe
        {
            get
            {
                return eventosDFe ?? (eventosDFe = new EventoDFeRepository());
            }
        }

        public IControleNsuRepository ControlesNsu
        {
            get
            {
                return controlesNsu ?? (controlesNsu = new ControleNsuRepository());
            }
        }

        public INotaFiscalDeCompraRepository NotasFiscaisDeCompra
        {
            get
            {
                return notasFiscaisDeCompra ?? (notasFiscaisDeCompra = new NotaFiscalDeCompraRepository());
            }
        }

        public IOrdemDeCompraRepository OrdensDeCompras
        {
            get
            {
                return ordensDeCompras ?? (ordensDeCompras = new OrdemDeCompraRepository());
            }
        }
    }
}
