/*
 * Persists and deletes agricultural service contracts together with their operation rows through
 * the shared data context from WorkingUnit. Salva inserts a new contract, or replaces an existing
 * contract's operation rows wholesale, and then reloads the contract through Consulta.
 */
using System.Linq;
using DataAccess.Context;
using Domain.entity;

namespace BusinessObjects.manager
{
     public partial class ContratoDeServicoAgricolaManager
     {
          /// <summary>
          /// Contract Id 0 means a new record; any other value is treated as an existing row to
          /// update.
          /// </summary>
          public ContratoDeServicoAgricola Salva(ContratoDeServicoAgricola contrato)
          {
               var db = WorkingUnit.GetDb();
               if (contrato.Id == 0)
               {
                    db.GetTable<ContratoDeServicoAgricola>().InsertOnSubmit(contrato);
                    // The contract is submitted on its own first, so that contract.Id holds the
                    // key read back after the insert before the child rows copy it.
                    db.SubmitChanges();
                    foreach (var operacaoDeServico in contrato.OperacoesDeServico)
                    {
                         operacaoDeServico.IdContratoDeServicoAgricola = contrato.Id;
                         db.GetTable<OperacaoDeContratoDeServicoAgricola>().InsertOnSubmit(operacaoDeServico);
                    }
               }
               else
               {
                    // Attaching with true registers the detached contract as modified, so the
                    // final submit updates it.
                    db.GetTable<ContratoDeServicoAgricola>().Attach(contrato, true);

                    // Only operation rows whose operation exists in the OperacaoAgricolaEntity
                    // table are loaded, because of the inner join; just those rows are deleted
                    // below.
                    var consultaOperacoesDeContrato = from operacaoDeContrato in
                                                           db.GetTable<OperacaoDeContratoDeServicoAgricola>()
                                                      join operacao in db.GetTable<DataAccess.Entity.OperacaoAgricolaEntity>()
                                                           on operacaoDeContrato.IdOperacaoAgricola equals operacao.Id
                                                      where operacaoDeContrato.IdContratoDeServicoAgricola == contrato.Id
                                                      select operacaoDeContrato;

                    var operacoesDeContrato = consultaOperacoesDeContrato.ToList();
                    db.GetTable<OperacaoDeContratoDeServicoAgricola>().DeleteAllOnSubmit(operacoesDeContrato);

                    foreach (var operacaoDeContrato in contrato.OperacoesDeServico)
                    {
                         // Ids are reset so each incoming operation is inserted as a new row,
                         // replacing the deleted set.
                         operacaoDeContrato.Id = 0;
                         operacaoDeContrato.IdContratoDeServicoAgricola = contrato.Id;
                         db.GetTable<OperacaoDeContratoDeServicoAgricola>().InsertOnSubmit(operacaoDeContrato);
                    }
               }
               db.SubmitChanges();
               // Returns a freshly loaded copy, not the object that was passed in.
               return Consulta(contrato.Id);
          }

          public void Exclui(ContratoDeServicoAgricola contrato)
          {
               // The detached contract must be attached to this context before it can be marked
               // for deletion.
               var db = ((System.Data.Linq.DataContext)WorkingUnit.GetDb());
               db.GetTable<Domain.entity.ContratoDeServicoAgricola>().Attach(contrato);
               db.GetTable<Domain.entity.ContratoDeServicoAgricola>().DeleteOnSubmit(contrato);
               db.SubmitChanges();
          }
          
     }
}
