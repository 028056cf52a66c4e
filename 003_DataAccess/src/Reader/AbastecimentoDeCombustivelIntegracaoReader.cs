using Domain;
using DataTransfer;
using Domain.Exceptions;
using DataAccess.Entity;
using Constants.enums;
using DataTransfer.DTO.Integration;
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
