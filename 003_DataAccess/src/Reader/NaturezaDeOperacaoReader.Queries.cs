/*
 * Gives two public, unfiltered projections of tables tied to a nature of operation, accounting
 * rules and IBS/CBS settings. Each row carries IdNaturezaDeOperacao with its product and stock
 * group, so callers can narrow them.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class NaturezaDeOperacaoReader
    {
        /// <summary>
        /// Every rule of every nature is included. Nothing runs until a caller enumerates the
        /// query, so a filter on IdNaturezaDeOperacao added before that runs in the database.
        /// </summary>
        public IQueryable<NaturezaDeOperacaoDTO.RegraDeContabilizacaoDTO> QueryRegrasDeContabilizacao
        {
            get
            {
                return from regra in Db.GetTable<RegraDeContabilizacaoEmNaturezaDeOperacaoEntity>()
                       select new NaturezaDeOperacaoDTO.RegraDeContabilizacaoDTO
                       {
                           Id = regra.Id,
                           TimeStamp = regra.TimeStamp,
                           IdNaturezaDeOperacao = regra.IdNaturezaDeOperacao,
                           IdProduto = regra.IdProduto,
                           IdGrupoDeEstoque = regra.IdGrupoDeEstoque,
                           IdContaDebitoDoValorDaOperacao = regra.IdContaDebitoDoValorDaOperacao,
                           IdContaCreditoDoValorDaOperacao = regra.IdContaCreditoDoValorDaOperacao,
                           IdContaDebitoMovEstoque = regra.IdContaDebitoMovEstoque,
                           IdContaCreditoMovEstoque = regra.IdContaCreditoMovEstoque
                       };
            }
        }

        public IQueryable<NaturezaDeOperacaoDTO.IbsCbsDTO> QueryIbsCbs
        {
            get
            {
                // Follows the same pattern as the rules: one DTO per row with no join, copying the
                // regular and non-regular situation and class ids side by side.
                return from ibsCbs in Db.GetTable<IbsCbsEmNaturezaDeOperacaoEntity>()
                       select new NaturezaDeOperacaoDTO.IbsCbsDTO
                       {
                           Id = ibsCbs.Id,
                           TimeStamp = ibsCbs.TimeStamp,
                           IdNaturezaDeOperacao = ibsCbs.IdNaturezaDeOperacao,
                           IdProduto = ibsCbs.IdProduto,
                           IdGrupoDeEstoque = ibsCbs.IdGrupoDeEstoque,
                           IdSituacaoTributaria = ibsCbs.IdSituacaoTributaria,
                           IdClasseTributaria = ibsCbs.IdClasseTributaria,
                           IdSituacaoTributariaRegular = ibsCbs.IdSituacaoTributariaRegular,
                           IdClasseTributariaRegular = ibsCbs.IdClasseTributariaRegular
                       };
            }
        }
    }
}
