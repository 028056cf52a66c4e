/*
 * Contract for processes and their events: queryable sources for both, lookup by id or as the
 * pending one of an origin, save and delete, and calls that hand out the next process and event
 * ids.
 */
using System.Linq;
using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IProcessoRepository
    {
        IQueryable<ProcessoBO> QueryProcessos { get; }

        IQueryable<ProcessoBO.EventoBO> QueryEventos { get; }

        ProcessoBO ConsultaProcesso(int idProcesso);

        ProcessoBO ConsultaProcessoPendente(string origem, int idOrigem);

        void SalvaProcesso(ProcessoBO processo);

        void ExcluiProcesso(int idProcesso);

        int ProximoIdDeProcesso();

        int ProximoIdDeEvento();
    }
}
