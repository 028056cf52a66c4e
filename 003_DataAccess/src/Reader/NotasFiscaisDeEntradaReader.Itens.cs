/*
 * Builds the flat set of rows this reader works from. One query joins the header, the supplier and
 * the items, and the database computes the financial balance of each invoice.
 */
using System.Linq;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    public partial class NotasFiscaisDeEntradaReader
    {
        /// <summary>
        /// One row per item of each supplier invoice (one row with no item data for an invoice
        /// without items): the header, the item's storage location and purchase order, and the
        /// value already integrated into payables (payables and advance write-offs).
        /// </summary>
        private IQueryable<ItemDeNota> QueryItens
        {
            get
            {
                // The supplier join is inner, so an invoice whose supplier row is missing is
                // absent altogether. The integrated value is a subquery over every integration row
                // of the invoice, of any type. The cast to decimal? makes an empty sum null, which
                // ?? then turns into 0.
                return from nota in Db.GetTable<NotaFiscalDeFornecedorEntity>()
                       join fornecedor in Db.GetTable<ClienteFornecedorEntity>() on nota.IdFornecedor equals fornecedor.Id
                       join item in Db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>() on nota.Id equals item.IdNota into itens
                       from item in itens.DefaultIfEmpty()
                       let valorIntegrado = Db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>().Where(i => i.IdNotaFiscal == nota.Id).Sum(i => (decimal?)i.Valor) ?? 0m
                       select new ItemDeNota
                       {
                           // valorIntegrado belongs to the invoice and repeats on each of its item
                           // rows, so summing it across rows counts it once per item. For a net
                           // value of 1000 with integrations of 300 and 200, ValorContasAPagar is
                           // 500 and SaldoAIntegrarComFinanceiro is 500. For an invoice without
                           // items, the item fields come back null in the translated query and
                           // IdOrdemDeCompra becomes 0.
                           IdNota = nota.Id,
                           IdEmpresa = nota.IdEmpresa,
                           IdFornecedor = nota.IdFornecedor,
                           DataDeEmissao = nota.DataDeEmissao,
                           DataDeEntrada = nota.DataDeEntrada,
                           DataDeVencimento = nota.DataDeVencimento,
                           NumeroNotaFiscal = nota.NumeroNotaFiscal,
                           SerieNotaFiscal = nota.SerieNotaFiscal,
                           ValorBruto = nota.ValorTotalDosProdutos,
                           ValorLiquido = nota.ValorLiquido,
                           IdLocalDeArmazenagem = item.IdLocalDeArmazenagem,
                           ValorContasAPagar = valorIntegrado,
                           SaldoAIntegrarComFinanceiro = nota.ValorLiquido - valorIntegrado,
                           Tag1 = nota.Tag1,
                           IdOrdemDeCompra = item.IdOrdemDeCompra ?? 0,
                           NumeroDoPedido = item.NumeroDoPedido,
                           IdTipoDeEntrada = nota.IdTipoDeEntrada,
                           IdCliente = item.IdCliente,
                           IdInscricaoEstadual = nota.IdInscricaoEstadual,
                           CodigoDocumentoFiscalIcms = nota.CodigoDocumentoFiscalIcms,
                           ModalidadeFrete = nota.ModalidadeFrete,
                           ChaveDeAcesso = nota.ChaveDeAcesso,
                           IdUnidadeDeNegocio = nota.IdUnidadeDeNegocio,
                           IdNotaMae = nota.IdNotaMae,
                           SituacaoDeCompraSemOrdem = nota.SituacaoDeCompraSemOrdem
                       };
            }
        }
    }
}
