/*
 * Looks up one budget version by id, projected into a business object, or returns null when none
 * matches.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.PlanejamentoAgricola;

namespace DataAccess.Repository
{
    public class VersaoDeOrcamentoAgricolaRepository : RepositoryBase, IVersaoDeOrcamentoAgricolaRepository
    {
        public VersaoDeOrcamentoAgricolaBO ConsultaVersao(int idVersao)
        {
            // The filter comes after the projection but still becomes the SQL WHERE on Id.
            return Db.GetTable<VersaoDeOrcamentoAgricolaEntity>().Select(versao => new VersaoDeOrcamentoAgricolaBO()
            {
                Id = versao.Id,
                IdAnoAgricola = versao.IdAnoAgricola,
                Safra = versao.Safra,
                TimeStamp = versao.TimeStamp
            }).FirstOrDefault(v => v.Id == idVersao);
        }
    }
}
