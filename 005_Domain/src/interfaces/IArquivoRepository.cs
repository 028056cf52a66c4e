using System.Collections.Generic;
using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IArquivoRepository
    {
        /// <summary>
        /// Id 0 inserts; any other Id must exist.
        /// </summary>
        void Salva(ArquivoBO arquivo);

        void Exclui(IEnumerable<int> idsArquivos);

        void AlteraPasta(IEnumerable<int> idsArquivos, int idPasta);
    }
}
