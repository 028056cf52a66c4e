/*
 * Joins each herd movement with its lot and location in one query that both methods read.
 * ConsultaMovimento takes a single row from it, and ListaAnimaisEmEstoque nets every movement up
 * to a date into a stock for each lot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// One herd movement, and the animals the lots hold at a date.
    /// </summary>
    public partial class MovimentosDeRebanhoReader : BasicReader
    {
        /// <summary>
        /// The joins are inner: a movement whose lot or location row is missing does not appear, so
        /// ConsultaMovimento returns null for it and it adds nothing to any stock.
        /// </summary>
        private IQueryable<MovimentoDeRebanhoDTO> QueryMovimentos =>
            from movimento in Db.GetTable<MovimentoDeRebanhoEntity>()
            join lote in Db.GetTable<LoteDeAnimaisEntity>() on movimento.IdLote equals lote.Id
            join local in Db.GetTable<LocalDePecuariaEntity>() on movimento.IdLocal equals local.Id
            select new MovimentoDeRebanhoDTO
            {
                Id = movimento.Id,
                TimeStamp = movimento.TimeStamp,
                Data = movimento.Data,
                IdEmpresa = movimento.IdEmpresa,
                IdLocal = movimento.IdLocal,
                NomeDoLocal = local.Nome,
                IdLote = movimento.IdLote,
                NumeroDoLote = lote.Numero,
                IdTipoDeMovimento = movimento.IdTipoDeMovimento,
                Natureza = movimento.Natureza,
                NumeroDeAnimais = movimento.NumeroDeAnimais,
                Peso = movimento.Peso,
                GanhoDePeso = movimento.GanhoDePeso,
                NumeroDaGTA = movimento.NumeroDaGTA,
                IdEmpresaGTA = movimento.IdEmpresaGTA,
                NumeroDocumento = movimento.NumeroDocumento,
                IdTransferencia = movimento.IdTransferencia,
                IdPesagemVacinacao = movimento.IdPesagemVacinacao
            };

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public MovimentoDeRebanhoDTO ConsultaMovimento(int idMovimento)
        {
            return QueryMovimentos.FirstOrDefault(m => m.Id == idMovimento);
        }

        /// <summary>
        /// The lots of the location (or only idLote; 0 means all) holding animals at the end of the
        /// date, by lot number.
        /// </summary>
        public List<AnimaisEmEstoqueDTO> ListaAnimaisEmEstoque(int idLocal, int idLote, DateTime data)
        {
            // The bound is the midnight that starts the next day, so a movement at any time on the
            // given date counts, whatever time of day data carries.
            var ate = data.Date.AddDays(1);
            // Grouping and sums run in memory after ToList. Only the exact text ENTRADA adds; any
            // other nature subtracts animals and weight. A weight gain is added whatever the
            // nature, and null weights count as 0. An entry of 10 animals and 3000 kg, plus an
            // exit of 4 animals and 1200 kg with 200 kg of gain, gives 6 animals and 2000 kg. Lots
            // that net 0 or fewer animals are dropped.
            return QueryMovimentos
                .Where(m => m.IdLocal == idLocal && (idLote == 0 || m.IdLote == idLote) && m.Data < ate)
                .ToList()
                .GroupBy(m => new { m.IdLocal, m.NomeDoLocal, m.IdLote, m.NumeroDoLote })
                .Select(g => new AnimaisEmEstoqueDTO
                {
                    IdLocal = g.Key.IdLocal,
                    NomeDoLocal = g.Key.NomeDoLocal,
                    IdLote = g.Key.IdLote,
                    NumeroDoLote = g.Key.NumeroDoLote,
                    NumeroDeAnimais = g.Sum(m => m.Natureza == "ENTRADA" ? m.NumeroDeAnimais : -m.NumeroDeAnimais),
                    Peso = g.Sum(m => (m.Natureza == "ENTRADA" ? m.Peso ?? 0 : -(m.Peso ?? 0)) + (m.GanhoDePeso ?? 0))
                })
                .Where(a => a.NumeroDeAnimais > 0)
                .OrderBy(a => a.NumeroDoLote)
                .ToList();
        }
    }
}
