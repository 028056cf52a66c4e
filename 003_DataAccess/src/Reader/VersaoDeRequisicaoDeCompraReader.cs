using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Compras;
using Domain.interfaces;
using Newtonsoft.Json;

namespace DataAccess.Reader
{
	public class VersaoDeRequisicaoDeCompraReader: BasicReader
	{
		/// <summary>
		/// Each reader instance creates its own repository context.
		/// </summary>
		readonly IRepositorio repositorio = new Context.Repositorio();

		public VersaoDeRequisicaoDeCompraReader() { }

		/// <summary>
		/// The requisition as it was saved in that version, or null when it has no such version.
		/// </summary>
		public RequisicaoDeCompraDTO ConsultaVersaoDeRequisicao(int idRequisicao, int numeroDaVersao)
		{
			string dados = Db.GetTable<VersaoDeRequisicaoDeCompraEntity>()
			                 .Where(v => v.IdRequisicao == idRequisicao && v.NumeroDaVersao == numeroDaVersao)
			                 .Select(v => v.Dados)
			                 .FirstOrDefault();
			return dados == null ? null : JsonConvert.DeserializeObject<RequisicaoDeCompraDTO>(dados);
		}
	}
}
