using System.Linq;
using DataAccess.Context;
using Domain.entity;

namespace BusinessObjects.manager
{
     public partial class ContratoDeServicoAgricolaManager
     {
          /// <summary>
          /// The contract with its operations, or null when no contract has that Id.
          /// </summary>
          public ContratoDeServicoAgricola Consulta(int id)
          {
               var db = WorkingUnit.GetDb();
               // Cast before Where, as the repositories do: a plain key query sends LINQ to SQL to its
               // identity cache, which cannot map the Id declared in BasicEntity.
               var contrato = db.GetTable<ContratoDeServicoAgricola>().Cast<ContratoDeServicoAgricola>().Where(c => c.Id == id).FirstOrDefault();
               if (contrato == null)
                    return null;

               // The operations are read from the table, so after Salva the list holds the stored
               // set with its generated ids.
               contrato.OperacoesDeServico = db.GetTable<OperacaoDeContratoDeServicoAgricola>()
                                               .Where(o => o.IdContratoDeServicoAgricola == id)
                                               .OrderBy(o => o.Id)
                                               .ToList();
               return contrato;
          }
     }
}
