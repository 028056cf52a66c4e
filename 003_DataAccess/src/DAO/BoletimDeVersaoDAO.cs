using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;

namespace DataAccess.DAO
{
    /// <summary>
    /// Which version bulletins each user has seen, written at once on the current unit of work.
    /// </summary>
    public class BoletimDeVersaoDAO : GenericDAO<VisualizacaoDeBoletimDeVersaoEntity>
    {
        /// <summary>
        /// A bulletin already seen keeps its first visualisation.
        /// </summary>
        public void RegistraVisualizacoes(int idUsuario, List<int> idsBoletins)
        {
            var visualizacoes = WorkingUnit.GetDb().GetTable<VisualizacaoDeBoletimDeVersaoEntity>();
            var vistos = visualizacoes.Where(v => v.IdUsuario == idUsuario).Select(v => v.IdBoletimDeVersao).ToList();
            visualizacoes.InsertAllOnSubmit(idsBoletins.Distinct().Except(vistos)
                .Select(id => new VisualizacaoDeBoletimDeVersaoEntity { IdBoletimDeVersao = id, IdUsuario = idUsuario, DataEHora = DateTime.Now }));
            visualizacoes.Context.SubmitChanges();
        }
    }
}
