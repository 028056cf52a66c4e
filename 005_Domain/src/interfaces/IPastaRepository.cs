using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IPastaRepository
    {
        /// <summary>
        /// Queues the folder with its permissions (a new folder's permissions follow its key).
        /// </summary>
        void Salva(PastaBO pasta);

        /// <summary>
        /// Queues the folder and its permissions for deletion; a folder holding files is refused.
        /// </summary>
        void Exclui(int idPasta);
    }
}
