/*
 * Lists agricultural operations and deletes them for a screen that works on DTOs. GetDTO reads
 * every operation sorted by name and adds the text Ativa or Inativa next to its flag. Delete loads
 * the entity by id and, when deletion fails, adds a hint that the operation can only be
 * deactivated to the message GenericDAO returns.
 */
using DataAccess.Entity;
using DataTransfer.DTO;
using System.Linq;
using System.Data.Linq.SqlClient;
using System.ComponentModel;
using DataAccess.Context;
using DataAccess.DAO;

namespace BusinessObjects.manager
{
    public class OperacoesAgricolasManager
    {


        public static OperacoesAgricolasDTO GetDTO()
        {
            OperacoesAgricolasDTO dto = new OperacoesAgricolasDTO();
            var data = WorkingUnit.GetDb().GetTable<OperacaoAgricolaEntity>().OrderBy(operacao => operacao.Nome).Select(operacao => new OperacoesAgricolasDTO.OperacaoDTO
            {
                IdOperacao = operacao.Id,
                NomeDaOperacao = operacao.Nome,
                DescricaoDaSituacao = (operacao.Ativa) ? "Ativa" : "Inativa",
                Ativa = operacao.Ativa
            });
            dto.Operacoes = new BindingList<OperacoesAgricolasDTO.OperacaoDTO>(data.ToList());
            return dto;
        }

        public static bool Delete(OperacoesAgricolasDTO.OperacaoDTO operacaoDto, out string errorMessage)
        {
            var ope = GenericDAO<OperacaoAgricolaEntity>.Get(operacaoDto.IdOperacao);
            if (!GenericDAO<OperacaoAgricolaEntity>.Delete(ope, out errorMessage))
            {
                errorMessage += " É possível apenas desativá-la.";
                return false;
            }

            return true;
        }

    }
}
