/*
 * Maps one ParametroDeSistema row to LINQ to SQL with a Nome, a Descricao, a Valor and a Protegido
 * flag. The text setters compare ordinally, so a change of letter case alone is stored and
 * notified.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ParametroDeSistema: a named setting of the company database whose value is
	/// kept as text.
	/// </summary>
	[Table(Name = "ParametroDeSistema")]
	public class ParametroDeSistemaEntity : BasicEntity
	{
		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public override int Id
		{
			get => mId;
			set
			{
				if (mId == value) return;
				mId = value;
				NotifyPropertyChanged(nameof(Id));
			}
		}

		[Column(IsVersion = true)]
		public override byte[] TimeStamp
		{
			get => mTimeStamp;
			set
			{
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(nameof(TimeStamp));
			}
		}

		[Column]
		public string Nome
		{
			get => mNome;
			set
			{
				if (String.Equals(mNome, value, StringComparison.Ordinal)) return;
				mNome = value;
				NotifyPropertyChanged(nameof(Nome));
			}
		}

		[Column]
		public string Descricao
		{
			get => mDescricao;
			set
			{
				if (String.Equals(mDescricao, value, StringComparison.Ordinal)) return;
				mDescricao = value;
				NotifyPropertyChanged(nameof(Descricao));
			}
		}

		/// <summary>
		/// Valor is a string, so a number, date or flag kept here has to be parsed by whoever reads
		/// it. An empty string and null are different values, so switching between them notifies.
		/// </summary>
		[Column]
		public string Valor
		{
			get => mValor;
			set
			{
				if (String.Equals(mValor, value, StringComparison.Ordinal)) return;
				mValor = value;
				NotifyPropertyChanged(nameof(Valor));
			}
		}

		/// <summary>
		/// Protegido is only stored here. This entity does not stop Valor or Nome from changing
		/// when Protegido is true.
		/// </summary>
		[Column]
		public bool Protegido
		{
			get => mProtegido;
			set
			{
				if (mProtegido == value) return;
				mProtegido = value;
				NotifyPropertyChanged(nameof(Protegido));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private string mDescricao;
		private string mValor;
		private bool mProtegido;
	}
}
