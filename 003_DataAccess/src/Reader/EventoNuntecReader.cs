/*
 * Each method queries the event table through the inherited Db. ListaArvore keeps only the
 * distinct dates of the events and nests them into year, month and day nodes. The other two
 * methods project rows into EventoNuntecDTO, and only the single-event read fills Dados and
 * Excecoes.
 */
using Domain.interfaces;
using DataAccess.Entity;
using DataTransfer.DTO;
using Infra.TypeExtension;
using System;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using System.Linq;
using DataAccess.Context;

namespace DataAccess.Reader
{
	/// <summary>
	/// Reads the Nuntec sync events as a year, month and day tree, as one day's list, or as a
	/// single event with its data and exceptions.
	/// </summary>
	public class EventoNuntecReader : BasicReader
	{
		public ArvoreDeEventosNuntecDTO ListaArvore()
		{
			var eventoLista = Db.GetTable<EventoNuntecEntity>();

			// Grouping by year, month and day leaves one key per calendar date that has events.
			// The events themselves never reach the tree.
			var gruposLista = eventoLista
				.GroupBy(evento => new { Ano = evento.DataEHora.Year, Mes = evento.DataEHora.Month, Dia = evento.DataEHora.Day })
				.Select(grupo => grupo.Key);

			// The loop below opens a new year or month node only when the value changes from the
			// previous key. Unsorted keys would split one month into several nodes.
			gruposLista = gruposLista
				.OrderBy(d => d.Ano)
				.ThenBy(d => d.Mes)
				.ThenBy(d => d.Dia);

			var eventosAgrupados = gruposLista.ToList();

			var arvore = new ArvoreDeEventosNuntecDTO()
			{
				Anos = new List<ArvoreDeEventosNuntecDTO.NodeAno>()
			};

			ArvoreDeEventosNuntecDTO.NodeAno anoCorrente = null;
			ArvoreDeEventosNuntecDTO.NodeMes mesCorrente = null;

			foreach (var evento in eventosAgrupados)
			{
				// The "greater than" test holds only because the keys arrive in ascending year
				// order.
				if (anoCorrente == null || evento.Ano > anoCorrente.Ano)
				{
					anoCorrente = new ArvoreDeEventosNuntecDTO.NodeAno { Ano = evento.Ano, Meses = new List<ArvoreDeEventosNuntecDTO.NodeMes>() };
					arvore.Anos.Add(anoCorrente);
					// Without this reset, a year starting with the same month number as the last
					// month of the previous year would put its days into the old year's month
					// node.
					mesCorrente = null;
				}

				if (mesCorrente == null || evento.Mes != mesCorrente.Mes)
				{
					mesCorrente = new ArvoreDeEventosNuntecDTO.NodeMes { Ano = evento.Ano, Mes = evento.Mes, Dias = new List<ArvoreDeEventosNuntecDTO.NodeDia>() };
					anoCorrente.Meses.Add(mesCorrente);
				}

				var diaCorrente = new ArvoreDeEventosNuntecDTO.NodeDia { Ano = evento.Ano, Mes = evento.Mes, Dia = evento.Dia };
				mesCorrente.Dias.Add(diaCorrente);
			}
			return arvore;
		}

		public List<EventoNuntecDTO> ListaEventos(DateTime dataDoEvento)
		{
			IQueryable<EventoNuntecEntity> eventoLista = Db.GetTable<EventoNuntecEntity>();

			// Only the date parts are compared, so every event of that day matches whatever its
			// time.
			eventoLista = eventoLista.Where(evento => evento.DataEHora.Date == dataDoEvento.Date);

			// IsPossuiExcecoes is true only when Excecoes has non-whitespace text. Dados and
			// Excecoes stay unset in this list.
			return eventoLista.Select(evento => new EventoNuntecDTO
			{
				DataEHora = evento.DataEHora, 
				Id = evento.Id, 
				Origem = evento.Origem, 
				IsPossuiExcecoes = evento.Excecoes != null && evento.Excecoes.Trim().Length > 0
			}).ToList();
		}

		public EventoNuntecDTO ConsultaEvento(int idEvento)
		{
			// FirstOrDefault makes the result null when no event has this id.
			var evento = Db.GetTable<EventoNuntecEntity>()
				.Where(evt => evt.Id == idEvento)
				.Select(evt => new EventoNuntecDTO
				{
					DataEHora = evt.DataEHora,
					Dados = evt.Dados,
					Id = evt.Id,
					Origem = evt.Origem,
					Excecoes = evt.Excecoes,
					IsPossuiExcecoes = evt.Excecoes != null && evt.Excecoes.Trim().Length > 0
				}).FirstOrDefault();
			return evento;
		}
	}
}
