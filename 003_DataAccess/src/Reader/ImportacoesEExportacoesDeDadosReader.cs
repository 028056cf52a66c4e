/*
 * Import and export records share one tree shape and one list shape. The trees come from distinct
 * (type, year, month) keys read from the database and nested in memory by arvore. The lists and
 * single reads go through importacoes and exportacoes, which join the user's name and load the
 * file content only when asked. ListaPagamentos and ListaRecebimentos read paid and received
 * amounts over a range of whole days and return plain tuples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// The registries of data imports and exports: trees by type, year and month, lists and one
    /// file with its content; and the payments and receipts an export writes.
    /// </summary>
    public class ImportacoesEExportacoesDeDadosReader : BasicReader
    {
        public ArvoreDeImportacoesDeDadosDTO ListaArvoreDeImportacoes()
        {
            // Distinct runs in the database, so each key arrives once. The conversion to Tuple
            // happens in memory after ToList.
            return new ArvoreDeImportacoesDeDadosDTO
            {
                Tipos = arvore(Db.GetTable<ImportacaoDeDadosEntity>().Select(i => new { i.Tipo, i.Ano, i.Mes }).Distinct().ToList()
                                 .Select(i => Tuple.Create(i.Tipo, i.Ano, i.Mes)))
            };
        }

        public ArvoreDeExportacoesDeDadosDTO ListaArvoreDeExportacoes()
        {
            // The export tree reuses the import tree's node types built by arvore.
            return new ArvoreDeExportacoesDeDadosDTO
            {
                Tipos = arvore(Db.GetTable<ExportacaoDeDadosEntity>().Select(e => new { e.Tipo, e.Ano, e.Mes }).Distinct().ToList()
                                 .Select(e => Tuple.Create(e.Tipo, e.Ano, e.Mes)))
            };
        }

        /// <summary>
        /// Groups the keys by type, then by year, both in ascending order. Each year holds its
        /// sorted months. For example, keys (A, Y1, 5), (A, Y1, 2) and (A, Y2, 1) with Y1 &lt; Y2
        /// give type A with year Y1 holding [2, 5] and year Y2 holding [1]. No month repeats
        /// because the keys arrive distinct.
        /// </summary>
        private static List<ArvoreDeImportacoesDeDadosDTO.NodeTipo> arvore(IEnumerable<Tuple<string, int, int>> chaves)
        {
            return chaves.GroupBy(c => c.Item1).OrderBy(t => t.Key)
                         .Select(t => new ArvoreDeImportacoesDeDadosDTO.NodeTipo
                         {
                             Tipo = t.Key,
                             Anos = t.GroupBy(c => c.Item2).OrderBy(a => a.Key)
                                     .Select(a => new ArvoreDeImportacoesDeDadosDTO.NodeAno { Ano = a.Key, Meses = a.Select(c => c.Item3).OrderBy(m => m).ToList() })
                                     .ToList()
                         }).ToList();
        }

        /// <summary>
        /// Without their content; ConsultaImportacao gives it.
        /// </summary>
        public ImportacoesDeDadosDTO ListaImportacoes(string tipo, int ano, int mes)
        {
            // Passing false leaves Conteudo null in every listed record.
            return new ImportacoesDeDadosDTO
            {
                Importacoes = importacoes(i => i.Tipo == tipo && i.Ano == ano && i.Mes == mes, false)
            };
        }

        public ImportacaoDeDadosDTO ConsultaImportacao(int idImportacao)
        {
            // FirstOrDefault returns null when no import has this id. With true, the file content
            // is loaded.
            return importacoes(i => i.Id == idImportacao, true).FirstOrDefault();
        }

        private List<ImportacaoDeDadosDTO> importacoes(System.Linq.Expressions.Expression<Func<ImportacaoDeDadosEntity, bool>> filtro, bool comConteudo)
        {
            // The filter is an expression, so it runs in the database. The left join keeps records
            // whose user row is absent, with a null user name. Results are ordered by DataEHora.
            return (from i in Db.GetTable<ImportacaoDeDadosEntity>().Cast<ImportacaoDeDadosEntity>().Where(filtro)
                    join u in Db.GetTable<UsuarioEntity>() on i.IdUsuario equals u.Id into usuarios
                    from u in usuarios.DefaultIfEmpty()
                    orderby i.DataEHora
                    select new ImportacaoDeDadosDTO
                    {
                        Id = i.Id,
                        Tipo = i.Tipo,
                        Ano = i.Ano,
                        Mes = i.Mes,
                        NomeDoArquivo = i.NomeDoArquivo,
                        Conteudo = comConteudo ? i.Conteudo : null,
                        DataEHora = i.DataEHora,
                        NomeDoUsuario = u == null ? null : u.Nome
                    }).ToList();
        }

        /// <summary>
        /// Those of the business unit only when one is given (not 0). Without their content.
        /// </summary>
        public ExportacoesDeDadosDTO ListaExportacoes(string tipo, int ano, int mes, int idUnidadeDeNegocio)
        {
            return new ExportacoesDeDadosDTO
            {
                Exportacoes = exportacoes(e => e.Tipo == tipo && e.Ano == ano && e.Mes == mes && (idUnidadeDeNegocio == 0 || e.IdUnidadeDeNegocio == idUnidadeDeNegocio), false)
            };
        }

        public ExportacaoDeDadosDTO ConsultaExportacao(int idExportacao)
        {
            // FirstOrDefault returns null when no export has this id. Only this read loads the
            // content.
            return exportacoes(e => e.Id == idExportacao, true).FirstOrDefault();
        }

        private List<ExportacaoDeDadosDTO> exportacoes(System.Linq.Expressions.Expression<Func<ExportacaoDeDadosEntity, bool>> filtro, bool comConteudo)
        {
            // Same shape as importacoes: the filter runs in the database, the user join is a left
            // join, and content is read only on request.
            return (from e in Db.GetTable<ExportacaoDeDadosEntity>().Cast<ExportacaoDeDadosEntity>().Where(filtro)
                    join u in Db.GetTable<UsuarioEntity>() on e.IdUsuario equals u.Id into usuarios
                    from u in usuarios.DefaultIfEmpty()
                    orderby e.DataEHora
                    select new ExportacaoDeDadosDTO
                    {
                        Id = e.Id,
                        Tipo = e.Tipo,
                        Ano = e.Ano,
                        Mes = e.Mes,
                        IdUnidadeDeNegocio = e.IdUnidadeDeNegocio,
                        NomeDoArquivo = e.NomeDoArquivo,
                        Conteudo = comConteudo ? e.Conteudo : null,
                        DataEHora = e.DataEHora,
                        NomeDoUsuario = u == null ? null : u.Nome
                    }).ToList();
        }

        /// <summary>
        /// The payments of payables of the period: payable id, payment date, amount paid. The
        /// payable table has no business unit, so the unit does not filter them.
        /// </summary>
        public List<Tuple<int, DateTime, decimal>> ListaPagamentos(DateTime dataInicial, DateTime dataFinal)
        {
            // The end moves to the start of the day after dataFinal, and the range is half-open. A
            // payment at any time on dataFinal is included. Equal dates give one full day, and a
            // dataFinal before dataInicial gives an empty list.
            DateTime inicio = dataInicial.Date, fim = dataFinal.Date.AddDays(1);
            return Db.GetTable<PagamentoDeTituloEntity>()
                     .Where(p => p.DataPagamento >= inicio && p.DataPagamento < fim)
                     .OrderBy(p => p.DataPagamento).ThenBy(p => p.Id)
                     .Select(p => new { p.IdContaAPagar, p.DataPagamento, p.ValorPago }).ToList()
                     .Select(p => Tuple.Create(p.IdContaAPagar, p.DataPagamento, p.ValorPago)).ToList();
        }

        /// <summary>
        /// The receipts of receivables of the period (of the business unit when given): receivable
        /// id, receipt date, amount received.
        /// </summary>
        public List<Tuple<int, DateTime, decimal>> ListaRecebimentos(DateTime dataInicial, DateTime dataFinal, int? idUnidadeDeNegocio)
        {
            // Uses the same half-open range of whole days as ListaPagamentos.
            DateTime inicio = dataInicial.Date, fim = dataFinal.Date.AddDays(1);
            // The inner join to the receivable is what reaches the business unit, and it drops
            // receipts whose receivable row is absent. A null unit lists the receipts of every
            // unit.
            return (from r in Db.GetTable<RecebimentoDeTituloEntity>()
                    join c in Db.GetTable<Domain.entity.ContaAReceber>() on r.IdContaAReceber equals c.Id
                    where r.DataRecebimento >= inicio && r.DataRecebimento < fim
                          && (idUnidadeDeNegocio == null || c.IdUnidadeDeNegocio == idUnidadeDeNegocio)
                    orderby r.DataRecebimento, r.Id
                    select new { r.IdContaAReceber, r.DataRecebimento, r.ValorRecebido }).ToList()
                   .Select(r => Tuple.Create(r.IdContaAReceber, r.DataRecebimento, r.ValorRecebido)).ToList();
        }
    }
}
