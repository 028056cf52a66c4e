namespace DataTransfer.DTO
{
	/// <summary>
	/// Classe de transferência para a visão "APR_VIS_Vendas_SumarioDeVendasPorAnoDeBalanco.
	/// Classes de tranferência representam dados de tabelas, visões e/ou comandos diretamente 
	/// transportados ou convertidos para C#.
	/// </summary>
	public class SumarioDeVendasPorAnoDeBalancoDTO
	{										
		#region Propriedades
		/// <summary>
		/// Rows are keyed by company, stock item, business unit and balance year; DataFinal is a
		/// non-nullable DateTime, so a null from the view cannot be carried here.
		/// </summary>
		public int IdEmpresa { get; set; }
		public int IdItemDeEstoque { get; set; }
		public int IdUnidadeDeNegocio { get; set; }
		public int AnoDeBalanco { get; set; }
		public System.DateTime DataFinal { get; set; }
		public decimal Quantidade { get; set; }
		#endregion
	}
}
