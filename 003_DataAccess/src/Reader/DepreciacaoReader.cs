/*
 * Lists depreciations narrowed by whichever filter fields are set, each with its item description
 * and crop-year name, sorted by item and then by reference date.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// The accounted depreciations of the fixed-asset items, by item and reference date.
    /// </summary>
    public class DepreciacaoReader : BasicReader
    {
        public List<DepreciacaoDTO> ListaDepreciacoes(FiltroDeDepreciacoesDTO filtro)
        {
            // The conditions are composed on the query and sent in one statement when ToList runs.
            var consulta = Db.GetTable<DepreciacaoDeItemDeImobilizadoEntity>().AsQueryable();
            // The null-conditional lets a null filter return every depreciation. The lower bound
            // starts at midnight of the initial day.
            if (filtro?.DataInicial != null)
                consulta = consulta.Where(d => d.DataDeReferencia >= filtro.DataInicial.Value.Date);
            // The end bound is exclusive at midnight of the next day. A DataFinal of 15:00 on a
            // day still keeps every row of that day.
            if (filtro?.DataFinal != null)
                consulta = consulta.Where(d => d.DataDeReferencia < filtro.DataFinal.Value.Date.AddDays(1));
            if (filtro?.IdAnoAgricola != null)
                consulta = consulta.Where(d => d.IdAnoAgricola == filtro.IdAnoAgricola);
            // An empty item list means no item condition.
            if (filtro?.IdsItensDeImobilizado != null && filtro.IdsItensDeImobilizado.Count > 0)
                consulta = consulta.Where(d => filtro.IdsItensDeImobilizado.Contains(d.IdItemDeImobilizado));
            // A depreciation without its fixed-asset item is dropped by the inner join. The crop
            // year is a left join, so AnoFormatado is null when no year matches.
            return (from depreciacao in consulta
                    join item in Db.GetTable<ItemDeImobilizadoEntity>() on depreciacao.IdItemDeImobilizado equals item.Id
                    join ano in Db.GetTable<AnoAgricolaEntity>() on depreciacao.IdAnoAgricola equals ano.Id into anos
                    from ano in anos.DefaultIfEmpty()
                    orderby item.Descricao, depreciacao.DataDeReferencia
                    select new DepreciacaoDTO
                    {
                        Id = depreciacao.Id,
                        IdItemDeImobilizado = depreciacao.IdItemDeImobilizado,
                        DescricaoDoItem = item.Descricao,
                        IdAnoAgricola = depreciacao.IdAnoAgricola,
                        AnoFormatado = ano.AnoFormatado,
                        DataDeReferencia = depreciacao.DataDeReferencia,
                        Valor = depreciacao.Valor
                    }).ToList();
        }
    }
}
