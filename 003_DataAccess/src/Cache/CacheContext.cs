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
        private volatile System.Collections.Generic.List<Domain.Financeiro.ClienteFornecedorBO> clientesFornecedores;

        /// <summary>
        /// The clients and suppliers of the database; a service that registers or changes them
        /// clears it (null), so the next reader loads them again.
        /// </summary>
        public System.Collections.Generic.List<Domain.Financeiro.ClienteFornecedorBO> ClientesFornecedores
        {
            get
            {
                return clientesFornecedores;
            }
            set
            {
                clientesFornecedores = value;
            }
        }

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
