/*
 * Only looks up one stock lot (LoteDeEstoqueBO) by its integer id.
 */
using Domain.Estoques;

namespace Domain.interfaces
{
    public interface ILoteDeEstoqueRepository
    {
        LoteDeEstoqueBO ConsultaLote(int idLote);
    }
}
