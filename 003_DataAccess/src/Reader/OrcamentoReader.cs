/*
 * Looks up one budget by number and version and projects it into an OrcamentoDTO. If several rows
 * share the same number and version, FirstOrDefault returns one of them without any ordering; if
 * none match, it returns null.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class OrcamentoReader : BasicReader
    {
        /// <summary>
        /// The budget of that number and version, or null.
        /// </summary>
        public OrcamentoDTO ConsultaOrcamentoPorNumeroEVersao(int numero, int versao)
        {
            return Db.GetTable<OrcamentoEntity>().Where(o => o.Numero == numero && o.Versao == versao)
                     .Select(o => new OrcamentoDTO { Id = o.Id, Numero = o.Numero, Versao = o.Versao, DataInicial = o.DataInicial, DataFinal = o.DataFinal })
                     .FirstOrDefault();
        }
    }
}
