/*
 * Both queries return the same row shape, one row for each movement and matching invoice, so
 * callers can treat entries and exits alike. A movement that matches no invoice appears in
 * neither, and one that matches several appears once for each. Natures other than ENTRADA and
 * SAIDA appear in neither query.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// The invoices behind the herd movements: of the movement's company, numbered as its
    /// document; the supplier's invoices for the entries, the outgoing ones for the exits.
    /// </summary>
    public partial class MovimentosDeRebanhoReader
    {
        /// <summary>
        /// The join is on company only, and the number is compared afterwards: the supplier invoice
        /// number is turned to text to meet the movement's document number. Invoices from different
        /// suppliers with the same number all match, and the series is not compared.
        /// </summary>
        private IQueryable<MovimentosDeRebanhoDTO.NotaFiscalVinculada> QueryNotasDeFornecedoresVinculadas =>
            from movimento in Db.GetTable<MovimentoDeRebanhoEntity>()
            join nota in Db.GetTable<NotaFiscalDeFornecedorEntity>() on movimento.IdEmpresa equals nota.IdEmpresa
            join fornecedor in Db.GetTable<ClienteFornecedorEntity>() on nota.IdFornecedor equals fornecedor.Id
            where movimento.Natureza == "ENTRADA" && movimento.NumeroDocumento == nota.NumeroNotaFiscal.ToString()
            select new MovimentosDeRebanhoDTO.NotaFiscalVinculada
            {
                IdMovimento = movimento.Id,
                IdEmpresa = movimento.IdEmpresa,
                IdLocal = movimento.IdLocal,
                Data = movimento.Data,
                IdEmpresaGTA = movimento.IdEmpresaGTA,
                IdNota = nota.Id,
                NumeroNotaFiscal = nota.NumeroNotaFiscal.ToString(),
                SerieNotaFiscal = nota.SerieNotaFiscal,
                NomeDoClienteFornecedor = fornecedor.Nome,
                ValorLiquido = nota.ValorLiquido
            };

        /// <summary>
        /// Here company and number form a single composite join key. The series plays no part, and
        /// the client comes from the invoice's IdCliente.
        /// </summary>
        private IQueryable<MovimentosDeRebanhoDTO.NotaFiscalVinculada> QueryNotasDeSaidaVinculadas =>
            from movimento in Db.GetTable<MovimentoDeRebanhoEntity>()
            join nota in Db.GetTable<NotaFiscalDeSaidaEntity>() on new { movimento.IdEmpresa, Numero = movimento.NumeroDocumento } equals new { nota.IdEmpresa, Numero = nota.NumeroNotaFiscal }
            join cliente in Db.GetTable<ClienteFornecedorEntity>() on nota.IdCliente equals cliente.Id
            where movimento.Natureza == "SAIDA"
            select new MovimentosDeRebanhoDTO.NotaFiscalVinculada
            {
                IdMovimento = movimento.Id,
                IdEmpresa = movimento.IdEmpresa,
                IdLocal = movimento.IdLocal,
                Data = movimento.Data,
                IdEmpresaGTA = movimento.IdEmpresaGTA,
                IdNota = nota.Id,
                NumeroNotaFiscal = nota.NumeroNotaFiscal,
                SerieNotaFiscal = nota.SerieNotaFiscal,
                NomeDoClienteFornecedor = cliente.Nome,
                ValorLiquido = nota.ValorLiquido
            };
    }
}
