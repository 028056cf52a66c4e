namespace DataTransfer.DTO
{
	/// <summary>
	/// Classe de transferência para a visão "APR_VIS_Producao_SumarioDeProducaoPorAnoDeBalanco.
	/// Classes de tranferência representam dados de tabelas, visões e/ou comandos diretamente 
	/// transportados ou convertidos para C#.
	/// </summary>
	public class SumarioDeProducaoPorAnoDeBalancoDTO
	{							
		#region Propriedades
		/// <summary>
		/// Holds one yearly production total: the Quantidade of a balance year, with no per-item,
		/// per-location or per-unit breakdown in this row.
		/// </summary>
		public int AnoDeBalanco { get; set; }
		public decimal Quantidade { get; set; }												
		#endregion
	}
}
