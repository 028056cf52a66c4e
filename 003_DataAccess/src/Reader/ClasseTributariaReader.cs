/*
 * Reads tax classes as ClasseTributariaDTO objects, copying each class row's columns into the DTO.
 * QueryClasses builds a deferred query, and both the sorted list and the lookup by id add to that
 * query before it runs. So every call to either method builds and sends its own query through Db,
 * with the filtering or ordering already included.
 */
using System.Collections.Generic;
using System.Linq;
using Constants;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ClasseTributariaReader : BasicReader
    {
        /// <summary>
        /// Each access builds a new query over Db's tables, and nothing is read until a caller
        /// enumerates or materialises it.
        /// </summary>
        public IQueryable<ClasseTributariaDTO> QueryClasses
        {
            get
            {
                var classes = Db.GetTable<ClasseTributariaEntity>();
                var situacoes = Db.GetTable<SituacaoTributariaEntity>();

                // The group join followed by DefaultIfEmpty makes this a left join. A class with
                // no situation matching its IdCST is still returned, and every DTO field comes
                // from the class row.
                var objClasses = from c in classes
                                 join cst in situacoes
                                    on c.IdCST equals cst.Id into csts
                                 from cst in csts.DefaultIfEmpty()
                                 select new ClasseTributariaDTO
                                     {
                                         Id = c.Id,
                                         TimeStamp = c.TimeStamp,
                                         IdCST = c.IdCST,
                                         Codigo = c.Codigo,
                                         Nome = c.Nome,
                                         Descricao = c.Descricao,
                    Tipo = c.Tipo,
                    PRedIBS = c.PRedIBS,
                    PRedCBS = c.PRedCBS,
                    IndRedutorBC = c.IndRedutorBC,
                    IsgTribRegular = c.IsgTribRegular,
                    IsgCredPresOper = c.IsgCredPresOper,
                    IsgMonoPadrao = c.IsgMonoPadrao,
                    IsgMonoReten = c.IsgMonoReten,
                    IsgMonoRet = c.IsgMonoRet,
                    IsgMonoDif = c.IsgMonoDif,
                    IsgEstornoCred = c.IsgEstornoCred,
                    CreditoPara = c.CreditoPara,
                    InicioVigencia = c.InicioVigencia,
                    FimVigencia = c.FimVigencia,
                    DataAtualizacao = c.DataAtualizacao,
                    IsNFeABI = c.IsNFeABI,
                    IsNFe = c.IsNFe,
                    IsNFCe = c.IsNFCe,
                    IsCTe = c.IsCTe,
                    IsCTeOS = c.IsCTeOS,
                    IsBPe = c.IsBPe,
                    IsBPeTA = c.IsBPeTA,
                    IsBPeTM = c.IsBPeTM,
                    IsNF3e = c.IsNF3e,
                    IsNFSe = c.IsNFSe,
                    IsNFSeVia = c.IsNFSeVia,
                    IsNFCom = c.IsNFCom,
                    IsNFAg = c.IsNFAg,
                    IsNFGas = c.IsNFGas,
                    IsDERE = c.IsDERE
                };
                return objClasses;
            }
        }

        /// <summary>
        /// Loads every class, ordered by Nome. An empty table gives an empty list, not null.
        /// </summary>
        public List<ClasseTributariaDTO> ListaClassesTributarias()
        {
            return QueryClasses.OrderBy(classe => classe.Nome).ToList();
        }

        /// <summary>
        /// The Id filter is added to QueryClasses before it runs. It returns the matching class, or
        /// null when no class has idClasse.
        /// </summary>
        public ClasseTributariaDTO ConsultaClasseTributaria(int idClasse)
        {
            return QueryClasses.Where(classe => classe.Id == idClasse).FirstOrDefault();
        }
    }
}
