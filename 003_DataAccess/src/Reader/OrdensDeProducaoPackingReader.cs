using DataAccess.Entity;
using DataTransfer.DTO;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    /// <summary>
    /// Lists the packing production orders: as a tree of packing house, year and month, and by
    /// packing house, year or month of their launch date.
    /// </summary>
    public class OrdensDeProducaoPackingReader : BasicReader
    {
        private IQueryable<OrdemDeProducaoPackingEntity> QueryOrdens
        {
            get { return Db.GetTable<OrdemDeProducaoPackingEntity>(); }
        }

        /// <summary>
        /// Every packing house that has orders, by name; its years and months in order, with the
        /// number of orders of each month.
        /// </summary>
        public List<ArvoreDeOrdensDeProducaoPackingDTO> ListaArvore()
        {
            var ordens = (from ordem in QueryOrdens
                          join packing in Db.GetTable<PackingHouseEntity>() on ordem.IdPackingHouse equals packing.Id
                          select new { IdPackingHouse = packing.Id, packing.Nome, ordem.DataDeLancamento })
                         .ToList();
            return ordens
                .GroupBy(o => new { o.IdPackingHouse, o.Nome })
                .OrderBy(g => g.Key.Nome)
                .Select(g => new ArvoreDeOrdensDeProducaoPackingDTO
                {
                    IdPackingHouse = g.Key.IdPackingHouse,
                    NomeDaPackingHouse = g.Key.Nome,
                    Anos = g.GroupBy(o => o.DataDeLancamento.Year).OrderBy(a => a.Key).Select(a => new ArvoreDeOrdensDeProducaoPackingDTO.AnoDTO
                    {
                        Ano = a.Key,
                        Meses = a.GroupBy(o => o.DataDeLancamento.Month).OrderBy(m => m.Key).Select(m => new ArvoreDeOrdensDeProducaoPackingDTO.MesDTO
                        {
                            Mes = m.Key,
                            NumeroDeOrdens = m.Count()
                        }).ToList()
                    }).ToList()
                })
                .ToList();
        }

        public List<OrdemDeProducaoPackingDTO> ListaOrdens(int idPacking)
        {
            return lista(QueryOrdens.Where(o => o.IdPackingHouse == idPacking));
        }

        public List<OrdemDeProducaoPackingDTO> ListaOrdens(int idPacking, int ano)
        {
            return lista(QueryOrdens.Where(o => o.IdPackingHouse == idPacking && o.DataDeLancamento.Year == ano));
        }

        public List<OrdemDeProducaoPackingDTO> ListaOrdens(int idPacking, int ano, int mes)
        {
            return lista(QueryOrdens.Where(o => o.IdPackingHouse == idPacking && o.DataDeLancamento.Year == ano && o.DataDeLancamento.Month == mes));
        }

        /// <summary>
        /// Newest launch date first.
        /// </summary>
        private List<OrdemDeProducaoPackingDTO> lista(IQueryable<OrdemDeProducaoPackingEntity> ordens)
        {
            return ordens
                .OrderByDescending(o => o.DataDeLancamento)
                .ThenByDescending(o => o.Id)
                .Select(OrdemDeProducaoPackingReader.Projecao)
                .ToList();
        }
    }
}
