/*
 * Lists product gradings. Each filter value that is set adds one condition to the query, with
 * dates counted by whole day. The filtered gradings are joined to their stock item's name and,
 * when present, to their client/supplier's name and their weighing's ticket number, ordered by
 * date and id. Lista reuses the unfiltered listing and keeps only the ids asked for.
 */
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// The product gradings, with the names of their item and producer and the ticket number of
    /// their weighing.
    /// </summary>
    public class ClassificacoesDeProdutosReader : BasicReader
    {
        public List<ClassificacaoDeProdutoDTO> ListaClassificacoes(FiltroDeClassificacoesDeProdutosDTO filtro)
        {
            var query = Db.GetTable<Entity.ClassificacaoDeProdutoEntity>().AsQueryable();
            // A null filter means no condition at all.
            filtro = filtro ?? new FiltroDeClassificacoesDeProdutosDTO();
            if (filtro.DataInicial != null)
            {
                var inicio = filtro.DataInicial.Value.Date;
                // The start bound is midnight of the initial day.
                query = query.Where(c => c.Data >= inicio);
            }
            if (filtro.DataFinal != null)
            {
                // The bound is exclusive and falls on the day after the final date, so the whole
                // final day is included whatever the time.
                var fimExclusivo = filtro.DataFinal.Value.Date.AddDays(1);
                query = query.Where(c => c.Data < fimExclusivo);
            }
            if (filtro.IdItemDeEstoque != null)
            {
                int idItem = filtro.IdItemDeEstoque.Value;
                query = query.Where(c => c.IdItemDeEstoque == idItem);
            }
            if (filtro.IdClienteFornecedor != null)
            {
                int idCliente = filtro.IdClienteFornecedor.Value;
                query = query.Where(c => c.IdClienteFornecedor == idCliente);
            }
            if (filtro.IdPesagem != null)
            {
                int idPesagem = filtro.IdPesagem.Value;
                query = query.Where(c => c.IdPesagem == idPesagem);
            }

            // The item join is inner, so a grading whose item row is missing is dropped. The
            // client and weighing joins are left joins, with the ids cast to int? to match the
            // nullable keys, giving a null name or ticket when there is no match.
            return (from c in query
                    join item in Db.GetTable<Entity.ItemDeEstoqueEntity>() on c.IdItemDeEstoque equals item.Id
                    join cliente in Db.GetTable<Entity.ClienteFornecedorEntity>() on c.IdClienteFornecedor equals (int?)cliente.Id into clientes
                    from cliente in clientes.DefaultIfEmpty()
                    join pesagem in Db.GetTable<Entity.PesagemEntity>() on c.IdPesagem equals (int?)pesagem.Id into pesagens
                    from pesagem in pesagens.DefaultIfEmpty()
                    orderby c.Data, c.Id
                    select new ClassificacaoDeProdutoDTO
                    {
                        Id = c.Id,
                        IdPesagem = c.IdPesagem,
                        NumeroDoTicket = pesagem == null ? (int?)null : pesagem.NumeroDoTicket,
                        Data = c.Data,
                        IdItemDeEstoque = c.IdItemDeEstoque,
                        NomeDoItemDeEstoque = item.Nome,
                        IdClienteFornecedor = c.IdClienteFornecedor,
                        NomeDoClienteFornecedor = cliente == null ? null : cliente.Nome,
                        PercentagemDeUmidade = c.PercentagemDeUmidade,
                        PercentagemDeImpurezas = c.PercentagemDeImpurezas,
                        PercentagemDeAvariados = c.PercentagemDeAvariados,
                        PercentagemDeQuebrados = c.PercentagemDeQuebrados,
                        Observacoes = c.Observacoes
                    }).ToList();
        }

        /// <summary>
        /// The gradings of these ids (those that exist), with the same names as the listing.
        /// </summary>
        public List<ClassificacaoDeProdutoDTO> Lista(IEnumerable<int> idsClassificacoes)
        {
            // The ids must not be null, since Distinct throws on null. The whole listing is read
            // and the ids are matched in memory, so unknown ids simply find nothing.
            var ids = idsClassificacoes.Distinct().ToList();
            return ListaClassificacoes(null).Where(c => ids.Contains(c.Id)).ToList();
        }
    }
}
