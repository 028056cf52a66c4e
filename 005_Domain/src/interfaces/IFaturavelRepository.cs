/*
 * Lists, saves and deletes FaturavelBO objects by id; Salva has overloads for one object and for a
 * sequence.
 */
using System.Collections.Generic;
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface IFaturavelRepository
    {
        List<FaturavelBO> Lista(IEnumerable<int> idsFaturaveis);

        void Salva(FaturavelBO faturavel);

        void Salva(IEnumerable<FaturavelBO> faturaveis);

        void Exclui(IEnumerable<int> idsFaturaveis);
    }
}
