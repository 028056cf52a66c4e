using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The list of ISS services sent to the client.
    /// </summary>
    public class ServicosISSDTO
    {
        public List<ServicoISSDTO> Servicos { get; set; }
    }
}
