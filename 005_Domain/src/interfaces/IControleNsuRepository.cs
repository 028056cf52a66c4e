using Domain.Compras;

namespace Domain.interfaces
{
    public interface IControleNsuRepository
    {
        /// <summary>
        /// The control of the recipient, or null when its distribution was never read.
        /// </summary>
        ControleNsuBO ConsultaControleNsu(string cnpjCpfDestinatario);

        void SalvaControleNsu(ControleNsuBO controle);
    }
}
