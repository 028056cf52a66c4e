/*
 * Supplies four repositories, for fleet integration parameters, fleet readings, data imports and
 * data exports. Each getter builds its repository with a parameterless constructor the first time
 * it is read and caches it, so later reads on the same Repositorio return that object.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private ParametrosDeIntegracaoFrotasRepository parametrosDeIntegracaoFrotas;
        private LeituraFrotasRepository leiturasFrotas;
        private ImportacaoDeDadosRepository importacoesDeDados;
        private ExportacaoDeDadosRepository exportacoesDeDados;

        public IParametrosDeIntegracaoFrotasRepository ParametrosDeIntegracaoFrotas
        {
            get
            {
                return parametrosDeIntegracaoFrotas ?? (parametrosDeIntegracaoFrotas = new ParametrosDeIntegracaoFrotasRepository());
            }
        }

        public ILeituraFrotasRepository LeiturasFrotas
        {
            get
            {
                return leiturasFrotas ?? (leiturasFrotas = new LeituraFrotasRepository());
            }
        }

        /// <summary>
        /// Imports and exports use separate repositories held in separate fields, so creating one
        /// never creates the other.
        /// </summary>
        public IImportacaoDeDadosRepository ImportacoesDeDados
        {
            get
            {
                return importacoesDeDados ?? (importacoesDeDados = new ImportacaoDeDadosRepository());
            }
        }

        public IExportacaoDeDadosRepository ExportacoesDeDados
        {
            get
            {
                return exportacoesDeDados ?? (exportacoesDeDados = new ExportacaoDeDadosRepository());
            }
        }
    }
}
