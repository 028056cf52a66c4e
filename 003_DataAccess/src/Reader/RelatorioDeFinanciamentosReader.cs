/*
 * Builds the financing report in two passes. One query joins each instalment to its contract,
 * company and lender, and optionally to its category, currency, agricultural year, business unit,
 * rural property and payable; it then applies the filter, sorts, and is loaded into the report. A
 * second query fetches the payments of every payable those rows refer to. The loop then writes
 * each instalment's amount paid and latest payment date from those payments. The query's
 * projection does not set these two fields, so they stay at their defaults until that loop runs.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;

namespace DataAccess.Reader
{
    /// <summary>
    /// Reads through the inherited Db context and declares no fields of its own.
    /// </summary>
    public class RelatorioDeFinanciamentosReader : BasicReader
    {
        /// <summary>
        /// The instalments of the filter's companies and lenders due in its period, by due date, each
        /// with its contract's terms and names, and the total, amount paid and last payment date of
        /// its payable.
        /// </summary>
        public RelatorioDeFinanciamentosDTO GeraRelatorio(FiltroDoRelatorioDeFinanciamentosDTO filtro)
        {
            var periodo = filtro.PeriodoDeVencimento;
            // The inner joins drop any instalment whose contract, company or lender row is
            // missing; the other joins are left joins, so a contract without a currency, for
            // example, still appears. Each date bound applies only when its flag is set, and each
            // id list only when its include-all flag is clear. For example, with
            // ConsiderarDataInicial false and a final date of the 30th, every instalment due up to
            // the 30th is listed, however early. Nothing runs until ToList below.
            var parcelas = from parcela in Db.GetTable<ParcelaDeContratoDeFinanciamentoEntity>()
                           join contrato in Db.GetTable<ContratoDeFinanciamentoEntity>() on parcela.IdContrato equals contrato.Id
                           join empresa in Db.GetTable<EmpresaEntity>() on contrato.IdEmpresa equals empresa.Id
                           join fornecedor in Db.GetTable<ClienteFornecedorEntity>() on contrato.IdFornecedor equals fornecedor.Id
                           join categoria in Db.GetTable<CategoriaDeFinanciamentoEntity>() on contrato.IdCategoria equals (int?)categoria.Id into categorias
                           from categoria in categorias.DefaultIfEmpty()
                           join moeda in Db.GetTable<MoedaEntity>() on contrato.IdMoeda equals (int?)moeda.Id into moedas
                           from moeda in moedas.DefaultIfEmpty()
                           join ano in Db.GetTable<AnoAgricolaEntity>() on contrato.IdAnoAgricola equals (int?)ano.Id into anos
                           from ano in anos.DefaultIfEmpty()
                           join unidade in Db.GetTable<UnidadeDeNegocioEntity>() on contrato.IdUnidadeDeNegocio equals (int?)unidade.Id into unidades
                           from unidade in unidades.DefaultIfEmpty()
                           join imovel in Db.GetTable<ImovelRuralEntity>() on contrato.IdImovelRural equals (int?)imovel.Id into imoveis
                           from imovel in imoveis.DefaultIfEmpty()
                           join conta in Db.GetTable<ContaAPagar>() on parcela.IdContaAPagar equals (int?)conta.Id into contas
                           from conta in contas.DefaultIfEmpty()
                           where (filtro.IsIncluirQualquerEmpresa || filtro.IdsEmpresas.Contains(contrato.IdEmpresa))
                                 && (filtro.IsIncluirQualquerFornecedor || filtro.IdsFornecedores.Contains(contrato.IdFornecedor))
                                 && (!periodo.ConsiderarDataInicial || parcela.DataVencimento >= periodo.DataInicial)
                                 && (!periodo.ConsiderarDataFinal || parcela.DataVencimento <= periodo.DataFinal)
                           orderby parcela.DataVencimento, contrato.Numero, parcela.NumeroParcela
                           select new RelatorioDeFinanciamentosDTO.ParcelaDTO
                           {
                               // Contract fields repeat on every instalment of that contract.
                               // ValorTotalDaContaAPagar is 0 when the instalment has no payable
                               // or its payable row is absent.
                               IdContrato = contrato.Id,
                               NumeroDoContrato = contrato.Numero,
                               DataDaContratacao = contrato.DataDaContratacao,
                               Objeto = contrato.Objeto,
                               Garantia = contrato.Garantia,
                               TipoDeRecurso = contrato.TipoDeRecurso,
                               NomeDaCategoria = categoria.Nome,
                               TaxaEfetivaDeJuros = contrato.TaxaEfetivaDeJuros,
                               ValorTomado = contrato.ValorTomado,
                               ValorTotalDoInvestimento = contrato.ValorTotalDoInvestimento,
                               IdEmpresa = contrato.IdEmpresa,
                               NomeDaEmpresa = empresa.Nome,
                               IdFornecedor = contrato.IdFornecedor,
                               NomeDoFornecedor = fornecedor.Nome,
                               CnpjDoFornecedor = fornecedor.Cnpj,
                               CpfDoFornecedor = fornecedor.Cpf,
                               IdMoeda = contrato.IdMoeda,
                               NomeDaMoeda = moeda.Nome,
                               TaxaDeCambioInicial = contrato.TaxaDeCambioInicial,
                               IdSituacaoDoCambio = contrato.IdSituacaoDoCambio,
                               IdAnoAgricola = contrato.IdAnoAgricola,
                               NomeDoAnoAgricola = ano.AnoFormatado,
                               IdUnidadeDeNegocio = contrato.IdUnidadeDeNegocio,
                               NomeDaUnidadeDeNegocio = unidade.Nome,
                               IdImovelRural = contrato.IdImovelRural,
                               NomeDoImovel = imovel.Nome,
                               MatriculaDoImovel = imovel.Matricula,
                               IdContaCredito = contrato.IdContaCredito,
                               NumeroParcela = parcela.NumeroParcela,
                               DataVencimento = parcela.DataVencimento,
                               ValorPrincipal = parcela.ValorPrincipal,
                               ValorDosJuros = parcela.ValorDosJuros,
                               ValorOutrosAcrescimosEDescontos = parcela.ValorOutrosAcrescimosEDescontos,
                               ValorPrincipalEmMoedaEstrangeira = parcela.ValorPrincipalEmMoedaEstrangeira,
                               ValorDosJurosEmMoedaEstrangeira = parcela.ValorDosJurosEmMoedaEstrangeira,
                               IdContaAPagar = parcela.IdContaAPagar,
                               ValorTotalDaContaAPagar = conta == null ? 0m : conta.ValorPrincipal
                           };

            // ToList runs the query once; the filter travels back with the rows.
            var relatorio = new RelatorioDeFinanciamentosDTO { Filtro = filtro, Parcelas = parcelas.ToList() };

            // Distinct keeps the IN list short when several instalments share one payable.
            // Instalments without a payable are skipped here and keep their unset payment fields.
            var idsContas = relatorio.Parcelas.Where(p => p.IdContaAPagar != null).Select(p => p.IdContaAPagar.Value).Distinct().ToList();
            // Fetches all the payments in one query instead of one per instalment; ToLookup then
            // groups them in memory by payable id.
            var pagamentos = Db.GetTable<PagamentoDeTituloEntity>().Where(p => idsContas.Contains(p.IdContaAPagar)).ToList().ToLookup(p => p.IdContaAPagar);
            foreach (var parcela in relatorio.Parcelas.Where(p => p.IdContaAPagar != null))
            {
                // A lookup returns an empty sequence for a key with no payments, so an unpaid
                // payable needs no special case.
                var daConta = pagamentos[parcela.IdContaAPagar.Value].ToList();
                // Instalments that share a payable each receive that payable's whole payment
                // total; payments of 100 and 50 give 150.
                parcela.ValorPago = daConta.Sum(p => p.ValorPago);
                // The Any guard keeps Max off an empty list and yields null there; payments on the
                // 5th and the 10th give the 10th.
                parcela.DataPagamento = daConta.Any() ? daConta.Max(p => p.DataPagamento) : (System.DateTime?)null;
            }

            return relatorio;
        }
    }
}
