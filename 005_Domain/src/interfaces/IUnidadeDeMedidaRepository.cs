/*
 * Contract to look up a unit of measure by its id or to list them all.
 */
using System.Collections.Generic;
using Domain.Estoques;

namespace Domain.interfaces
{
    public interface IUnidadeDeMedidaRepository
    {
        UnidadeDeMedidaBO ConsultaUnidade(int idUnidade);

        List<UnidadeDeMedidaBO> ListaUnidades();
    }
}
