/*
 * Reads maps two ways: ListaArvore sums up their dates as a tree of years and months, and the two
 * list methods filter maps by year, or by year and month, then hand that query to lista, which
 * orders and projects it. Nothing is cached, so each call queries the table again.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class MapasDeCotacoesReader : BasicReader
    {
        /// <summary>
        /// The years and months that have maps, newest first, with how many each month has.
        /// </summary>
        public List<MapasDeCotacoesDTO.Ano> ListaArvore()
        {
            // Only the dates are fetched, and they are grouped in memory after ToList. For two May
            // maps in one year and a January map in the next, the result is the next year with
            // month 1 count 1, then the first year with month 5 count 2.
            return Db.GetTable<MapaDeCotacoesEntity>().Select(m => m.Data).ToList()
                     .GroupBy(d => d.Year)
                     .OrderByDescending(a => a.Key)
                     .Select(a => new MapasDeCotacoesDTO.Ano
                     {
                         Numero = a.Key,
                         Meses = a.GroupBy(d => d.Month).OrderByDescending(m => m.Key).Select(m => new MapasDeCotacoesDTO.Mes { Numero = m.Key, NumeroDeMapas = m.Count() }).ToList()
                     })
                     .ToList();
        }

        public List<MapasDeCotacoesDTO.Mapa> ListaMapasDoAno(int ano)
        {
            return lista(Db.GetTable<MapaDeCotacoesEntity>().Where(m => m.Data.Year == ano));
        }

        public List<MapasDeCotacoesDTO.Mapa> ListaMapasDoMes(int ano, int mes)
        {
            return lista(Db.GetTable<MapaDeCotacoesEntity>().Where(m => m.Data.Year == ano && m.Data.Month == mes));
        }

        private List<MapasDeCotacoesDTO.Mapa> lista(IQueryable<MapaDeCotacoesEntity> mapas)
        {
            // Maps on the same date come by Id. The supplier and item counts are subqueries run
            // for each map, so a map with none shows 0.
            return mapas.OrderBy(m => m.Data).ThenBy(m => m.Id)
                        .Select(m => new MapasDeCotacoesDTO.Mapa
                        {
                            Id = m.Id,
                            IdEmpresa = m.IdEmpresa,
                            Data = m.Data,
                            Descricao = m.Descricao,
                            NumeroDeFornecedores = Db.GetTable<FornecedorDeMapaDeCotacaoEntity>().Count(f => f.IdMapa == m.Id),
                            NumeroDeItens = Db.GetTable<ItemDeMapaDeCotacoesEntity>().Count(i => i.IdMapa == m.Id)
                        })
                        .ToList();
        }
    }
}
