/*
 * Builds the ingredient-weighing DTO for a production date by running five loading steps in a
 * fixed order and then returning that DTO.
 */
using DataAccess.Context;
using DataAccess.Rac002;
using DataTransfer.DTO;
using System;

namespace DataAccess.Reader
{
    public partial class PesagensDeIngredientesParaRacoesReader : BasicReader
    {
        private readonly Domain.interfaces.IRepositorio repositorio = new Repositorio();
        /// <summary>
        /// Created once per reader and never replaced here, so repeated calls to ListaPesagens
        /// return the same DTO instance.
        /// </summary>
        private readonly PesagensDeIngredientesParaRacaoDTO pesagens = new PesagensDeIngredientesParaRacaoDTO();

        private DateTime dataDeProducao;

        public PesagensDeIngredientesParaRacaoDTO ListaPesagens(DateTime dataDeProducao)
        {
            // Kept in a field because the loading steps take no arguments and run after this
            // assignment.
            this.dataDeProducao = dataDeProducao;

            carregaBateladas();

            carregaDosagens();

            carregaPesagens();

            carregaIngredientesPesados();

            carregaIngredientes();

            return pesagens;
        }
    }
}
