/*
 * Returns the per-load discount view rows of the permitted companies for one crop and agricultural
 * year, ordered by exit date.
 */
using Domain.interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.view;

namespace DataAccess.Reader
{
    public class RelatorioDescontoPorCargaReader : BasicReader
    {
        private readonly IRepositorio repositorio = new Context.Repositorio();
        public List<ViewDescontoPorCarga> ConsultaRelatorio(int idCultura, int idAnoAgricola)
        {
            var idsEmpresas = repositorio.Empresas.ListaIdsDasEmpresasPermitidas();


            // Rows without a company are excluded before IdEmpresa.Value is read.
            return Db.GetTable<ViewDescontoPorCarga>().Where(desconto => desconto.IdCultura == idCultura && desconto.IdAnoAgricola == idAnoAgricola && desconto.IdEmpresa != null && idsEmpresas.Contains(desconto.IdEmpresa.Value)).OrderBy(d => d.DataDaSaida).ToList();
        }
    }
}
