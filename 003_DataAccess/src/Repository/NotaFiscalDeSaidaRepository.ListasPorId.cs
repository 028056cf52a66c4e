/*
 * Loads outgoing invoices by id together with their child records. It runs one query per child
 * kind, each filtered to the requested invoice ids, and groups the rows into lookups keyed by
 * invoice or item id. It then attaches those rows to each invoice in memory. Searching by a
 * referenced access key reuses the same loading path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.entity;
using Domain.interfaces;
using Domain.Vendas;
using DataAccess.Entity;
using System.Data.Linq;
using Domain;

namespace DataAccess.Repository
{
    public partial class NotaFiscalDeSaidaRepository : RepositoryBase, INotaFiscalDeSaidaRepository
    {
        /// <summary>
        /// Stays an IQueryable, so the filters applied in Lista and ListaNotasQueReferenciam become
        /// part of the database query.
        /// </summary>
        public IQueryable<NotaFiscalDeSaidaBO.NotaReferenciada> QueryNotasReferenciadas => from nota in Db.GetTable<NotaFiscalDeSaidaReferenciadaEntity>() 
                                                                                           select new NotaFiscalDeSaidaBO.NotaReferenciada { Id = nota.Id, IdNota = nota.IdNota, ChaveDeAcesso = nota.ChaveDeAcesso, TimeStamp = nota.TimeStamp  };

        public IQueryable<NotaFiscalDeSaidaBO.RetencaoBO> QueryRetencoes => from retencao in Db.GetTable<RetencaoEmNotaFiscalDeSaidaEntity>() 
                                                                            select new NotaFiscalDeSaidaBO.RetencaoBO { Id = retencao.Id, Valor = retencao.Valor, Percentagem = retencao.Percentagem, IdNota = retencao.IdNota, NomeDaRetencao = retencao.NomeDaRetencao, IdContaDebito = retencao.IdContaDebito, TimeStamp = retencao.TimeStamp };

        public List<NotaFiscalDeSaidaBO> Lista(IEnumerable<int> idsNotas)
        {
            // The returned list follows this order: by issue date, then by invoice number.
            // Repeated ids in idsNotas do not duplicate invoices, because each id is only tested
            // with Contains.
            var notas = QueryNotas.Where(n => idsNotas.Contains(n.Id)).OrderBy(n => n.DataDeEmissao).ThenBy(n => n.NumeroNotaFiscal).ToList();
            // Indexing a lookup with a missing key yields an empty sequence, so an invoice without
            // items receives an empty set rather than failing.
            var itensPorNota = QueryItens.Where(i => idsNotas.Contains(i.IdNota)).OrderBy(i => i.Id).ToLookup(i => i.IdNota);
            // Keyed by item id, not invoice id, because these rows are attached per item in the
            // inner loop.
            var lavouras = QueryLavourasDeOrigem.Where(l => idsNotas.Contains(l.IdNota)).OrderBy(l => l.Id).ToLookup(l => l.IdItemDeNota);
            var apropriacoes = QueryApropriacoesAContratos.Where(a => idsNotas.Contains(a.IdNota)).OrderBy(a => a.Id).ToLookup(a => a.IdItemDeNota);
            // Installments are attached in due-date order.
            var duplicatas = QueryDuplicatas.Where(d => idsNotas.Contains(d.IdNota)).OrderBy(d => d.DataVencimento).ToLookup(d => d.IdNota);
            var volumes = QueryVolumes.Where(v => idsNotas.Contains(v.IdNota)).OrderBy(v => v.Id).ToLookup(v => v.IdNota);
            var eventos = QueryEventos.Where(e => idsNotas.Contains(e.IdNota)).OrderBy(e => e.Id).ToLookup(e => e.IdNota);
            var notasReferenciadas = QueryNotasReferenciadas.Where(n => idsNotas.Contains(n.IdNota)).OrderBy(n => n.Id).ToLookup(n => n.IdNota);
            var retencoes = QueryRetencoes.Where(r => idsNotas.Contains(r.IdNota)).OrderBy(r => r.Id).ToLookup(r => r.IdNota);
            var fatGeradaPorNota = QueryFaturas.Where(f => idsNotas.Contains(f.IdNota)).ToLookup(f => f.IdNota);
            foreach (var nota in notas)
            {
                nota.AdicionaItens(itensPorNota[nota.Id]);
                nota.AdicionaDuplicatas(duplicatas[nota.Id]);
                nota.AdicionaVolumes(volumes[nota.Id]);
                nota.AdicionaEventos(eventos[nota.Id]);
                nota.AdicionaNotasReferenciadas(notasReferenciadas[nota.Id]);
                nota.AdicionaRetencoes(retencoes[nota.Id]);
                nota.IdsFaturas.AddRange(fatGeradaPorNota[nota.Id].Select(f => f.IdFatura));

                // Relies on AdicionaItens having already filled nota.Itens above.
                foreach (var item in nota.Itens)
                {
                    item.AdicionaLavourasDeOrigem(lavouras[item.Id]);
                    item.AdicionaApropriacoesAContratos(apropriacoes[item.Id]);
                }
            }

            // Runs only after all invoices are fully assembled.
            carregaIbsCbs(notas);

            return notas;
        }

        public List<NotaFiscalDeSaidaBO> ListaNotasQueReferenciam(string chaveDeAcesso)
        {
            // Distinct collapses repeats, for example invoice 7 referencing the same key twice
            // yields one 7. No match gives an empty list.
            List<int> ids = QueryNotasReferenciadas.Where(n => n.ChaveDeAcesso == chaveDeAcesso).Select(n => n.IdNota).Distinct().ToList();
            return Lista(ids);
        }
    }
}
