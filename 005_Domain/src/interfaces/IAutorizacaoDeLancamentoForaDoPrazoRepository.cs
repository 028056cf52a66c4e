namespace Domain.interfaces
{
    public interface IAutorizacaoDeLancamentoForaDoPrazoRepository
    {
        /// <summary>
        /// Reads the user's authorizations once, so validating many entries does not query them
        /// again.
        /// </summary>
        void CriaPool(int idUsuario);
    }
}
