/*
 * Gives Repositorio lazy access to seven planning repositories: estimated product costs, financing
 * categories, farms, Talhoes, crops, companies and Lavouras. Every property checks its private
 * field, creates the concrete repository only when that field is null, stores it, and returns it
 * through its interface, so repeated reads reuse one repository.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private CustoEstimadoDeProdutoAgricolaRepository custosEstimadosDeProdutosAgricolas;
        private CategoriaDeFinanciamentoRepository categoriasDeFinanciamento;
        private FazendaRepository fazendas;
        private TalhaoRepository talhoes;
        private CulturaRepository culturas;
        private EmpresaRepository empresas;
        private LavouraRepository lavouras;

        public ICustoEstimadoDeProdutoAgricolaRepository CustosEstimadosDeProdutosAgricolas
        {
            get
            {
                return custosEstimadosDeProdutosAgricolas ?? (custosEstimadosDeProdutosAgricolas = new CustoEstimadoDeProdutoAgricolaRepository());
            }
        }

        public ICategoriaDeFinanciamentoRepository CategoriasDeFinanciamento
        {
            get
            {
                return categoriasDeFinanciamento ?? (categoriasDeFinanciamento = new CategoriaDeFinanciamentoRepository());
            }
        }

        public IFazendaRepository Fazendas
        {
            get
            {
                // Reading Fazendas does not create the TalhaoRepository or the LavouraRepository;
                // each of those is created on demand by its own property.
                return fazendas ?? (fazendas = new FazendaRepository());
            }
        }

        public ITalhaoRepository Talhoes
        {
            get
            {
                return talhoes ?? (talhoes = new TalhaoRepository());
            }
        }

        public ICulturaRepository Culturas
        {
            get
            {
                return culturas ?? (culturas = new CulturaRepository());
            }
        }

        public IEmpresaRepository Empresas
        {
            get
            {
                // Empresas sits alongside the farm and crop repositories and, like them, returns
                // the cached EmpresaRepository after the first read.
                return empresas ?? (empresas = new EmpresaRepository());
            }
        }

        public ILavouraRepository Lavouras
        {
            get
            {
                return lavouras ?? (lavouras = new LavouraRepository());
            }
        }
    }
}
