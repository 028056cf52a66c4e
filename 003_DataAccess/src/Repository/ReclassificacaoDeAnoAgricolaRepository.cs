/*
 * Changes the idAnoAgricola of documents and their accounting entries, and follows the links
 * between documents, stock movements and entries. The list methods go from movement ids to the
 * origin of each movement, from one origin and its ids to the movements, and from origins and ids
 * to the entries. ListaDocumentosInexistentes reports document ids with no row. The update methods
 * write idAnoAgricola with raw SQL on the context's connection and transaction, and throw when
 * fewer rows change than distinct ids were given. Every round trip goes through emLotes, which
 * splits the distinct ids into batches of at most TamanhoDoLote.
 */
using DataAccess.Entity;
using DataAccess.Repository;
using Domain.entity;
using Domain.interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Data.Linq;
using Constants;
using DataAccess.Context;

namespace DataAccess.Repository
{
    public class ReclassificacaoDeAnoAgricolaRepository : RepositoryBase, IReclassificacaoDeAnoAgricolaRepository
    {
        /// <summary>
        /// LINQ to SQL sends one parameter per id in a Contains, so batches of 2000 keep each query
        /// below SQL Server's limit of 2100 parameters per command.
        /// </summary>
        private const int TamanhoDoLote = 2000;

        /// <summary>
        /// Ids with no matching movement are left out of the result, so it can be shorter than the
        /// input.
        /// </summary>
        public List<(int Id, string Origem, int IdOrigem)> ListaOrigensDosMovimentosDeEstoque(IEnumerable<int> idsMovimentos)
        {
            var resultado = new List<(int Id, string Origem, int IdOrigem)>();

            foreach (var lote in emLotes(idsMovimentos))
            {
                var query = from m in Db.GetTable<MovimentoDeEstoque>()
                            where lote.Contains(m.Id)
                            select new { m.Id, m.Origem, m.IdOrigem };

                foreach (var item in query)
                {
                    resultado.Add((item.Id, item.Origem, item.IdOrigem));
                }
            }

            return resultado;
        }

        /// <summary>
        /// One origin id may have several movements, so it can appear more than once in the result;
        /// ids with none are left out.
        /// </summary>
        public List<(int Id, int IdOrigem)> ListaMovimentosDeEstoque(string origem, IEnumerable<int> idsOrigens)
        {
            var resultado = new List<(int Id, int IdOrigem)>();

            foreach (var lote in emLotes(idsOrigens))
            {
                var query = from m in Db.GetTable<MovimentoDeEstoque>()
                            where m.Origem == origem && lote.Contains(m.IdOrigem)
                            select new { m.Id, m.IdOrigem };

                foreach (var item in query)
                {
                    resultado.Add((item.Id, item.IdOrigem));
                }
            }

            return resultado;
        }

        public List<(int Id, int IdOrigem)> ListaLancamentos(IEnumerable<string> origens, IEnumerable<int> idsOrigens)
        {
            // Read into a list once, so every batch can turn the Contains into an IN list without
            // enumerating the caller's sequence again.
            var listaDeOrigens = origens.ToList();
            var resultado = new List<(int Id, int IdOrigem)>();

            foreach (var lote in emLotes(idsOrigens))
            {
                var query = from l in Db.GetTable<LancamentoContabilEntity>()
                            where listaDeOrigens.Contains(l.Origem) && lote.Contains(l.IdOrigem)
                            select new { l.Id, l.IdOrigem };

                foreach (var item in query)
                {
                    resultado.Add((item.Id, item.IdOrigem));
                }
            }

            return resultado;
        }

        public List<int> ListaDocumentosInexistentes(string documento, IEnumerable<int> idsDocumentos)
        {
            // Duplicates are removed so each missing id is reported only once.
            var ids = idsDocumentos.Distinct().ToList();

            // Each supported name maps to its entity type; an unknown name throws before any query
            // runs.
            switch (documento)
            {
                case "AbastecimentoDeCombustivel":
                    return listaInexistentes<AbastecimentoDeCombustivelEntity>(ids);
                case "Adiantamento":
                    return listaInexistentes<Adiantamento>(ids);
                case "ConhecimentoDeTransporte":
                    return listaInexistentes<ConhecimentoDeTransporteEntity>(ids);
                case "ContaAPagar":
                    return listaInexistentes<ContaAPagar>(ids);
                case "ContaAReceber":
                    return listaInexistentes<ContaAReceber>(ids);
                case "FolhaDePagamento":
                    return listaInexistentes<FolhaDePagamentoEntity>(ids);
                case "MovimentacaoFinanceira":
                    return listaInexistentes<MovimentacaoFinanceiraEntity>(ids);
                case "NotaFiscalDeSaida":
                    return listaInexistentes<NotaFiscalDeSaidaEntity>(ids);
                case "OrdemDeServico":
                    return listaInexistentes<OrdemDeServicoEntity>(ids);
                case "RequisicaoDeMaterial":
                    return listaInexistentes<RequisicaoDeMaterialEntity>(ids);
                case "TributoSobreFolha":
                    return listaInexistentes<TributoSobreFolhaEntity>(ids);
                default:
                    throw new Exception("Documento não suportado: " + documento + "!");
            }
        }

