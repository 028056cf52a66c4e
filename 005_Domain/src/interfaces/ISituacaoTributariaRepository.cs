/*
 * Contract listing every tax situation code and looking one up by its id.
 */
using System.Collections.Generic;
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface ISituacaoTributariaRepository
    {
        List<SituacaoTributariaBO> ListaCodigosDeSituacaoTributaria();

        SituacaoTributariaBO ConsultaSituacaoTributaria(int idCodigo);
    }
}
