using System;
using Domain.ContabilidadeGerencial;
using Domain.Financeiro;

namespace Domain.Servicos
{
    /// <summary>
    /// A debit note a company issues to a client for a service; a fatura of services bills it
    /// (FaturaFactory.CriaFaturaDeNotasDeDebito). The company and the client are read through
    /// the repository the first time they are asked for.
    /// </summary>
    public class NotaDeDebitoBO : BasicBO
    {
        private EmpresaBO empresa;
        private ClienteFornecedorBO cliente;

        public int IdEmpresa { get; set; }

        public int IdCliente { get; set; }

        public DateTime DataDeEmissao { get; set; }

        public decimal ValorTotal { get; set; }

        public EmpresaBO Empresa
        {
            get
            {
                if (empresa == null || empresa.Id != IdEmpresa)
                    empresa = repositorio.Empresas.ConsultaEmpresa(IdEmpresa);
                return empresa;
            }
        }

        public ClienteFornecedorBO Cliente
        {
            get
            {
                if (cliente == null || cliente.Id != IdCliente)
                    cliente = repositorio.ClientesFornecedores.Consulta(IdCliente);
                return cliente;
            }
        }
    }
}
