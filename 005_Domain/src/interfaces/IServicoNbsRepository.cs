/*
 * Contract to look up a service by its id and to save it.
 */
using Domain.Servicos;

namespace Domain.interfaces
{
    public interface IServicoNbsRepository
    {
        ServicoNbsBO ConsultaServico(int id);

        void SalvaServico(ServicoNbsBO servico);
    }
}
