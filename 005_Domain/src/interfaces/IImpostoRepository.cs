/*
 * Lists the taxes (ImpostoBO) of one company, given the company's integer id.
 */
using System.Collections.Generic;
using Domain.ContabilidadeGerencial;

namespace Domain.interfaces
{
    public interface IImpostoRepository
    {
        List<ImpostoBO> ListaImpostos(int idEmpresa);
    }
}
