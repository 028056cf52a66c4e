/*
 * Reads companies by id, by CNPJ/CPF string or by a set of ids; none of its four members saves or
 * deletes.
 */
using System.Collections.Generic;
using Domain.ContabilidadeGerencial;

namespace Domain.interfaces
{
    public interface IEmpresaRepository
    {
        EmpresaBO ConsultaEmpresa(int idEmpresa);

        List<EmpresaBO> ListaEmpresasPeloCnpjCpf(string cnpjCpf);

        List<EmpresaBO> ListaEmpresasPermitidas(IEnumerable<int> idsEmpresas);

        List<int> ListaIdsDasEmpresasPermitidas();
    }
}
