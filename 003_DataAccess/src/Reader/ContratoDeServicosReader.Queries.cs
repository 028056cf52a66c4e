/*
 * Defines three composable queries for service contracts: headers, items with the totals a
 * database view computes, and instalments. They link through IdContrato on items and IdItem on
 * instalments. Callers filter on those keys and run the queries, so nothing is executed here.
 */
using System.Linq;
using DataAccess.DBView;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class ContratoDeServicosReader
    {
        /// <summary>
        /// Contract headers with the names of the company and of the client; Itens is filled by
        /// Consulta.
        /// </summary>
        private IQueryable<ContratoDeServicosDTO> QueryContratos
        {
            get
            {
                // Both joins are inner joins. A contract whose company or client row is missing is
                // left out entirely.
                return from contrato in Db.GetTable<ContratoDeServicosEntity>()
                       join empresa in Db.GetTable<EmpresaEntity>() on contrato.IdEmpresa equals empresa.Id
                       join cliente in Db.GetTable<ClienteFornecedorEntity>() on contrato.IdCliente equals cliente.Id
                       select new ContratoDeServicosDTO
                       {
                           // Itens is not set here, so headers from this query have no items until
                           // a caller fills them.
                           Id = contrato.Id,
                           TimeStamp = contrato.TimeStamp,
                           Numero = contrato.Numero,
                           IdEmpresa = contrato.IdEmpresa,
                           NomeDaEmpresa = empresa.Nome,
                           IdCliente = contrato.IdCliente,
                           NomeDoCliente = cliente.Nome,
                           DataInicio = contrato.DataInicio,
                           DataTermino = contrato.DataTermino,
                           Observacoes = contrato.Observacoes
                       };
            }
        }

        /// <summary>
        /// The items with the totals the view computes from their instalments.
        /// </summary>
        private IQueryable<ContratoDeServicosDTO.ItemDTO> QueryItens
        {
            get
            {
                // The view supplies the totals and the table supplies the description. An item
                // missing from either one is left out.
                return from resumo in Db.GetTable<ItemDeContratoDeServicosDBView>()
                       join item in Db.GetTable<ItemDeContratoDeServicosEntity>() on resumo.IdItem equals item.Id
                       select new ContratoDeServicosDTO.ItemDTO
                       {
                           // The id comes from the view's IdItem, which is the same value as
                           // item.Id through the join.
                           Id = resumo.IdItem,
                           IdContrato = resumo.IdContrato,
                           Descricao = item.Descricao,
                           FormaDeRemuneracao = resumo.FormaDeRemuneracao,
                           Ativo = resumo.Ativo,
                           ValorTotal = resumo.ValorTotal,
                           ValorMensal = resumo.ValorMensal
                       };
            }
        }

        /// <summary>
        /// The instalments of every item, sorted by number. Narrowing them to an item is left to
        /// the caller.
        /// </summary>
        private IQueryable<ContratoDeServicosDTO.ParcelaDTO> QueryParcelas
        {
            get
            {
                return from parcela in Db.GetTable<ParcelaDeItemDeContratoDeServicosEntity>()
                       orderby parcela.Numero
                       select new ContratoDeServicosDTO.ParcelaDTO
                       {
                           // Only the schedule fields are projected: number, due date and amount.
                           Id = parcela.Id,
                           IdItem = parcela.IdItem,
                           Numero = parcela.Numero,
                           DataDeVencimento = parcela.DataDeVencimento,
                           Valor = parcela.Valor
                       };
            }
        }
    }
}
