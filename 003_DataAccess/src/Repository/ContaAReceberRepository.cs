/*
 * Maps receivable rows to ContaAReceberBO through one shared projection, and the read methods
 * Consulta, Lista and ListaContasDaOrigem then fill ValorRecebido with a single grouped query over
 * the receipt rows of all returned ids. The write methods only queue work on the shared Db
 * context: Salva either queues an insert or copies fields onto a loaded row, and Exclui queues
 * deletes after checking for receipts. None of these methods submits the context, so nothing
 * reaches the database until the caller submits it. Both Salva paths copy the same fields through
 * adapta.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.entity;
using Domain.Financeiro;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Receivables with the amount received on each. A receivable with receipts is not deleted.
    /// </summary>
    public class ContaAReceberRepository : RepositoryBase, IContaAReceberRepository
    {
        /// <summary>
        /// Each access builds a new deferred query, so the Where and OrderBy that callers add are
        /// translated into the same SQL, and the projection runs only when the result is
        /// enumerated. ValorRecebido is not set here; preencheValorRecebido fills it afterwards.
        /// </summary>
        private IQueryable<ContaAReceberBO> QueryContas
        {
            get
            {
                return from conta in Db.GetTable<ContaAReceber>().Cast<ContaAReceber>()
                       select new ContaAReceberBO
                       {
                           Id = conta.Id,
                           TimeStamp = conta.TimeStamp,
                           IdEmpresa = conta.IdEmpresa,
                           IdCliente = conta.IdCliente,
                           IdAnoAgricola = conta.IdAnoAgricola,
                           IdUnidadeDeNegocio = conta.IdUnidadeDeNegocio,
                           IdMoeda = conta.IdMoeda,
                           IdNotaFiscal = conta.IdNotaFiscal,
                           IdPrevisao = conta.IdPrevisao,
                           IdBoleto = conta.IdBoleto,
                           Origem = conta.Origem,
                           IdOrigem = conta.IdOrigem,
                           Tipo = conta.Tipo,
                           Situacao = conta.Situacao,
                           NumeroDocumento = conta.NumeroDocumento,
                           NumeroParcela = conta.NumeroParcela,
                           DataEmissao = conta.DataEmissao,
                           DataVencimento = conta.DataVencimento,
                           DataFluxoDeCaixa = conta.DataFluxoDeCaixa,
                           ValorPrincipal = conta.ValorPrincipal,
                           ValorDasRetencoes = conta.ValorDasRetencoes,
                           ValorDeOutrosAcrescimosAReceber = conta.ValorDeOutrosAcrescimosAReceber,
                           ValorDosDescontosAAplicar = conta.ValorDosDescontosAAplicar,
                           Observacoes = conta.Observacoes
                       };
            }
        }

        /// <summary>
        /// Returns null when no receivable has this id.
        /// </summary>
        public ContaAReceberBO Consulta(int idConta)
        {
            // FirstOrDefault gives null when no row matches. A found receivable is wrapped in a
            // one-element list so that it can reuse the batched filler.
            var conta = QueryContas.Where(c => c.Id == idConta).FirstOrDefault();
            if (conta != null)
                preencheValorRecebido(new List<ContaAReceberBO> { conta });
            return conta;
        }

        /// <summary>
        /// The receivables of these ids that exist, by id.
        /// </summary>
        public List<ContaAReceberBO> Lista(IEnumerable<int> idsContas)
        {
            // Distinct removes repeated ids from the IN list. An empty input returns an empty list
            // without querying the database.
            var ids = idsContas.Distinct().ToList();
            if (!ids.Any())
                return new List<ContaAReceberBO>();
            // Ids with no row are simply absent, so the result can be shorter than the input. The
            // result is ordered by id, not by the order in which the ids were given.
            var contas = QueryContas.Where(c => ids.Contains(c.Id)).OrderBy(c => c.Id).ToList();
            preencheValorRecebido(contas);
            return contas;
        }

        /// <summary>
        /// The receivables of one origin record (e.g. the instalments of a fatura), by instalment.
        /// </summary>
        public List<ContaAReceberBO> ListaContasDaOrigem(string origem, int idOrigem)
        {
            // Receivables with the same NumeroParcela are ordered by Id, which keeps their order
            // stable.
            var contas = QueryContas.Where(c => c.Origem == origem && c.IdOrigem == idOrigem).OrderBy(c => c.NumeroParcela).ThenBy(c => c.Id).ToList();
            preencheValorRecebido(contas);
            return contas;
        }

        /// <summary>
        /// Sums the receipts in the database, grouped by receivable, and keys the totals by
        /// receivable id; it then sets ValorRecebido on the given objects in place. For example,
        /// receipts of 100 and 50 on receivable 7 and none on receivable 8 give 7 → 150 and 8 → 0.
        /// </summary>
        private void preencheValorRecebido(List<ContaAReceberBO> contas)
        {
            // An empty list issues no query.
            if (!contas.Any())
                return;

            var ids = contas.Select(c => c.Id).ToList();
            var recebido = Db.GetTable<RecebimentoDeTituloEntity>().Cast<RecebimentoDeTituloEntity>()
                             .Where(r => ids.Contains(r.IdContaAReceber))
                             .GroupBy(r => r.IdContaAReceber)
                             .Select(g => new { IdContaAReceber = g.Key, Valor = g.Sum(r => r.ValorRecebido) })
                             .ToDictionary(r => r.IdContaAReceber, r => r.Valor);

            // A receivable with no receipt rows has no entry in the dictionary and gets 0.
            foreach (var conta in contas)
                conta.ValorRecebido = recebido.TryGetValue(conta.Id, out var valor) ? valor : 0;
        }

        /// <summary>
        /// The receipt check covers every id before any delete is queued, so a batch that contains
        /// any receivable with receipts queues nothing. The message names only the smallest such
        /// id; if ids 3 and 9 both have receipts, it reports 3. Ids with no row are ignored, and
        /// DeleteAllOnSubmit only queues the deletes.
        /// </summary>
        public void Exclui(IEnumerable<int> idsContas)
        {
            var ids = idsContas.Distinct().ToList();
            if (!ids.Any())
                return;

            var comRecebimentos = Db.GetTable<RecebimentoDeTituloEntity>().Cast<RecebimentoDeTituloEntity>()
                                    .Where(r => ids.Contains(r.IdContaAReceber))
                                    .Select(r => r.IdContaAReceber).Distinct().ToList();
            if (comRecebimentos.Any())
                throw new Exception($"Conta a receber {comRecebimentos.Min()} possui recebimentos e não pode ser excluída!");

            var entities = Db.GetTable<ContaAReceber>().Cast<ContaAReceber>().Where(c => ids.Contains(c.Id)).ToList();
            Db.GetTable<ContaAReceber>().DeleteAllOnSubmit(entities);
        }

        /// <summary>
        /// Deletes by id, so the deduplication and the receipt check of the id overload apply here
        /// too.
        /// </summary>
        public void Exclui(IEnumerable<ContaAReceberBO> contas)
        {
            Exclui(contas.Select(c => c.Id));
        }

        /// <summary>
        /// A new receivable (Id 0) is inserted and gets its id at submit; an existing one is
        /// updated against the row version it was read with.
        /// </summary>
        public void Salva(ContaAReceberBO conta)
        {
            ContaAReceber entity;
            // Id 0 marks a receivable that has not been stored yet, so it takes the insert path.
            if (conta.Id == 0)
            {
                entity = new ContaAReceber();
                adapta(conta, entity);
                // The business object's handler listens to the entity, so it can observe the
                // entity's later changes, such as values set when the queued insert is submitted.
                entity.PropertyChanged += conta.EntityChanged;
                Db.GetTable<ContaAReceber>().InsertOnSubmit(entity);
                return;
            }

            // The update path loads the row the context tracks, so the fields adapta writes onto
            // it are saved at the next submit. A missing row throws before any field is changed.
            entity = Db.GetTable<ContaAReceber>().Cast<ContaAReceber>().Where(c => c.Id == conta.Id).FirstOrDefault();
            if (entity == null)
                throw new Exception($"Conta a receber {conta.Id} não encontrada!");

            Copia(conta.TimeStamp, entity.TimeStamp);
            adapta(conta, entity);
            entity.PropertyChanged += conta.EntityChanged;
        }

        /// <summary>
        /// Saves the items one at a time, in order. If one of them throws, the items before it stay
        /// queued on the context.
        /// </summary>
        public void Salva(IEnumerable<ContaAReceberBO> contas)
        {
            foreach (var conta in contas)
                Salva(conta);
        }

        /// <summary>
        /// Copies the editable fields from the business object onto the entity. It does not set Id
        /// or TimeStamp; Salva handles those separately on each path.
        /// </summary>
        private void adapta(ContaAReceberBO conta, ContaAReceber entity)
        {
            entity.IdEmpresa = conta.IdEmpresa;
            entity.IdCliente = conta.IdCliente;
            entity.IdAnoAgricola = conta.IdAnoAgricola;
            entity.IdUnidadeDeNegocio = conta.IdUnidadeDeNegocio;
            entity.IdMoeda = conta.IdMoeda;
            entity.IdNotaFiscal = conta.IdNotaFiscal;
            entity.IdPrevisao = conta.IdPrevisao;
            entity.IdBoleto = conta.IdBoleto;
            entity.Origem = conta.Origem;
            entity.IdOrigem = conta.IdOrigem;
            entity.Tipo = conta.Tipo;
            entity.Situacao = conta.Situacao;
            entity.NumeroDocumento = conta.NumeroDocumento;
            entity.NumeroParcela = conta.NumeroParcela;
            entity.DataEmissao = conta.DataEmissao;
            entity.DataVencimento = conta.DataVencimento;
            entity.DataFluxoDeCaixa = conta.DataFluxoDeCaixa;
            entity.ValorPrincipal = conta.ValorPrincipal;
            entity.ValorDasRetencoes = conta.ValorDasRetencoes;
            entity.ValorDeOutrosAcrescimosAReceber = conta.ValorDeOutrosAcrescimosAReceber;
            entity.ValorDosDescontosAAplicar = conta.ValorDosDescontosAAplicar;
            entity.Observacoes = conta.Observacoes;
        }
    }
}
