/*
 * Read-only access to tax situation codes, projecting each stored row, with its code, description
 * and flags, into a business object. ListaCodigosDeSituacaoTributaria returns all codes sorted by
 * Cst rather than by id. ConsultaSituacaoTributaria finds a single code by its id.
 */
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Vendas;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Repository
{
    public class SituacaoTributariaRepository : RepositoryBase, ISituacaoTributariaRepository
    {
        public IQueryable<SituacaoTributariaBO> QueryCodigosDeSituacaoTributaria
        {
            get
            {
                // This deferred query is shared by both methods, so their ordering and filtering
                // run in the database.
                return from codigo in Db.GetTable<SituacaoTributariaEntity>()
                       select new SituacaoTributariaBO
                       {
                           Id = codigo.Id,
                           TimeStamp = codigo.TimeStamp,
                           Cst = codigo.Cst,
                           Descricao = codigo.Descricao,
                           IsIBSCBS = codigo.IsIBSCBS,
                           IsIBSCBSMono = codigo.IsIBSCBSMono,
                           IsRed = codigo.IsRed,
                           IsDif = codigo.IsDif,
                           IsTransfCred = codigo.IsTransfCred,
                           IsCredPresIBSZFM = codigo.IsCredPresIBSZFM,
                           IsAjusteCompet = codigo.IsAjusteCompet
                       };
            }
        }

        public List<SituacaoTributariaBO> ListaCodigosDeSituacaoTributaria()
        {
            return QueryCodigosDeSituacaoTributaria.OrderBy(codigo => codigo.Cst).ToList();
        }

        public SituacaoTributariaBO ConsultaSituacaoTributaria(int idCodigo)
        {
            // Returns null when no code has that id.
            return QueryCodigosDeSituacaoTributaria.Where(codigo => codigo.Id == idCodigo).FirstOrDefault();
        }
    }
}
