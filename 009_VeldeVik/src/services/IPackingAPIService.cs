/*
 * Declares the WCF REST contract for the packing-house side of the API. Each operation ties an
 * HTTP verb and a UriTemplate to a method, and every route carries the caller's sessionId as its
 * own path segment. GET operations take all their input from path segments, which WCF binds to the
 * string parameters, so ids, years, months and dates arrive as text, not numbers. POST operations
 * receive the raw request body as a Stream that WCF passes through without deserializing, so JSON
 * parsing is left to the implementing class. Every operation returns an ApiResponseDTO serialized
 * as JSON.
 */
using DataAccess.facade;
using DataTransfer.DTO;
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace VeldeVik.services
{
    /// <summary>
    /// The WebInvoke routes only take effect when the implementing service is hosted with
    /// webHttpBinding or WebHttpBehavior; under a SOAP binding only the OperationContract shapes
    /// apply.
    /// </summary>
    [ServiceContract]
    public interface IPackingAPIService
    {
        /// <summary>
        /// The {sessionId} variable binds by name to the parameter of the same name. WCF checks
        /// this when the service opens, so renaming either the route variable or the parameter
        /// without the other stops the service from starting.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/PackingHouses/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaPackingHouses(string sessionId);

        /// <summary>
        /// The singular literal PackingHouse keeps this two-variable route apart from the plural
        /// PackingHouses list route above.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/PackingHouse/{sessionId}/{idPacking}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaPackingHouse(string sessionId, string idPacking);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Embaladeiras/ListaEmbaladeiras/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaEmbaladeiras(string sessionId);

        /// <summary>
        /// The Stream must be the only body parameter. WCF does not allow a second body parameter
        /// next to a raw Stream, so any extra input has to come from the URL or from inside the
        /// JSON.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Embaladeiras/SalvaEmbaladeira/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaEmbaladeira(string sessionId, Stream inputStream);

        /// <summary>
        /// idEmbaladeira is matched as plain text, and nothing in the route limits it to digits.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Embaladeira/{sessionId}/{idEmbaladeira}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaEmbaladeira(string sessionId, string idEmbaladeira);

        /// <summary>
        /// Because the body parameter is a Stream, WCF hands over the bytes unparsed whatever
        /// RequestFormat says. The records to delete are read from the body, not the URL, and this
        /// route sits at the root rather than under /Embaladeiras.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ExcluiEmbaladeiras/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiEmbaladeiras(string sessionId, Stream inputStream);

        /// <summary>
        /// This route takes no filter, because its only input is the session segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/MetasDeProducao/ListaMetasDeProducao/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaMetasDeProducao(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/MetaDeProducao/{sessionId}/{idMeta}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaMetaDeProducao(string sessionId, string idMeta);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MetasDeProducao/SalvaMetaDeProducao/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaMetaDeProducao(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MetasDeProducao/ExcluiMetasDeProducao/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiMetasDeProducao(string sessionId, Stream inputStream);

        /// <summary>
        /// This list operation uses POST because its criteria are read from the JSON body, so it
        /// cannot be called with a plain GET URL.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MetasDeEmbaladeiras/ListaMetasDeEmbaladeiras/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaMetasDeEmbaladeiras(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/MetaDeEmbaladeira/{sessionId}/{idMeta}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaMetaDeEmbaladeira(string sessionId, string idMeta);

        /// <summary>
        /// The Lanca and Exclui routes for packer targets both take their data from the body, so
        /// the two differ only by their literal segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MetasDeEmbaladeiras/LancaMetasDeEmbaladeiras/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO LancaMetasDeEmbaladeiras(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MetasDeEmbaladeiras/ExcluiMetasDeEmbaladeiras/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiMetasDeEmbaladeiras(string sessionId, Stream inputStream);

        /// <summary>
        /// The save route lives under /OrdensDeProducao, while the delete route further down sits
        /// at the root as /ExcluiOrdensDeProducao.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OrdensDeProducao/SalvaOrdemDeProducao/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaOrdemDeProducao(string sessionId, Stream inputStream);

        /// <summary>
        /// The literal ListaArvore differs from the literal Lista, so this route never collides
        /// with the three Lista routes below.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeProducao/ListaArvore/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaArvoreDeOrdensDeProducaoPacking(string sessionId);

        /// <summary>
        /// The three Lista routes share one prefix and are told apart only by segment count. Two
        /// variables after Lista reach this method, three reach ListaOrdensDeProducaoAno and four
        /// reach ListaOrdensDeProducaoMes. For example, /OrdensDeProducao/Lista/s1/7 reaches this
        /// method with idPacking set to 7.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeProducao/Lista/{sessionId}/{idPacking}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaOrdensDeProducaoPacking(string sessionId, string idPacking);

        /// <summary>
        /// ano arrives as text, and the route does not restrict it to digits.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeProducao/Lista/{sessionId}/{idPacking}/{ano}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaOrdensDeProducaoAno(string sessionId, string idPacking, string ano);

        /// <summary>
        /// mes is a separate segment after ano, so a request with a month must also include the
        /// year.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeProducao/Lista/{sessionId}/{idPacking}/{ano}/{mes}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaOrdensDeProducaoMes(string sessionId, string idPacking, string ano, string mes);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdemDeProducao/{sessionId}/{idOrdem}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaOrdemDeProducao(string sessionId, string idOrdem);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ExcluiOrdensDeProducao/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiOrdensDeProducao(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is read as raw JSON. Saving and deleting an entry use sibling literals under
        /// /EntradaDeMateriaPrima.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/EntradaDeMateriaPrima/SalvaEntrada/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaEntrada(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/EntradaDeMateriaPrima/ExcluiEntrada/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiEntrada(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/FichasTecnicas/SalvaFicha/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaFichaTecnica(string sessionId, Stream inputStream);

        /// <summary>
        /// This GET route has one segment after FichasTecnicas, so it does not shadow the longer
        /// FichasTecnicas routes. Each of those matches only when its second literal, such as Ficha
        /// or FichasPeloProduto, is present.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/FichasTecnicas/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaFichasTecnicas(string sessionId);


        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/FichasTecnicas/FichasPeloProduto/{sessionId}/{idProduto}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaFichasTecnicasPeloProduto(string sessionId, string idProduto);

        /// <summary>
        /// FichasDaOrdem is keyed by an order id, while FichasPeloProduto above is keyed by a
        /// product id. Both are text path values.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/FichasTecnicas/FichasDaOrdem/{sessionId}/{idOrdem}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaFichasTecnicasDaOrdem(string sessionId, string idOrdem);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/FichasTecnicas/Ficha/{sessionId}/{idFicha}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaFichaTecnica(string sessionId, string idFicha);

        /// <summary>
        /// descricao is matched as one path segment, so the caller must percent-encode a
        /// description that contains spaces or reserved characters.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/FichasTecnicas/FichaPelaDescricao/{sessionId}/{descricao}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaFichaTecnicaPelaDescricao(string sessionId, string descricao);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/FichasTecnicas/ExcluiFichas/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiFichasTecnicas(string sessionId, Stream inputStream);

        /// <summary>
        /// The plural and singular save routes are separate operations with separate paths, and
        /// both take the pallet data as a raw body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RegistroDaProducao/SalvaPalletsDaProducao/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaPalletsDaProducao(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RegistroDaProducao/SalvaPalletDaProducao/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaPalletDaProducao(string sessionId, Stream inputStream);

        /// <summary>
        /// This route has three segments after the leading slash, while the
        /// ConsultaPalletDaProducao and GeraIdsDeNovasCaixas routes have four, so the variable
        /// idOrdem cannot swallow those literals.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/RegistroDaProducao/{sessionId}/{idOrdem}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaPalletsDaProducao(string sessionId, string idOrdem);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/RegistroDaProducao/ConsultaPalletDaProducao/{sessionId}/{idPallet}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaPalletDaProducao(string sessionId, string idPallet);

        /// <summary>
        /// numeroDeIds is a string path value. The route accepts any text here, so how many ids are
        /// produced depends on how the implementation reads it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/RegistroDaProducao/GeraIdsDeNovasCaixas/{sessionId}/{numeroDeIds}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO GeraIdsDeNovasCaixas(string sessionId, string numeroDeIds);

        /// <summary>
        /// The route literal is RemoveCaixas while the method is RemoveCaixasDosPallets. Clients
        /// call the route, and WCF dispatches to the method through the UriTemplate.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RegistroDaProducao/RemoveCaixas/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RemoveCaixasDosPallets(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RegistroDaProducao/DeletaPalletsDaProducao/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO DeletaPalletsDaProducao(string sessionId, Stream inputStream);

        /// <summary>
        /// The route literal ReprocessaPallets differs from the method name
        /// ReprocessaPalletsDaOrdem. The order and pallets to reprocess come from the body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RegistroDaProducao/ReprocessaPallets/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ReprocessaPalletsDaOrdem(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Expedicoes/SalvaExpedicao/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaExpedicao(string sessionId, Stream inputStream);

        /// <summary>
        /// ConsultaExpedicao and NotaDeRemessa below take the same idExpedicao key under different
        /// literals.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Expedicoes/ConsultaExpedicao/{sessionId}/{idExpedicao}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaExpedicao(string sessionId, string idExpedicao);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Expedicoes/NotaDeRemessa/{sessionId}/{idExpedicao}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaNotaDeRemessaDeUva(string sessionId, string idExpedicao);

        /// <summary>
        /// This save route and the GET route below have the same segment count, so they are told
        /// apart only by HTTP method. A GET to the save path would reach ListaConfirmacoesDeEntrega
        /// with sessionId set to the text SalvaConfirmacoesDeEntrega.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Confirmacoes/SalvaConfirmacoesDeEntrega/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaConfirmacoesDeEntrega(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Confirmacoes/{sessionId}/{idOrdem}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaConfirmacoesDeEntrega(string sessionId, string idOrdem);

        /// <summary>
        /// This route has the same kind of overlap as the Confirmacoes pair. It is a GET, and the
        /// SalvaDescartes route below is a POST of equal length, so only the verb keeps them apart.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Descartes/{sessionId}/{idOrdem}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaDescartes(string sessionId, string idOrdem);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Descartes/SalvaDescartes/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaDescartes(string sessionId, Stream inputStream);

        /// <summary>
        /// Exit invoices can only be saved through this contract, because no list or query route
        /// for them is declared here.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/NotasFiscaisDeSaida/SalvaNota/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaNota(string sessionId, Stream inputStream);

        /// <summary>
        /// This report and the two that follow are POSTs whose filter criteria are read from the
        /// JSON body, not from the URL.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ProducaoEPremioDasEmbaladeiras/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaProducaoEPremioDasEmbaladeiras(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ProducaoDasEmbaladeirasPorTamanhoDeCaixa/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaProducaoDasEmbaladeirasPorTamanhoDeCaixa(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ProducaoPorParcela/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaProducaoPorParcela(string sessionId, Stream inputStream);

        /// <summary>
        /// dataDaProducao travels as a path segment, so a date written with '/' would split into
        /// extra segments and fail to match this three-variable route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/RankingDasEmbaladeiras/{sessionId}/{dataDaProducao}/{idPackingHouse}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO GeraRankingDasEmbaladeiras(string sessionId, string dataDaProducao, string idPackingHouse);
    }
}
