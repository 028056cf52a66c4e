/*
 * Narrows purchase requisitions to a list of ids in the database, then has the repository load the
 * full requisitions with their items and converts them to DTOs.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.interfaces;

namespace DataAccess.Reader
{
    public class RequisicoesDeComprasReader : BasicReader
    {
        private readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// The requisitions of the filter with their items, by date.
        /// </summary>
        public List<RequisicaoDeCompraDTO> ListaRequisicoes(FiltroDeRequisicoesDeComprasDTO filtro)
        {
            // The range covers whole days, so DataFinal's own day is included.
            var query = Db.GetTable<RequisicaoDeCompraEntity>().Where(r => r.Data >= filtro.DataInicial.Date && r.Data < filtro.DataFinal.Date.AddDays(1));
            // Each optional filter is added only when set; no company, an empty status, or
            // IsIncluirComprasEncerradas set to true leaves that condition open.
            if (filtro.IdEmpresa.HasValue)
                query = query.Where(r => r.IdEmpresa == filtro.IdEmpresa.Value);
            if (!string.IsNullOrEmpty(filtro.SituacaoDaRequisicao))
                query = query.Where(r => r.Situacao == filtro.SituacaoDaRequisicao);
            if (!filtro.IsIncluirComprasEncerradas)
                query = query.Where(r => !r.IsCompraEncerrada);
            List<int> ids = query.Select(r => r.Id).ToList();
            // Sorted after loading, by date and then by id.
            return repositorio.RequisicoesDeCompras.ListaRequisicoes(ids).OrderBy(r => r.Data).ThenBy(r => r.Id).Select(r => r.GeraDTO()).ToList();
        }
    }
}
