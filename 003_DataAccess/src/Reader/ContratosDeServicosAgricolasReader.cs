/*
 * Builds the contract listing. A query joins each contract with its company and supplier to fetch
 * their names, and ListaContratos runs that query and wraps the resulting rows in a
 * ContratosDeServicosAgricolasDTO.
 */
using System.Linq;
using DataTransfer.DTO;
using DataAccess.Entity;
using Constants;
using static DataTransfer.DTO.ContratosDeServicosAgricolasDTO;

namespace DataAccess.Reader
{
    public class ContratosDeServicosAgricolasReader : BasicReader
    {
        public IQueryable<ContratoDTO> QueryContratos
        {
            get
            {
                // The inner joins drop any contract whose IdEmpresa or IdFornecedor matches no
                // row. The query has no filter or ordering and runs only when enumerated, so
                // callers can compose Where or OrderBy onto it before execution.
                return (
                    from contrato in Db.GetTable<ContratoDeServicoAgricolaEntity>()
                    join empresa in Db.GetTable<EmpresaEntity>()
                    on contrato.IdEmpresa equals empresa.Id
                    join fornecedor in Db.GetTable<ClienteFornecedorEntity>()
                    on contrato.IdFornecedor equals fornecedor.Id
                    select new ContratoDTO
                    {
                        DataInicio = contrato.DataInicio,
                        DataTermino = contrato.DataTermino,
                        Id = contrato.Id,
                        NomeDaEmpresa = empresa.Nome,
                        NomeDoFornecedor = fornecedor.Nome,
                        NumeroContrato = contrato.NumeroContrato,
                        Observacao = contrato.Observacao,
                        Situacao = contrato.Situacao
                    }
                );
            }
        }

        public ContratosDeServicosAgricolasDTO ListaContratos()
        {
            return new ContratosDeServicosAgricolasDTO
            {
                Contratos = QueryContratos.ToList ()
            };
        }
    }
}
