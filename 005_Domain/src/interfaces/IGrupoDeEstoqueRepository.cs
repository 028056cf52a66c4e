/*
 * Only looks up one stock group (GrupoDeEstoqueBO) by its integer id.
 */
using Domain.Estoques;

namespace Domain.interfaces
{
    public interface IGrupoDeEstoqueRepository
    {
        GrupoDeEstoqueBO Consulta(int idGrupo);
    }
}
