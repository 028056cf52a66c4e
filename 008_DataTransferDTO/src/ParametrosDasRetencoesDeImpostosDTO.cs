using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The system parameters of the tax withholdings, saved together.
    /// </summary>
    public class ParametrosDasRetencoesDeImpostosDTO
    {
        public List<ParametroDeSistemaDTO> Parametros { get; set; }
    }
}
