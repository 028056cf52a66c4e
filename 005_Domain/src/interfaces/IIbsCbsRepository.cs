/*
 * An IbsCbsBO is addressed either by its own id or by an origin string plus the originating
 * record's id. Lookups and deletes accept both forms; lists and bulk saves take an origin.
 */
using System.Collections.Generic;
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface IIbsCbsRepository
    {
        IbsCbsBO ConsultaIbsCbs(int idIbsCbs);

        IbsCbsBO ConsultaIbsCbs(string origem, int idOrigem);

        List<IbsCbsBO> ListaIbsCbs(string origem, IEnumerable<int> idsOrigens);

        void SalvaIbsCbs(IbsCbsBO ibsCbs);

        void SalvaIbsCbs(string origem, IEnumerable<IbsCbsBO> listaIbsCbs);

        void ExcluiIbsCbs(int idIbsCbs);

        void ExcluiIbsCbs(string origem, int idOrigem);

        void ExcluiIbsCbs(string origem, IEnumerable<int> idsOrigens);
    }
}
