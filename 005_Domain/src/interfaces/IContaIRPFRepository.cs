/*
 * Reads one IRPF account by its id and declares no writes.
 */
using Domain.IRPF;

namespace Domain.interfaces
{
    public interface IContaIRPFRepository
    {
        ContaIRPFBO ConsultaConta(int idConta);
    }
}
