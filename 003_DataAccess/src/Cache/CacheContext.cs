namespace DataAccess.Cache
{
    /// <summary>
    /// The cached lists of one database. Each is built on first use by its repository; setting
    /// it to null makes the next use build it again.
    /// </summary>
    public class CacheContext
    {
        private volatile UnidadeDaFederacaoCache unidadesDaFederacao;
        private volatile ParametroDeSistemaCache parametrosDeSistema;
        private volatile EmpresaCache empresas;

        public UnidadeDaFederacaoCache UnidadesDaFederacao
        {
            get
            {
                return unidadesDaFederacao;
            }
            set
            {
                unidadesDaFederacao = value;
            }
        }

        public ParametroDeSistemaCache ParametrosDeSistema
        {
            get
            {
                return parametrosDeSistema;
            }
            set
            {
                parametrosDeSistema = value;
            }
        }

        public EmpresaCache Empresas
        {
            get
            {
                return empresas;
            }
            set
            {
                empresas = value;
            }
        }
    }
}
