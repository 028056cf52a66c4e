using System.Linq;
using DataTransfer.DTO;
using Domain.entity;

namespace DataAccess.Reader
{
    public partial class RelatorioDeMovimentacaoDeEstoquePepsReader
    {
        /// <summary>
        /// Loads every movement of the location up to the final date: those before the initial
        /// date make the opening balances and the supplies still available when the period
        /// begins.
        /// </summary>
        private void recuperaMovimentos()
        {
            var dataFinal = filtro.DataFinal.Date.AddDays(1);
            movimentos = Db.GetTable<MovimentoDeEstoque>()
                           .Where(m => m.IdLocal == filtro.IdLocalDeArmazenagem && m.DataReferencia < dataFinal)
                           .Select(m => new RelatorioDeMovimentacaoDeEstoquePepsDTO.Movimento
                           {
                               DataReferencia = m.DataReferencia,
                               Historico = m.Historico,
                               Id = m.Id,
                               IdItemDeEstoque = m.IdItem,
                               Natureza = m.Natureza,
                               NumeroDocumento = m.NumeroDocumento,
                               Origem = m.Origem,
                               QuantidadeDaMovimentacao = m.Quantidade,
                               ValorTotalDaMovimentacao = m.Valor
                           })
                           .ToList();
        }
    }
}
