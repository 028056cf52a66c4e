/*
 * Defines a contract with a single string property that implementers must let callers both read
 * and write.
 */
namespace DataTransfer.Interfaces
{
    public interface IFiltroDoFluxoDeCaixaProjetadoDTO
    {
        string NomeDoFiltroPreferido { get; set; }
    }
} 
