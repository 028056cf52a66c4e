/*
 * Builds the query of active stock items that the rest of this partial reader class filters and
 * lists. It runs against the reader's Db, and nothing reaches the database until a caller
 * enumerates it.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class ItemDeEstoqueIntegracaoReader
    {
        /// <summary>
        /// Active stock items with their unit of measure and stock group; the kind goes out as its
        /// Id only (ListaItensDeEstoqueAtivos adds the name).
        /// </summary>
        private IQueryable<ItemDeEstoqueIntegracaoDTO> QueryItensDeEstoque
        {
            get
            {
                // Both joins are inner joins. An active item whose IdUnidade or IdGrupoDeEstoque
                // matches no row is left out of the result entirely, instead of being returned
                // with empty nested objects.
                return from item in Db.GetTable<ItemDeEstoqueEntity>()
                       join unidade in Db.GetTable<UnidadeDeMedidaEntity>() on item.IdUnidade equals unidade.Id
                       join grupo in Db.GetTable<GrupoDeEstoqueEntity>() on item.IdGrupoDeEstoque equals grupo.Id
                       where item.Ativo
                       select new ItemDeEstoqueIntegracaoDTO
                       {
                           // Only the fields set here are filled in. Any other member of the DTO
                           // and its nested objects keeps its default value.
                           IdItem = item.Id,
                           Nome = item.Nome,
                           TipoDeEstoque = new ItemDeEstoqueIntegracaoDTO.TipoDeEstoqueDTO
                           {
                               IdTipoDeEstoque = item.IdTipo
                           },
                           UnidadeDeMedida = new ItemDeEstoqueIntegracaoDTO.UnidadeDeMedidaDTO
                           {
                               IdUnidadeDeMedida = unidade.Id,
                               Abreviatura = unidade.Abreviatura
                           },
                           GrupoDeEstoque = new ItemDeEstoqueIntegracaoDTO.GrupoDeEstoqueDTO
                           {
                               IdGrupo = grupo.Id,
                               Nome = grupo.Nome
                           },
                           Referencia = item.Referencia,
                           ReferenciaAlternativa = item.ReferenciaAlternativa,
                           Aplicacao = item.Aplicacao
                       };
            }
        }
    }
}
