using Domain.interfaces;
using DataAccess.Context;

namespace DataAccess.Reader
{
	/// <summary>
	/// Reader class for fixed-asset items used in integration.
	/// </summary>
	public class ItemDeImobilizadoIntegracaoReader : BasicReader
	{
	}
}
