/*
 * Loads outbound invoices (NotaFiscalDeSaidaBO) either by a set of access keys or by state
 * registration, emission-date range and status set, and fills their child collections. Both
 * overloads follow the same order: fetch the invoices, run one query per child type grouped in
 * memory into lookups, attach children to each invoice, then attach item-level children, and
 * finally call carregaIbsCbs on the whole list. An invoice with no rows of a given child type gets
 * an empty group, because a lookup returns an empty sequence for a missing key.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    public partial class NotaFiscalDeSaidaRepository : RepositoryBase, INotaFiscalDeSaidaRepository
    {
        public List<NotaFiscalDeSaidaBO> Lista(IEnumerable<string> chavesDeAcesso)
        {
            // Filters rows by ChaveDeAcesso, so repeating a key in the input does not repeat an
            // invoice; an empty key set returns an empty list.
            var nfes = QueryNotas.Where(n => chavesDeAcesso.Contains(n.ChaveDeAcesso)).ToList();
            // Child queries filter on this in-memory id list rather than repeating the key filter.
            var idsNotas = nfes.Select(n => n.Id).ToList();
            var itens = QueryItens.Where(i => idsNotas.Contains(i.IdNota)).OrderBy(i => i.Id).ToLookup(i => i.IdNota);
            // Filtered by invoice id but grouped by IdItemDeNota, because these rows are attached
            // to items rather than to invoices.
            var lavourasDeOrigem = QueryLavourasDeOrigem.Where(l => idsNotas.Contains(l.IdNota)).OrderBy(l => l.Id).ToLookup(l => l.IdItemDeNota);
            var apropriacoesAContratos = QueryApropriacoesAContratos.Where(a => idsNotas.Contains(a.IdNota)).OrderBy(a => a.Id).ToLookup(a => a.IdItemDeNota);
            // Duplicatas are ordered by due date while the other children use Id; ToLookup keeps
            // that order inside each group. Faturas below are not ordered.
            var duplicatas = QueryDuplicatas.Where(d => idsNotas.Contains(d.IdNota)).OrderBy(d => d.DataVencimento).ToLookup(d => d.IdNota);
            var volumes = QueryVolumes.Where(v => idsNotas.Contains(v.IdNota)).OrderBy(v => v.Id).ToLookup(v => v.IdNota);
            var eventos = QueryEventos.Where(e => idsNotas.Contains(e.IdNota)).OrderBy(e => e.Id).ToLookup(e => e.IdNota);
            var notasReferenciadas = QueryNotasReferenciadas.Where(n => idsNotas.Contains(n.IdNota)).OrderBy(n => n.Id).ToLookup(n => n.IdNota);
            var retencoes = QueryRetencoes.Where(r => idsNotas.Contains(r.IdNota)).OrderBy(r => r.Id).ToLookup(r => r.IdNota);
            var faturas = QueryFaturas.Where(f => idsNotas.Contains(f.IdNota)).ToLookup(f => f.IdNota);

            foreach (var nfe in nfes)
            {
                nfe.AdicionaItens(itens[nfe.Id]);
                nfe.AdicionaDuplicatas(duplicatas[nfe.Id]);
                nfe.AdicionaVolumes(volumes[nfe.Id]);
                nfe.AdicionaEventos(eventos[nfe.Id]);
                nfe.AdicionaNotasReferenciadas(notasReferenciadas[nfe.Id]);
                nfe.AdicionaRetencoes(retencoes[nfe.Id]);
                // Only the fatura ids are kept, appended to whatever IdsFaturas already holds.
                nfe.IdsFaturas.AddRange(faturas[nfe.Id].Select(f => f.IdFatura));
                // This loop must run after AdicionaItens, since it walks the items that call just
                // attached.
                foreach (var item in nfe.Itens)
                {
                    item.AdicionaLavourasDeOrigem(lavourasDeOrigem[item.Id]);
                    item.AdicionaApropriacoesAContratos(apropriacoesAContratos[item.Id]);
                }
            }
            // Runs only after every child collection is in place, on the full list.
            carregaIbsCbs(nfes);
            return nfes;
        }

        public List<NotaFiscalDeSaidaBO> Lista(int idInscricaoEstadual, DateTime dataDeEmissaoInicial, DateTime dataDeEmissaoFinal, IEnumerable<string> situacoesNFes)
        {
            // Comparing DataDeEmissao.Date ignores time of day, so a note issued at any hour on
            // the final day passes; a time part on dataDeEmissaoInicial would instead exclude
            // notes from that first day.
            var queryNotas = QueryNotas.Where(nota => nota.IdInscricaoEstadual == idInscricaoEstadual
                                                    && nota.DataDeEmissao.Date >= dataDeEmissaoInicial
                                                    && nota.DataDeEmissao.Date <= dataDeEmissaoFinal
                                                    && situacoesNFes.Contains(nota.SituacaoNFe));
            // The filter stays a query so each join below reapplies it instead of using an id
            // list.
            var nfes   = queryNotas.ToList();

            // Items, lavouras, duplicatas and volumes are not ordered here, so their group order
            // is whatever the query returns.
            var itens                   = queryNotas.Join(QueryItens, nota => nota.Id, item => item.IdNota, (nota, item) => item).ToLookup(i => i.IdNota);
            var lavourasDeOrigem        = queryNotas.Join(QueryLavourasDeOrigem, nota => nota.Id, lavoura => lavoura.IdNota, (nota, lavoura) => lavoura).ToLookup(l => l.IdItemDeNota);
            var apropriacoesAContratos  = queryNotas.Join(QueryApropriacoesAContratos, nota => nota.Id, apropriacao => apropriacao.IdNota, (nota, apropriacao) => apropriacao).OrderBy(a=>a.Id).ToLookup(a => a.IdItemDeNota);
            var duplicatas              = queryNotas.Join(QueryDuplicatas, nota => nota.Id, duplicata => duplicata.IdNota, (nota, duplicata) => duplicata).ToLookup(d => d.IdNota);
            var volumes                 = queryNotas.Join(QueryVolumes, nota => nota.Id, volume => volume.IdNota, (nota, volume) => volume).ToLookup(v => v.IdNota);
            var eventos                 = queryNotas.Join(QueryEventos, nota => nota.Id, evento => evento.IdNota, (nota, evento) => evento).OrderBy(v => v.Id).ToLookup(v => v.IdNota);
            var notasReferenciadas      = queryNotas.Join(QueryNotasReferenciadas, nota => nota.Id, notaReferencia => notaReferencia.IdNota, (nota, notaReferencia) => notaReferencia).OrderBy(v => v.Id).ToLookup(v => v.IdNota);
            var retencoes               = queryNotas.Join(QueryRetencoes, nota => nota.Id, retencao => retencao.IdNota, (nota, retencao) => retencao).OrderBy(r => r.Id).ToLookup(r => r.IdNota);
            // Faturas are matched on their own registration, date and status fields rather than
            // joined to queryNotas, then grouped by IdNota.
            var faturas                 = QueryFaturas.Where(fatura => fatura.IdInscricaoEstadual == idInscricaoEstadual && fatura.DataDeEmissao.Date >= dataDeEmissaoInicial && fatura.DataDeEmissao.Date <= dataDeEmissaoFinal && situacoesNFes.Contains(fatura.SituacaoNFe)).ToLookup(f => f.IdNota);

            foreach (var nfe in nfes)
            {
                nfe.AdicionaItens(itens[nfe.Id]);
                nfe.AdicionaDuplicatas(duplicatas[nfe.Id]);
                nfe.AdicionaVolumes(volumes[nfe.Id]);
                nfe.AdicionaEventos(eventos[nfe.Id]);
                nfe.AdicionaNotasReferenciadas(notasReferenciadas[nfe.Id]);
                nfe.AdicionaRetencoes(retencoes[nfe.Id]);
                nfe.IdsFaturas.AddRange(faturas[nfe.Id].Select(f=>f.IdFatura).ToList());
                foreach (var item in nfe.Itens)
                {
                    item.AdicionaLavourasDeOrigem(lavourasDeOrigem[item.Id]);
                    // Same per-item attachment as the key-based overload; item ids index lookups
                    // keyed by IdItemDeNota.
                    item.AdicionaApropriacoesAContratos(apropriacoesAContratos[item.Id]);
                }
            }

            // Called after all children are attached, matching the other overload.
            carregaIbsCbs(nfes);
            return nfes;
        }
    }
}
