/*
 * Maps one imported file: its type, year and month, file name, raw bytes, the time of import and,
 * optionally, the user who imported it.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ImportacaoDeDados: an imported file.
	/// </summary>
	[Table(Name = "ImportacaoDeDados")]
	public class ImportacaoDeDadosEntity : BasicEntity
	{
		private int mId;
		private byte[] mTimeStamp;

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

		/// <summary>
		/// Unlike Id and TimeStamp, these columns are auto-properties, so assigning them raises no
		/// change notification.
		/// </summary>
		[Column]
		public string Tipo { get; set; }

		[Column]
		public int Ano { get; set; }

		[Column]
		public int Mes { get; set; }

		[Column]
		public string NomeDoArquivo { get; set; }

		[Column]
		public byte[] Conteudo { get; set; }

		[Column]
		public DateTime DataEHora { get; set; }

		/// <summary>
		/// This is nullable, so an import row may carry no user.
		/// </summary>
		[Column]
		public int? IdUsuario { get; set; }
	}
}
