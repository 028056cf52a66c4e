/*
 * Adds lazy access to the system parameter repository and to the EventosBRANELORSmart and
 * ParametrosDeIntegracaoBRANELORSmart repositories. Each is created on its first read through a
 * null check on its private field, and it is then returned unchanged for every later read of the
 * same Repositorio.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private ParametroDeSistemaRepository parametrosDeSistema;
        private EventoBRANELORSmartRepository eventosBRANELORSmart;
        private ParametrosDeIntegracaoBRANELORSmartRepository parametrosDeIntegracaoBRANELORSmart;

        public IParametroDeSistemaRepository ParametrosDeSistema
        {
            get
            {
                // The parenthesised assignment yields the new instance, so the very first read
                // returns the object it has just stored.
                return parametrosDeSistema ?? (parametrosDeSistema = new ParametroDeSistemaRepository());
            }
        }

        public IEventoBRANELORSmartRepository EventosBRANELORSmart
        {
            get
            {
                return eventosBRANELORSmart ?? (eventosBRANELORSmart = new EventoBRANELORSmartRepository());
            }
        }

        public IParametrosDeIntegracaoBRANELORSmartRepository ParametrosDeIntegracaoBRANELORSmart
        {
            get
            {
                return parametrosDeIntegracaoBRANELORSmart ?? (parametrosDeIntegracaoBRANELORSmart = new ParametrosDeIntegracaoBRANELORSmartRepository());
            }
        }
    }
}