        public void AlteraAnoAgricola(string documento, IEnumerable<int> idsDocumentos, int idAnoAgricola)
        {
            // Distinct keeps the row count comparable: for [5, 5, 8] the update touches 2 rows and
            // ids.Count is 2, so nothing is thrown.
            var ids = idsDocumentos.Distinct().ToList();
            // Resolved before any update, so an unsupported document throws even when the id list
            // is empty.
            var tabela = tabelaDoDocumento();
            var alterados = executaUpdate(
                "update " + tabela + " set idAnoAgricola = @idAnoAgricola", ids, idAnoAgricola);

            // A total of -1 means a batch gave no row count, and the check is skipped. Otherwise
            // any shortfall throws, after the batches that ran have already changed their rows.
            if (alterados >= 0 && alterados != ids.Count)
            {
                throw new Exception(Constants.Constants.DocumentosComAnoAgricola.Descricao(documento) +
                                    ": um ou mais documentos não foram encontrados!");
            }

            // The table name is concatenated into the SQL text, so it comes only from this fixed
            // list of eleven names, the same names ListaDocumentosInexistentes accepts.
            string tabelaDoDocumento()
            {
                switch (documento)
                {
                    case "AbastecimentoDeCombustivel":
                        return "AbastecimentoDeCombustivel";
                    case "Adiantamento":
                        return "Adiantamento";
                    case "ConhecimentoDeTransporte":
                        return "ConhecimentoDeTransporte";
                    case "ContaAPagar":
                        return "ContaAPagar";
                    case "ContaAReceber":
                        return "ContaAReceber";
                    case "FolhaDePagamento":
                        return "FolhaDePagamento";
                    case "MovimentacaoFinanceira":
                        return "MovimentacaoFinanceira";
                    case "NotaFiscalDeSaida":
                        return "NotaFiscalDeSaida";
                    case "OrdemDeServico":
                        return "OrdemDeServico";
                    case "RequisicaoDeMaterial":
                        return "RequisicaoDeMaterial";
                    case "TributoSobreFolha":
                        return "TributoSobreFolha";
                    default:
                        throw new Exception("Documento não suportado: " + documento + "!");
                }
            }
        }

        public void AlteraAnoAgricolaDosLancamentos(IEnumerable<int> idsLancamentos, int idAnoAgricola)
        {
            var ids = idsLancamentos.Distinct().ToList();
            // Also sets dataEHoraAtualizacao to the database server's current time through
            // getdate().
            var alterados = executaUpdate(
                "update LancamentoContabil set idAnoAgricola = @idAnoAgricola, dataEHoraAtualizacao = getdate()",
                ids, idAnoAgricola);

            if (alterados >= 0 && alterados != ids.Count)
            {
                throw new Exception("Um ou mais lançamentos não foram encontrados!");
            }
        }

        /// <summary>
        /// Removes duplicates, then cuts the list into consecutive slices: 4500 ids give batches of
        /// 2000, 2000 and 500. An empty input gives no batch, so callers run no query and get an
        /// empty result or a count of 0.
        /// </summary>
        private IEnumerable<List<int>> emLotes(IEnumerable<int> ids)
        {
            var lista = ids.Distinct().ToList();
            for (var i = 0; i < lista.Count; i += TamanhoDoLote)
            {
                yield return lista.GetRange(i, Math.Min(TamanhoDoLote, lista.Count - i));
            }
        }

        private List<int> listaInexistentes<T>(List<int> ids)
            where T : BasicEntity
        {
            // Gathers the ids found across all batches; a HashSet keeps each membership test in
            // the final filter cheap.
            var existentes = new HashSet<int>();
            foreach (var lote in emLotes(ids))
            {
                var naLista = Db.GetTable<T>().Where(e => lote.Contains(e.Id)).Select(e => e.Id);
                existentes.UnionWith(naLista);
            }
            return ids.Where(id => !existentes.Contains(id)).ToList();
        }

        private int executaUpdate(string update, List<int> ids, int idAnoAgricola)
        {
            var alterados = 0;
            foreach (var lote in emLotes(ids))
            {
                // Raw commands bypass the context's change tracking, so they run on its connection
                // and join its current transaction, and commit or roll back with it.
                var command = Db.Connection.CreateCommand();
                command.Transaction = Db.Transaction;
                // The integer ids are joined into the IN list, so batch [3, 7, 9] gives "where id
                // in (3,7,9)"; only the year is passed as a parameter.
                command.CommandText = update + " where id in (" + string.Join(",", lote) + ")";
                command.AddParameter("@idAnoAgricola", idAnoAgricola);

                var resultado = command.ExecuteNonQuery();
                // ExecuteNonQuery returns -1 when no row count is available. The loop then stops
                // without running the remaining batches and returns -1, so callers skip their
                // count check.
                if (resultado < 0)
                {
                    return -1;
                }
                alterados += resultado;
            }

            return alterados;
        }
    }
}
