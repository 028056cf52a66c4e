using Domain;
using DataTransfer;
using DataAccess.Entity;
using DataTransfer.DTO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace DataAccess.Reader
{
    /// <summary>
    /// Integration reader for fuel supply; it declares no members of its own.
    /// </summary>
    public class AbastecimentoDeCombustivelIntegracaoReader : BasicReader
    {
    }
}
