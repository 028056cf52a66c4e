/*
 * Maps crop varieties between VariedadeEntity and the DTOs of the variety screens. Lista fills
 * both the crop choice list and the varieties of one crop, each sorted by name. Consulta and Salva
 * load the entity by id through GenericDAO, and Salva copies the DTO back onto it before saving.
 * Exclui turns a constraint conflict into a user message, and IsUnique passes a name to the DAO
 * for a uniqueness check.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Constants.enums;
using DataAccess.Context;
using DataAccess.DAO;
using DataAccess.Entity;
using DataAccess.Repository;
using DataTransfer.DTO;
using Domain.ControleAgricola;
using Domain.entity;

namespace BusinessObjects.manager
{
	public class VariedadeManager
	{

		public VariedadesDTO Lista(int idCultura)
		{
			var dto = new VariedadesDTO();
			dto.IdCultura = idCultura;

			// Every crop is listed whatever idCultura is, so the screen can offer all of them for
			// switching.
			var listaCultura = new CulturaRepository().Lista();


			dto.Culturas = new List<VariedadesDTO.CulturaDTO>();
			foreach (CulturaBO cultura in listaCultura.OrderBy(c => c.Nome))
			{
				dto.Culturas.Add(new VariedadesDTO.CulturaDTO { IdCultura = cultura.Id, Nome = cultura.Nome });
			}

			var result = DataAccess.DAO.VariedadeDAO.GetAllByCultura(idCultura).OrderBy(c => c.Nome).ToList();

			dto.Variedades = new System.ComponentModel.BindingList<VariedadesDTO.VariedadeDTO>();

			foreach (VariedadeEntity variedade in result.OrderBy(c => c.Nome))
			{
				var dtoVariedade = new VariedadesDTO.VariedadeDTO();
				dtoVariedade.IdVariedade = variedade.Id;
				dtoVariedade.IdCultura = variedade.IdCultura;
				dtoVariedade.Nome = variedade.Nome;
				dtoVariedade.IsAtiva = variedade.Ativo;
				dtoVariedade.Ciclo = variedade.Ciclo;
				dto.Variedades.Add(dtoVariedade);
			}

			return dto;
		}

		public EditaVariedadeDTO Consulta(int idVariedade)
		{

			var entidade = GenericDAO<VariedadeEntity>.Get(idVariedade);

			var dto = new EditaVariedadeDTO();

			dto.IdVariedade = entidade.Id;
			dto.IdCultura = entidade.IdCultura;
			dto.Nome = entidade.Nome;
			dto.IsAtiva = entidade.Ativo;
			dto.Ciclo = entidade.Ciclo;




			return dto;
		}

		public bool Exclui(EditaVariedadeDTO variedadeDTO, out string errorMessage)
		{
			// Stays empty on success and on any failure other than error 547.
			errorMessage = "";

			var entidade = GenericDAO<VariedadeEntity>.Get(variedadeDTO.IdVariedade);
			SqlException err;

			var retorno = GenericDAO<VariedadeEntity>.Delete(entidade, out err);

			// SQL Server error 547 is a constraint conflict, meaning the variety is referenced by
			// other records. A failure that is no SQL Server error leaves err null.
			if (!retorno && err?.Number == 547)
				errorMessage = "Esta variedade não pode ser excluída porque possui histórico no sistema. Utilize o botão Desativar.";

			return retorno;
		}

		public EditaVariedadeDTO Salva(EditaVariedadeDTO variedadeDTO)
		{
			var entidade = GenericDAO<VariedadeEntity>.Get(variedadeDTO.IdVariedade);

			entidade.Id = variedadeDTO.IdVariedade;
			entidade.IdCultura = variedadeDTO.IdCultura;
			entidade.Nome = variedadeDTO.Nome;
			entidade.Ativo = variedadeDTO.IsAtiva;
			entidade.Ciclo = variedadeDTO.Ciclo;

			var retorno = GenericDAO<VariedadeEntity>.Save(entidade);

			// On errors the DTO is returned flagged and still holding the IdVariedade it came
			// with.
			if (retorno.HasErrors)
			{
				variedadeDTO.HasErrors = true;
				return variedadeDTO;
			}

			// The entity's Id is copied back after a successful save so the caller holds the
			// stored Id.
			variedadeDTO.IdVariedade = entidade.Id;
			variedadeDTO.HasErrors = false;

			return variedadeDTO;

		}

		public bool IsUnique(EditaVariedadeDTO variedadeDTO)
		{
			// Builds an unsaved entity carrying only id, crop and name, which is all the
			// uniqueness check receives.
			var entidade = new VariedadeEntity();

			entidade.Id = variedadeDTO.IdVariedade;
			entidade.IdCultura = variedadeDTO.IdCultura;
			entidade.Nome = variedadeDTO.Nome;





			return VariedadeDAO.IsUniqueNome(entidade);
		}


	}
}
