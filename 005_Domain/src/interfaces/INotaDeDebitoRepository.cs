/*
 * Lists debit notes (NotaDeDebitoBO) for a set of integer ids.
 */
using System.Collections.Generic;
using Domain.Servicos;

namespace Domain.interfaces
{
    public interface INotaDeDebitoRepository
    {
        List<NotaDeDebitoBO> ListaNotas(IEnumerable<int> idsNotas);
    }
}
