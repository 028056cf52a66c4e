/*
 * Adds three lazily created repositories, for Romaneios, RomaneiosDeEntrada and product
 * classifications, each built with no arguments on its first read and kept in a private field.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    /// <summary>
    /// Repositories of the grain delivery slips and product gradings.
    /// </summary>
    public partial class Repositorio
    {
        private RomaneioRepository romaneios;
        private RomaneioDeEntradaRepository romaneiosDeEntrada;
        private ClassificacaoDeProdutoRepository classificacoesDeProdutos;

        public IRomaneioRepository Romaneios
        {
            get
            {
                return romaneios ?? (romaneios = new RomaneioRepository());
            }
        }

        public IRomaneioDeEntradaRepository RomaneiosDeEntrada
        {
            get
            {
                // RomaneiosDeEntrada has its own field and repository class, separate from
                // Romaneios, so reading one never instantiates the other.
                return romaneiosDeEntrada ?? (romaneiosDeEntrada = new RomaneioDeEntradaRepository());
            }
        }

        public IClassificacaoDeProdutoRepository ClassificacoesDeProdutos
        {
            get
            {
                return classificacoesDeProdutos ?? (classificacoesDeProdutos = new ClassificacaoDeProdutoRepository());
            }
        }
    }
}
