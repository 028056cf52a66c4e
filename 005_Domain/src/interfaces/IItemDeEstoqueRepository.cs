using Domain.Estoques;

namespace Domain.interfaces
{
    public interface IItemDeEstoqueRepository
    {
        ItemDeEstoqueBO Consulta(int idItem);

        /// <summary>
        /// The item with exactly this name (trimmed, case ignored), or null.
        /// </summary>
        ItemDeEstoqueBO Consulta(string nome);

        void Salva(ItemDeEstoqueBO item);
    }
}
