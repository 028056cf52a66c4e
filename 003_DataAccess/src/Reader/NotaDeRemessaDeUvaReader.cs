/*
 * Loads one grape shipment note by expedition id, attaches its items and sums their box counts and
 * volumes into a summary.
 */
using Domain.interfaces;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;

namespace DataAccess.Reader
{
	public partial class NotaDeRemessaDeUvaReader : BasicReader
	{
		public NotaDeRemessaDeUvaDTO ConsultaNota(int idExpedicao)
		{
			var nota = QueryNotaDeRemessa.FirstOrDefault(n => n.IdExpedicao == idExpedicao);
			// With no matching note, the items query is not run.
			if (nota == null)
			{
				return null;
			}

			nota.Itens = QueryItens.Where(i => i.IdExpedicao == idExpedicao).ToList();
			if(nota.Itens == null)
			{
				nota.Itens = new List<NotaDeRemessaDeUvaDTO.ItemDTO>();
			}

			// Sums over an empty item list give 0, so a note without items gets zero totals.
			nota.Sumario = new NotaDeRemessaDeUvaDTO.SumarioDTO
			{
				NumeroDeCaixas = nota.Itens.Sum(i => i.NumeroDeCaixas),
				Volume = nota.Itens.Sum(i => i.Volume)
			};

			return nota;
		}
	}
}
