/*
 * Holds the feed batches of a production plan plus the ids of batches marked as deleted, notifying
 * on each list replacement.
 */
using System.Collections.Generic;
namespace DataTransfer.DTO
{
    public class PlanoDeProducaoDeRacoesDTO : DTOBase
    {
        private List<BateladaDeRacaoDTO> bateladas;
        public List<BateladaDeRacaoDTO> Bateladas
        {
            get { return bateladas; }
            set
            {
                // Reference comparison for lists: changing the contents of the current list raises
                // no notification.
                if (Equals(bateladas, value))
                    return;
                bateladas = value;
                NotificarAlteracao("Bateladas");
            }
        }

        /// <summary>
        /// Ids only, separate from Bateladas, so deleted batches need not stay in the batch list.
        /// </summary>
        private List<int> idsBateladasExcluidas;
        public List<int> IdsBateladasExcluidas
        {
            get { return idsBateladasExcluidas; }
            set
            {
                if (Equals(idsBateladasExcluidas, value))
                    return;

                idsBateladasExcluidas = value;
                NotificarAlteracao("IdsBateladasExcluidas");
            }
        }
    }
}
