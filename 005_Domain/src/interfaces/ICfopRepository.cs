using Domain.Compras;

namespace Domain.interfaces
{
    public interface ICfopRepository
    {
        /// <summary>
        /// The CFOP of that code, or null when it is not registered.
        /// </summary>
        CfopBO ConsultaCfop(string codigo);
    }
}
