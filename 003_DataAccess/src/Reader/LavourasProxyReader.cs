using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.Proxy;
using Domain.entity;

namespace DataAccess.Reader
{
    public class LavourasProxyReader : BasicReader
    {
        IQueryable<LavouraProxy> QueryLavouras(IQueryable<Lavoura> lavouras)
        {
            return (from lavoura in lavouras
                    join fazenda in Db.GetTable<Fazenda>() on lavoura.IdFazenda equals fazenda.Id
                    join talhao in Db.GetTable<Talhao>() on lavoura.IdTalhao equals talhao.Id
                    join cultura in Db.GetTable<CulturaEntity>() on lavoura.IdCultura equals cultura.Id
                    join variedade in Db.GetTable<VariedadeEntity>() on lavoura.IdVariedade equals (int?)variedade.Id into variedades
                    from variedade in variedades.DefaultIfEmpty()
                    orderby fazenda.Nome, talhao.Codigo, lavoura.OrdemDePlantio
                    select new LavouraProxy()
                    {
                        Area = lavoura.Area,
                        CodigoDoTalhao = talhao.Codigo,
                        Id = lavoura.Id,
                        IdAnoAgricola = lavoura.IdAnoAgricola,
                        IdCultura = lavoura.IdCultura,
                        IdFazenda = lavoura.IdFazenda,
                        IdTalhao = lavoura.IdTalhao,
                        IdVariedade = lavoura.IdVariedade,
                        NomeDaCultura = cultura.Nome,
                        NomeDaFazenda = fazenda.Nome,
                        NomeDaVariedade = variedade.Nome,
                        PercentagemColhida = lavoura.PercentagemColhida,
                        Safra = lavoura.Safra
                    });
        }

        private IQueryable<Lavoura> Lavouras
        {
            get { return Db.GetTable<Lavoura>(); }
        }

        /// <summary>
        /// The fields of a crop in an agricultural year, active or not.
        /// </summary>
        public List<LavouraProxy> ListaLavouras(int idAnoAgricola, int idCultura)
        {
            return QueryLavouras(Lavouras.Where(l => l.IdAnoAgricola == idAnoAgricola && l.IdCultura == idCultura)).ToList();
        }

        /// <summary>
        /// The active fields (Situacao) of a crop, of any year.
        /// </summary>
        public List<LavouraProxy> ListaLavourasAtivasDaCultura(int idCultura)
        {
            return QueryLavouras(Lavouras.Where(l => l.IdCultura == idCultura && l.Situacao)).ToList();
        }

        /// <summary>
        /// The active fields of a crop not yet fully harvested (less than 100% harvested).
        /// </summary>
        public List<LavouraProxy> ListaLavourasAColherDaCultura(int idCultura)
        {
            return QueryLavouras(Lavouras.Where(l => l.IdCultura == idCultura && l.Situacao && l.PercentagemColhida < 100m)).ToList();
        }

        /// <summary>
        /// The fields a truck on the scale may come from: active fields not yet fully harvested,
        /// of every crop. Scales have no table of their own here, so the scale only orders the
        /// list: the fields already weighed on it come first, the most weighed first.
        /// </summary>
        public List<LavouraProxy> ListaLavourasParaPesagem(int idBalanca)
        {
            var lavouras = QueryLavouras(Lavouras.Where(l => l.Situacao && l.PercentagemColhida < 100m)).ToList();
            var pesagensPorLavoura = Db.GetTable<PesagemEntity>()
                                       .Where(p => p.IdBalanca == idBalanca && p.IdLavoura != null)
                                       .GroupBy(p => p.IdLavoura.Value)
                                       .Select(g => new { IdLavoura = g.Key, Pesagens = g.Count() })
                                       .ToDictionary(g => g.IdLavoura, g => g.Pesagens);
            return lavouras.OrderByDescending(l => pesagensPorLavoura.ContainsKey(l.Id) ? pesagensPorLavoura[l.Id] : 0).ToList();
        }
    }
}
