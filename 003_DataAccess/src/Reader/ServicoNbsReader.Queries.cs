/*
 * Exposes the NBS service list as a composable query, pairing each service with its tax situation
 * and tax class when they exist.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class ServicoNbsReader
    {
        /// <summary>
        /// The services with their IBS/CBS situation and class (left joins: either may be absent).
        /// </summary>
        public IQueryable<ServicoNbsDTO> QueryServicos
        {
            get
            {
                // Both joins are left joins on nullable ids, so services without a situation or
                // class still appear. The null tests give a null nested DTO rather than an object
                // with empty fields.
                return from servico in Db.GetTable<ServicoNbsEntity>()
                       join s in Db.GetTable<SituacaoTributariaEntity>() on servico.IdSituacaoTributaria equals (int?)s.Id into situacoes
                       from situacao in situacoes.DefaultIfEmpty()
                       join c in Db.GetTable<ClasseTributariaEntity>() on servico.IdClasseTributaria equals (int?)c.Id into classes
                       from classe in classes.DefaultIfEmpty()
                       select new ServicoNbsDTO
                       {
                           // Only Id, Cst and Descricao of the situation, and Id, IdCST, Codigo
                           // and Nome of the class, are copied.
                           Id = servico.Id,
                           TimeStamp = servico.TimeStamp,
                           Codigo = servico.Codigo,
                           Nome = servico.Nome,
                           IndOp = servico.IndOp,
                           IdServicoISS = servico.IdServicoISS,
                           SituacaoTributaria = situacao == null ? null : new SituacaoTributariaDTO { Id = situacao.Id, Cst = situacao.Cst, Descricao = situacao.Descricao },
                           ClasseTributaria = classe == null ? null : new ClasseTributariaDTO { Id = classe.Id, IdCST = classe.IdCST, Codigo = classe.Codigo, Nome = classe.Nome }
                       };
            }
        }
    }
}
