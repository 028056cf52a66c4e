/*
 * Contract to look up a business unit and to list the ids of the units a user is allowed.
 */
using System.Collections.Generic;
using Domain.ContabilidadeGerencial;

namespace Domain.interfaces
{
    public interface IUnidadeDeNegocioRepository
    {
        UnidadeDeNegocioBO ConsultaUnidade(int idUnidade);

        List<int> ListaIdsDasUnidadesPermitidas(int idUsuario);
    }
}
