/*
 * All three public methods start from consulta, a name-ordered query of the properties with their
 * company's name, and add filters to it before running it.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// The rural properties with their company's name, ordered by name.
    /// </summary>
    public class ImovelRuralReader : BasicReader
    {
        /// <summary>
        /// A null filter means every company and active properties only.
        /// </summary>
        public ImoveisRuraisDTO ListaImoveis(FiltroDeImoveisRuraisDTO filtro)
        {
            var imoveis = consulta();
            // A null IdEmpresa in the filter leaves properties of every company.
            if (filtro?.IdEmpresa != null)
                imoveis = imoveis.Where(i => i.IdEmpresa == filtro.IdEmpresa);
            // Inactive properties are left out unless the filter asks for them.
            if (filtro == null || !filtro.IncluirInativos)
                imoveis = imoveis.Where(i => i.Ativo);
            return new ImoveisRuraisDTO { Imoveis = imoveis.ToList() };
        }

        /// <summary>
        /// The active properties of the company, those entries may name.
        /// </summary>
        public ImoveisRuraisDTO ListaImoveisHabilitadosParaLancamentos(int idEmpresa)
        {
            return new ImoveisRuraisDTO { Imoveis = consulta().Where(i => i.Ativo && i.IdEmpresa == idEmpresa).ToList() };
        }

        /// <summary>
        /// Null when no property has the id.
        /// </summary>
        public ImovelRuralDTO ConsultaImovel(int idImovel)
        {
            // FirstOrDefault returns null when no property has this id.
            return consulta().Where(i => i.Id == idImovel).FirstOrDefault();
        }

        /// <summary>
        /// The left join keeps properties whose company row is absent. Ordering by name here sets
        /// the order for every caller.
        /// </summary>
        private IQueryable<ImovelRuralDTO> consulta()
        {
            return from imovel in Db.GetTable<ImovelRuralEntity>()
                   join empresa in Db.GetTable<EmpresaEntity>() on imovel.IdEmpresa equals empresa.Id into empresas
                   from empresa in empresas.DefaultIfEmpty()
                   orderby imovel.Nome
                   select new ImovelRuralDTO
                   {
                       Id = imovel.Id,
                       TimeStamp = imovel.TimeStamp,
                       Nome = imovel.Nome,
                       IdEmpresa = imovel.IdEmpresa,
                       NomeDaEmpresa = empresa.Nome,
                       Ativo = imovel.Ativo
                   };
        }
    }
}
