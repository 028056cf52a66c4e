using System.Collections.Generic;
using System.Linq;
using Constants.Constants;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.interfaces;

namespace DataAccess.Reader
{
    public class RequisicoesDeComprasProxyReader : BasicReader
    {
        private readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// The approved requisitions whose purchase is not closed, with only their items that no
        /// quotation map holds yet; requisitions with every item in a map are left out.
        /// </summary>
        public List<RequisicaoDeCompraDTO> ListaRequisicoesSemMapa()
        {
            List<int> ids = Db.GetTable<RequisicaoDeCompraEntity>()
                              .Where(r => r.Situacao == SituacaoDeRequisicaoDeCompra.Aprovada && !r.IsCompraEncerrada)
                              .Select(r => r.Id)
                              .ToList();
            var itensEmMapas = new HashSet<int>(Db.GetTable<ItemDeMapaDeCotacoesEntity>().Where(i => i.IdItemDeRequisicao != null).Select(i => i.IdItemDeRequisicao.Value).ToList());
            var requisicoes = new List<RequisicaoDeCompraDTO>();
            foreach (var requisicao in repositorio.RequisicoesDeCompras.ListaRequisicoes(ids).OrderBy(r => r.Data).ThenBy(r => r.Id))
            {
                RequisicaoDeCompraDTO dto = requisicao.GeraDTO();
                dto.Itens = dto.Itens.Where(i => !itensEmMapas.Contains(i.Id)).ToList();
                if (dto.Itens.Any())
                    requisicoes.Add(dto);
            }
            return requisicoes;
        }
    }
}
