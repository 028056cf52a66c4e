/*
 * Provides lazily created repositories for animal lots, herd movements and feed consumption, each
 * built when its property is first read and cached in a private field.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    /// <summary>
    /// Repositories of the livestock area.
    /// </summary>
    public partial class Repositorio
    {
        private LoteDeAnimaisRepository lotesDeAnimais;
        private MovimentoDeRebanhoRepository movimentosDeRebanho;
        private ConsumoDeRacoesRepository consumosDeRacoes;

        public ILoteDeAnimaisRepository LotesDeAnimais
        {
            get
            {
                return lotesDeAnimais ?? (lotesDeAnimais = new LoteDeAnimaisRepository());
            }
        }

        public IMovimentoDeRebanhoRepository MovimentosDeRebanho
        {
            get
            {
                // A second read of MovimentosDeRebanho finds movimentosDeRebanho already set and
                // returns it without building a new repository.
                return movimentosDeRebanho ?? (movimentosDeRebanho = new MovimentoDeRebanhoRepository());
            }
        }

        public IConsumoDeRacoesRepository ConsumosDeRacoes
        {
            get
            {
                return consumosDeRacoes ?? (consumosDeRacoes = new ConsumoDeRacoesRepository());
            }
        }
    }
}
