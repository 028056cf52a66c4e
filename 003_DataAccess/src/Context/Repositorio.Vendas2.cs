using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private FaturaRepository faturas;
        private ContratoDeVendaDeGraosRepository contratosDeVendaDeGraos;

        public IFaturaRepository Faturas
        {
            get
            {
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
    }
}
