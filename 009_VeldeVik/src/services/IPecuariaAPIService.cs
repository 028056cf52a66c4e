/*
 * Declares the WCF REST contract for the livestock side of the API, following the same pattern as
 * the packing contract. Every route carries sessionId, path values bind as strings, and POST
 * bodies arrive as an unparsed Stream. Each operation returns an ApiResponseDTO serialized as
 * JSON. Reads keyed by an id use GET, while saves, deletions and filtered lists read their input
 * from the body.
 */
using DataTransfer.DTO;
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace VeldeVik.services
{
    [ServiceContract]
    public interface IPecuariaAPIService
    {
        /// <summary>
        /// codigo is looked up as text and matched as one path segment, so reserved characters must
        /// be percent-encoded.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Animais/ConsultaPeloCodigo/{sessionId}/{codigo}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaAnimalPeloCodigo(string sessionId, string codigo);
        
        /// <summary>
        /// All six path variables are required, because no defaults are declared and a missing
        /// segment means the route does not match. The two dates are path segments, so a format
        /// containing '/' would break the match.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/MovimentosDeRebanho/{sessionId}/{idLocal}/{idLote}/{idEmpresaGTA}/{dataInicial}/{dataFinal}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaMovimentosDeRebanho(string sessionId, string idLocal, string idLote, string idEmpresaGTA, string dataInicial, string dataFinal);

        /// <summary>
        /// The Movimento literal plus two variables gives a shape distinct from the six-variable
        /// list route above.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/MovimentosDeRebanho/Movimento/{sessionId}/{idMovimento}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaMovimentoDeRebanho(string sessionId, string idMovimento);

        /// <summary>
        /// The save route uses the singular MovimentoDeRebanho prefix, while list, query and delete
        /// use the plural MovimentosDeRebanho, so the prefixes are not interchangeable.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MovimentoDeRebanho/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaMovimentoDeRebanho(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MovimentosDeRebanho/Exclui/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiMovimentosDeRebanho(string sessionId,  Stream inputStream);
        
        /// <summary>
        /// The transfer is sent as a JSON body, and no other route in this contract reads or
        /// deletes transfers.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/TransferenciaDeAnimais/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaTransferenciaDeAnimais(string sessionId, Stream inputStream);
        
        /// <summary>
        /// data is a single path segment, so a date written with '/' would not match this route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/AnimaisEmEstoque/Lista/{sessionId}/{idLocal}/{idLote}/{data}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaAnimaisEmEstoque(string sessionId, string idLocal, string idLote, string data);
        
        /// <summary>
        /// This list operation uses POST because its filter is read from the body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ListaConsumosDeRacoes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaConsumosDeRacoes(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/ConsumoDeRacoes/{sessionId}/{idConsumo}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaConsumoDeRacoes(string sessionId, string idConsumo);
        
        /// <summary>
        /// This save route and ListaConsumosDeRacoes sit at the root rather than under a shared
        /// prefix.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SalvaConsumoDeRacoes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaConsumoDeRacoes(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DesempenhoPorAnimal/Lista/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaDesempenhoPorAnimal(string sessionId, Stream inputStream);

        /// <summary>
        /// idAnimal is text in the path, so conversion to a key is left to the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/CustosDeAnimal/Consulta/{sessionId}/{idAnimal}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaCustosDeAnimal(string sessionId, string idAnimal);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Lotes/LotesDoLocal/{sessionId}/{idLocal}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaLotesDoLocal(string sessionId, string idLocal);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Lotes/Lote/{sessionId}/{idLote}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaLote(string sessionId, string idLote);

        /// <summary>
        /// The lookup by number reads that number from the body, unlike ConsultaLote above, which
        /// takes its id from the path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Lotes/ConsultaLotePorNumero/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaLotePorNumero(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Lotes/SalvaLote/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaLote(string sessionId, Stream inputStream);

        /// <summary>
        /// The deletion takes its target from the body rather than from the path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Lotes/ExcluiLote/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiLote(string sessionId, Stream inputStream);
    }
}
