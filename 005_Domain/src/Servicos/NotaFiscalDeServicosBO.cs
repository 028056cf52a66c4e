using Domain.ContabilidadeGerencial;

namespace Domain.Servicos
{
    /// <summary>
    /// A service invoice (NFS-e) of a company, as its DANFSe needs it: the issuing company.
    /// </summary>
    public class NotaFiscalDeServicosBO : BasicBO
    {
        private EmpresaBO empresa;

        public int IdEmpresa { get; set; }

        public EmpresaBO Empresa
        {
            get
            {
                if (empresa == null || empresa.Id != IdEmpresa)
                    empresa = repositorio.Empresas.ConsultaEmpresa(IdEmpresa);
                return empresa;
            }
        }
    }
}
