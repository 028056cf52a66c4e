using System.Collections.Generic;
using System.Linq;
using Constants.Constants;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.interfaces;

namespace DataAccess.Reader
{
    public class RequisicaoDeCompraReader : BasicReader
    {
        private readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// The requisition with its items and last version number, or null for an unknown id.
        /// </summary>
        public RequisicaoDeCompraDTO ConsultaRequisicao(int idRequisicao)
        {
            return repositorio.RequisicoesDeCompras.ConsultaRequisicao(idRequisicao)?.GeraDTO();
        }

        /// <summary>
        /// The company's approved requisitions whose purchase is not closed: those orders can
        /// still be made from.
        /// </summary>
        public List<RequisicaoDeCompraDTO> ListaRequisicoesEmAberto(int idEmpresa)
        {
            List<int> ids = Db.GetTable<RequisicaoDeCompraEntity>()
                              .Where(r => r.IdEmpresa == idEmpresa && r.Situacao == SituacaoDeRequisicaoDeCompra.Aprovada && !r.IsCompraEncerrada)
                              .Select(r => r.Id)
                              .ToList();
            return repositorio.RequisicoesDeCompras.ListaRequisicoes(ids).OrderBy(r => r.Data).ThenBy(r => r.Id).Select(r => r.GeraDTO()).ToList();
        }
    }
}
