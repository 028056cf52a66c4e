namespace DataTransfer.DTO
{
	/// <summary>
	/// Classe de transferência para a visão "APR_VIS_Estoque_SaldoEmEstoquePorAnoDeBalanco".
	/// Classes de tranferência representam dados de tabelas, visões e/ou comandos diretamente 
	/// transportados ou convertidos para C#.
	/// </summary>
	public class SaldoEmEstoquePorAnoDeBalancoDTO
	{	
		#region Propriedades
		/// <summary>
		/// One row per balance year, location, item, unit of measure and ledger account; together
		/// these keys identify the row, and the quantity and value columns below are totals for
		/// that combination.
		/// </summary>
		public int AnoDeBalanco { get; set; }
		public int IdLocal { get; set; }
		public int IdItem { get; set; }
		public int IdUnidadeDeMedida { get; set; }
		public int IdContaContabil { get; set; }
		public decimal QuantidadeEntradas { get; set; }
		public decimal QuantidadeSaidas { get; set; }
		public decimal QuantidadeSaldo { get; set; }
		public decimal ValorEntradas { get; set; }
		public decimal ValorSaidas { get; set; }
		public decimal ValorSaldo { get; set; }
		#endregion
	}
}
