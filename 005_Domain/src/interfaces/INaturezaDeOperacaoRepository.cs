/*
 * Handles operation natures, with read, save and delete by id. Lista takes no filter, and CriaPool
 * is a parameterless void call.
 */
using System.Collections.Generic;
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface INaturezaDeOperacaoRepository
    {
        void CriaPool();

        NaturezaDeOperacaoBO Consulta(int idNatureza);

        List<NaturezaDeOperacaoBO> Lista();

        void Salva(NaturezaDeOperacaoBO natureza);

        void Exclui(int idNatureza);
    }
}
