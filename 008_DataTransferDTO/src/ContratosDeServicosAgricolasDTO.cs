/*
 * Lists agricultural service contracts flat, each carrying its company and supplier as names
 * rather than ids, so the list can be shown without further lookups.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The agricultural service contracts, with the names of their company and supplier.
    /// </summary>
    public class ContratosDeServicosAgricolasDTO
    {
        public List<ContratoDTO> Contratos { get; set; }

        public class ContratoDTO
        {
            public int Id { get; set; }
            public string NumeroContrato { get; set; }
            public string NomeDaEmpresa { get; set; }
            public string NomeDoFornecedor { get; set; }
            public DateTime DataInicio { get; set; }
            /// <summary>
            /// DataTermino is never null here, unlike the nullable end date of
            /// ContratoDeServicosDTO.
            /// </summary>
            public DateTime DataTermino { get; set; }
            public string Observacao { get; set; }
            public string Situacao { get; set; }
        }
    }
}
