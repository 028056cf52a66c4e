/*
 * Prepares and saves the edit screen data for an agricultural operation. GetDTO loads the
 * operation by id and fills lists of units and service cost accounts for selection. Save copies
 * the edited name, unit and active flag onto the stored entity, checks that the name is unique and
 * writes the entity. Save reports its outcome through out parameters rather than exceptions.
 */
using System.Linq;
using DataAccess.DAO;
using DataAccess.Entity;
using DataAccess.Repository;
using DataTransfer.DTO;
using DataAccess.Reader;

namespace BusinessObjects.manager
{
    public class EditaOperacaoAgricolaManager
    {
        /// <summary>
        /// Expects idOperacao to match a stored operation, because its fields are read right after
        /// the load.
        /// </summary>
        public static EditaOperacaoAgricolaDTO GetDTO(int idOperacao)
        {
            var editaOperacaoDTO = new EditaOperacaoAgricolaDTO();
            var operacao = GenericDAO<OperacaoAgricolaEntity>.Get(idOperacao);
            editaOperacaoDTO.Operacao = new EditaOperacaoAgricolaDTO.OperacaoDTO()
            {
                IdOperacao = operacao.Id,
                Nome = operacao.Nome,
                IdUnidade = operacao.IdUnidadeDeMedida,
                Ativa = operacao.Ativa
            };

            // Units are ordered by abbreviation, and the abbreviation is also shown as each unit's
            // name.
            var unidades = new UnidadeDeMedidaReader().ListaUnidades()
                                                      .OrderBy(unidade => unidade.Abreviatura)
                                                      .Select(unidade => new EditaOperacaoAgricolaDTO.UnidadeDTO()
                                                                             {
                                                                                 IdUnidade = unidade.Id,
                                                                                 Nome = unidade.Abreviatura
                                                                             });
            editaOperacaoDTO.Unidades = unidades.ToList();
            // Only accounts whose variable cost type is "SERVIÇO" are offered, sorted by name.
            var contas = new ContaContabilRepository().ListaContas()
                                                        .Where(conta => conta.TipoDeCustoVariavel == "SERVIÇO")
                                                        .OrderBy(conta => conta.Nome)
                                                        .Select(conta => new EditaOperacaoAgricolaDTO.ContaDTO()
                                                                             {
                                                                                IdConta = conta.Id,
                                                                                Nome = conta.Nome
                                                                             });
            editaOperacaoDTO.Contas = contas.ToList();
            // The entry "Nenhuma" with id 0 is placed first, giving a choice for no account.
            editaOperacaoDTO.Contas.Insert(0, new EditaOperacaoAgricolaDTO.ContaDTO() 
                                                  { 
                                                      IdConta = 0,
                                                      Nome = "Nenhuma"
                                                  });
            return editaOperacaoDTO;
        }

        /// <summary>
        /// Returns the same DTO in every case. isSuccess is true only when the name is unique and
        /// the save reports no errors; otherwise errorMessage holds the reason and the DTO comes
        /// back unchanged.
        /// </summary>
        public static EditaOperacaoAgricolaDTO.OperacaoDTO Save(EditaOperacaoAgricolaDTO.OperacaoDTO operacaoDto, 
                                                              out bool isSuccess, out string errorMessage)
        {
            isSuccess = false;
            errorMessage = string.Empty;
            var operacao = GenericDAO<OperacaoAgricolaEntity>.Get(operacaoDto.IdOperacao);
            operacao.Ativa = operacaoDto.Ativa;
            operacao.Nome = operacaoDto.Nome;
            operacao.IdUnidadeDeMedida = operacaoDto.IdUnidade;
            // The uniqueness check runs on the entity after the edits have been copied, so it
            // checks the new name.
            if (new OperacaoAgricolaDAO().IsUnique(operacao) == false)
            {
                errorMessage = "Já existe uma operação agrícola com este nome!";
                return operacaoDto;
            }
            if (GenericDAO<OperacaoAgricolaEntity>.Save(operacao).HasErrors)
            {
                errorMessage = "Erro ao salvar o registro da operação.";
                return operacaoDto;
            }

            // The stored Id is copied back to the DTO after a successful save.
            operacaoDto.IdOperacao = operacao.Id;
            isSuccess = true;
            return operacaoDto;
        }
    }
}
