using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private CustoEstimadoDeProdutoAgricolaRepository custosEstimadosDeProdutosAgricolas;
        private CategoriaDeFinanciamentoRepository categoriasDeFinanciamento;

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
    }
}
