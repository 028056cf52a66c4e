using Domain.Compras.RequisicaoDeCompraBO;
using Domain.interfaces;

namespace DataAccess.Reader
{
	public class VersaoDeRequisicaoDeCompraReader: BasicReader
	{
		/// <summary>
		/// Each reader instance creates its own repository context.
		/// </summary>
		readonly IRepositorio repositorio = new Context.Repositorio();

		public VersaoDeRequisicaoDeCompraReader() { }
	}
}
