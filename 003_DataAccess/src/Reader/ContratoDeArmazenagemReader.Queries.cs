/*
 * Builds the composable query of storage-contract headers with the names of their location and
 * client. Nothing runs here: callers add their own filters, run the query and fill the products.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class ContratoDeArmazenagemReader
    {
        /// <summary>
        /// Contract headers with the names of the client and of the storage location; products are
        /// filled by the callers. The client is optional, so it is an outer join.
        /// </summary>
        public IQueryable<ContratoDeArmazenagemDTO> QueryContratos
        {
            get
            {
                // Both joins are left joins (group join plus DefaultIfEmpty). A contract without a
                // matching location or client still appears, with that name null. The int? cast
                // lets the nullable IdCliente match.
                return from contrato in Db.GetTable<ContratoDeArmazenagemEntity>()
                       join local in Db.GetTable<LocalDeArmazenagemEntity>() on contrato.IdLocalDeArmazenagem equals local.Id into locais
                       from local in locais.DefaultIfEmpty()
                       join cliente in Db.GetTable<ClienteFornecedorEntity>() on contrato.IdCliente equals (int?)cliente.Id into clientes
                       from cliente in clientes.DefaultIfEmpty()
                       select new ContratoDeArmazenagemDTO
                       {
                           // The Ids are taken from the contract and not from the joined rows, so
                           // they keep their value even when the join finds nothing.
                           Id = contrato.Id,
                           TimeStamp = contrato.TimeStamp,
                           Data = contrato.Data,
                           IdAnoAgricola = contrato.IdAnoAgricola,
                           Safra = contrato.Safra,
                           IdEmpresa = contrato.IdEmpresa,
                           IdCliente = contrato.IdCliente,
                           NomeDoCliente = cliente.Nome,
                           IdLocalDeArmazenagem = contrato.IdLocalDeArmazenagem,
                           NomeDoLocalDeArmazenagem = local.Nome,
                           IdUnidadeDeNegocio = contrato.IdUnidadeDeNegocio,
                           Ativo = contrato.Ativo
                       };
            }
        }
    }
}
