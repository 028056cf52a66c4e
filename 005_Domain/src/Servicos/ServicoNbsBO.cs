/*
 * Models a service entry with Codigo, Nome and IndOp, plus ids for a tax situation and a tax class
 * whose objects are loaded lazily through the inherited repositorio and then cached. Setters raise
 * change notifications only on real changes, and changing either id drops the cached object so the
 * next read reloads it. Atualiza copies a ServicoNbsDTO into the entity through these same
 * setters, so notifications and cache clearing happen as part of the copy.
 */
using DataTransfer.DTO;
using Domain.Financeiro;
using Domain.Vendas;
using Infra;
using System;

namespace Domain.Servicos
{
	public class ServicoNbsBO : BasicBO
	{
		/// <summary>
		/// Nullable ids, where null means no linked object; the matching getter then returns null
		/// without querying.
		/// </summary>
		private int? idSituacaoTributaria;
		private int? idClasseTributaria;
		private SituacaoTributariaBO situacaoTributaria;
		private ClasseTributariaBO classeTributaria;
		private string _codigo;
		private string _nome;
		private string _indOp;
		private int? _idServicoISS;

		/// <summary>
		/// Each setter returns early on an equal value, so OnPropertyChanged runs only on a real change.
		/// </summary>
		public string Codigo { get => _codigo; set { if (_codigo == value) { return; } _codigo = value; OnPropertyChanged(NomesDePropriedades.Codigo); } }
		public string Nome { get => _nome; set { if (_nome == value) { return; } _nome = value; OnPropertyChanged(NomesDePropriedades.Nome); } }
		public string IndOp { get => _indOp; set { if (_indOp == value) { return; } _indOp = value; OnPropertyChanged(NomesDePropriedades.IndOp); } }
		/// <summary>
		/// Clearing the cached object forces the next SituacaoTributaria read to load the new id;
		/// both member names are passed to OnPropertyChanged.
		/// </summary>
		public int? IdSituacaoTributaria { get => idSituacaoTributaria; set { if (idSituacaoTributaria == value) { return; } idSituacaoTributaria = value; OnPropertyChanged(NomesDePropriedades.SituacaoTributaria); OnPropertyChanged(NomesDePropriedades.IdSituacaoTributaria); situacaoTributaria = null; } }
		public int? IdClasseTributaria { get => idClasseTributaria; set { if (idClasseTributaria == value) { return; } idClasseTributaria = value; OnPropertyChanged(NomesDePropriedades.ClasseTributaria); OnPropertyChanged(NomesDePropriedades.IdClasseTributaria); classeTributaria = null; } }
		public int? IdServicoISS { get => _idServicoISS; set { if (_idServicoISS == value) { return; } _idServicoISS = value; OnPropertyChanged(NomesDePropriedades.IdServicoISS); } }
		public SituacaoTributariaBO SituacaoTributaria
		{
			get
			{
				if (situacaoTributaria != null) { return situacaoTributaria; }
				if (!idSituacaoTributaria.HasValue) { return null; }
				// Only a non-null id with nothing cached reaches the repository, and a missing
				// record throws instead of returning null, so a null from this getter always means
				// there is no id.
				situacaoTributaria = repositorio.SituacoesTributarias.ConsultaSituacaoTributaria(idSituacaoTributaria.Value);
				if (situacaoTributaria == null)
				{
					throw new Exception(string.Format("Situacao tributária {0} não encontrada!", idSituacaoTributaria));
				}
				// Keeps any repository the loaded object already has and fills only a missing one,
				// so the loaded object can do its own lazy reads.
				situacaoTributaria.Repositorio = situacaoTributaria.Repositorio ?? repositorio;
				return situacaoTributaria;
			}
		}
		public ClasseTributariaBO ClasseTributaria
		{
			get
			{
				if (classeTributaria != null) { return classeTributaria; }
				if (!idClasseTributaria.HasValue) { return null; }
				classeTributaria = repositorio.ClassesTributarias.ConsultaClasseTributaria(idClasseTributaria.Value);
				if (classeTributaria == null)
				{
					throw new Exception(string.Format("Classe tributária {0} não encontrada!", idClasseTributaria));
				}
				classeTributaria.Repositorio = classeTributaria.Repositorio ?? repositorio;
				return classeTributaria;
			}
		}

		/// <summary>
		/// A null nested DTO becomes a null id. For example, a DTO without ClasseTributaria leaves
		/// IdClasseTributaria null, and ClasseTributaria then reads as null. IdServicoISS is not
		/// touched here.
		/// </summary>
		public void Atualiza(ServicoNbsDTO servicoDTO)
		{
			this.Id = servicoDTO.Id;
			this.TimeStamp = servicoDTO.TimeStamp;
			this.Codigo = servicoDTO.Codigo;
			this.Nome = servicoDTO.Nome;
			this.IndOp = servicoDTO.IndOp;
			this.IdSituacaoTributaria = servicoDTO.SituacaoTributaria?.Id;
			this.IdClasseTributaria = servicoDTO.ClasseTributaria?.Id;
		}
	}
}
