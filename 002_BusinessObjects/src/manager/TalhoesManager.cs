/*
 * Lists plots, builds a sorted list of plot rows for one farm and agricultural year, and deletes a
 * plot by id, reporting failure through an out message instead of an exception.
 */
using DataAccess.DAO;
using DataTransfer.DTO;
using Domain.entity;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BusinessObjects.manager
{
    public class TalhoesManager
    {
        public List<Talhao> Lista() => new TalhaoDAO().Lista();

        public TalhoesDTO Lista(int idFazenda, int idAnoAgricola, int idUsuario)
        {
            TalhoesDTO dto = new TalhoesDTO();

            // Rows are sorted by Codigo and copied field by field into a new BindingList; no rows
            // gives an empty list, not null.
            var lista = new TalhaoDAO().Lista(idFazenda, idAnoAgricola).OrderBy(c => c.Codigo).ToList();

            dto.Talhoes = new BindingList<TalhoesDTO.TalhaoDTO>();
            foreach (Talhao talhao in lista)
            {
                var talhaoDTO = new TalhoesDTO.TalhaoDTO();
                talhaoDTO.IdTalhao = talhao.Id;
                talhaoDTO.Codigo = talhao.Codigo;
                talhaoDTO.Nome = talhao.Nome;
                talhaoDTO.AreaUtil = talhao.AreaUtil;
                talhaoDTO.TeorDeArgila = talhao.TeorDeArgila;
                dto.Talhoes.Add(talhaoDTO);
            }

            return dto;
        }

        /// <summary>
        /// Returns true with errorMessage empty on success; otherwise false with a message, either
        /// when Get gives null or an entity with Id 0, or when Delete reports failure.
        /// </summary>
        public bool Exclui(int idTalhao, out string errorMessage)
        {
            errorMessage = string.Empty;

            Talhao talhao = GenericDAO<Talhao>.Get(idTalhao);
            if (talhao == null || talhao.Id == 0)
            {
                errorMessage = "Talhão não encontrada.";
                return false;
            }

            if (!GenericDAO<Talhao>.Delete(talhao))
            {
                errorMessage = "Erro ao excluir o talhão.";
                return false;
            }

            return true;
        }
    }
}
