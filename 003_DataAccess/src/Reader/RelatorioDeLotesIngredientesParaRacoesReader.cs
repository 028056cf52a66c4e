/*
 * Builds the feed-ingredient lot report by filtering items on their entry date and wrapping the
 * result in a report DTO.
 */
using System;
using DataAccess.Context;
using DataTransfer.DTO;
using Domain.interfaces;
using System.Linq;

namespace DataAccess.Reader
{
    public partial class RelatorioDeLotesIngredientesParaRacoesReader : BasicReader
    {
        private readonly IRepositorio repositorio = new Repositorio();

        public RelatorioDeLotesIngredientesParaRacoesDTO QueryRelatorioCompleto(DateTime? dataInicial, DateTime? dataFinal)
        {
            var relatorioCompleto = new RelatorioDeLotesIngredientesParaRacoesDTO();
            // Both ends of the DataDeEntrada range are inclusive.
            relatorioCompleto.Itens = QueryItens.Where(i => i.DataDeEntrada >= dataInicial && i.DataDeEntrada <= dataFinal).ToList();
            return relatorioCompleto;
        }
    }
}
