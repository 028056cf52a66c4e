/*
 * Builds a classified cash-movement report: it selects cash entries by company and period, then
 * loads the chart accounts, current accounts, cost centers and business units those entries refer
 * to. ListaMovimentacao stores the filter in a field and runs the loaders in order, so
 * carregaItens must run first because every other loader reads its ids from relatorio.Itens. All
 * loaders write into the single relatorio instance, which is what gets returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Repository;
using DataAccess.DBView;
using DataTransfer.DTO;
using DataAccess.Entity;
using Domain.entity;

namespace DataAccess.Reader
{
    public class MovimentacaoFinanceiraClassificadaReader : RepositoryBase
    {
        /// <summary>
        /// Created once per reader instance, so a second ListaMovimentacao call overwrites the same
        /// object's properties and returns that same instance.
        /// </summary>
        private readonly MovimentacaoFinanceiraClassificadaDTO relatorio = new MovimentacaoFinanceiraClassificadaDTO
        {
            Itens = new List<MovimentacaoFinanceiraClassificadaDTO.ItemDTO>()
        };
        
        /// <summary>
        /// Set by ListaMovimentacao before any loader runs; carregaItens reads it.
        /// </summary>
        private FiltroDaMovimentacaoFinanceiraClassificadaDTO filtro;

        public MovimentacaoFinanceiraClassificadaDTO ListaMovimentacao(FiltroDaMovimentacaoFinanceiraClassificadaDTO filtro)
        {
            this.filtro = filtro;
            
            carregaItens();
            
            carregaContasContabeis();
            
            carregaContasCorrentes();
            
            carregaCentrosDeCustos();
            
            carregaUnidadesDeNegocios();
            
            return relatorio;
        }

        private void carregaItens()
        {
            // Both period bounds are inclusive. When IsIncluirQualquerEmpresa is true, the company
            // list is not checked. Sorting by date and then by IdMovimentacao gives entries on the
            // same date a fixed order.
            relatorio.Itens = Db.GetTable<LancamentoCaixaDBView>()
                .Where(lancamento => (filtro.IsIncluirQualquerEmpresa || filtro.IdsEmpresas.Contains(lancamento.IdEmpresa)) && lancamento.DataReferencia >= filtro.Periodo.DataInicial && lancamento.DataReferencia <= filtro.Periodo.DataFinal) 
                .OrderBy(lancamento => lancamento.DataReferencia) .ThenBy(lancamento => lancamento.IdMovimentacao) 
                .Select(lancamento => new MovimentacaoFinanceiraClassificadaDTO.ItemDTO
                {
                    DataDeReferencia = lancamento.DataReferencia,
                    Historico = lancamento.Historico,
                    IdCentroDeCusto = lancamento.IdCentroDeCusto,
                    IdContaContabil = lancamento.IdContaContabil,
                    IdContaCorrente = lancamento.IdContaCorrente,
                    IdMovimentacao = lancamento.IdMovimentacao,
                    IdUnidadeDeNegocio = lancamento.IdUnidadeDeNegocio,
                    NomeDoFavorecido = lancamento.NomeFavorecido,
                    ValorEntrada = lancamento.ValorEntrada,
                    ValorSaida = lancamento.ValorSaida
                }).ToList();
        }
        
        private void carregaContasCorrentes()
        {
            // Distinct shrinks the lookup list; for example, items with current accounts 5, 5 and
            // 7 give [5, 7]. With no items, the list is empty, nothing matches and the dictionary
            // ends up empty.
            var idsContasCorrentes = relatorio.Itens.Select(x => x.IdContaCorrente).Distinct().ToList();
            
            // Keyed by Id so report lines can look up their account. An id with no matching row
            // simply has no entry, and a repeated Id would make ToDictionary throw.
            relatorio.ContasCorrentes = Db.GetTable<ContaCorrenteEntity>()
                .Where(contaCorrente => idsContasCorrentes.Contains(contaCorrente.Id))
                .Select(contaCorrente => new MovimentacaoFinanceiraClassificadaDTO.ContaCorrenteDTO
                {
                    Id = contaCorrente.Id,
                    Nome = contaCorrente.Nome,
                    Tipo = contaCorrente.TipoDeConta
                })
                .ToDictionary(x => x.Id);
        }
        
        private void carregaContasContabeis()
        {
            // Same pattern as the current-account loader: only chart accounts referenced by loaded
            // items are fetched.
            var idsContasContabeis = relatorio.Itens.Select(x => x.IdContaContabil).Distinct().ToList();

            relatorio.ContasContabeis = Db.GetTable<ContaContabilEntity>()
                .Where(contaContabil => idsContasContabeis.Contains(contaContabil.Id))
                .Select(contaContabil => new MovimentacaoFinanceiraClassificadaDTO.ContaContabilDTO
                {
                    Id = contaContabil.Id,
                    Nome = contaContabil.Nome,
                    Classificacao = contaContabil.Classificacao,
                    CodigoReduzido = contaContabil.CodigoReduzido
                })
                .ToDictionary(x => x.Id);
        }
        
        private void carregaCentrosDeCustos()
        {
            // Each distinct cost-center id from the items becomes one filter value; the resulting
            // dictionary is keyed by Id.
            var idsCentrosDeCustos = relatorio.Itens.Select(x => x.IdCentroDeCusto).Distinct().ToList();
            
            relatorio.CentrosDeCustos = Db.GetTable<CentroDeCusto>()
                .Where(centroDeCusto => idsCentrosDeCustos.Contains(centroDeCusto.Id))
                .Select(centroDeCusto => new MovimentacaoFinanceiraClassificadaDTO.CentroDeCustoDTO
                {
                    Id = centroDeCusto.Id,
                    Nome = centroDeCusto.Nome
                })
                .ToDictionary(x => x.Id);
        }
        
        private void carregaUnidadesDeNegocios()
        {
            // Restricts business units to those used by the loaded items, so it depends on
            // carregaItens having run.
            var idsUnidadesDeNegocios = relatorio.Itens.Select(x => x.IdUnidadeDeNegocio).Distinct().ToList();

            relatorio.UnidadesDeNegocios = Db.GetTable<UnidadeDeNegocioEntity>()
                .Where(unidadeDeNegocio => idsUnidadesDeNegocios.Contains(unidadeDeNegocio.Id))
                .Select(unidadeDeNegocio => new MovimentacaoFinanceiraClassificadaDTO.UnidadeDeNegocioDTO
                {
                    Id = unidadeDeNegocio.Id,
                    Nome = unidadeDeNegocio.Nome
                })
                .ToDictionary(x => x.Id);
        }
    }
}
