/*
 * Declares a WCF contract for integration administration: fleet-integration parameters, reads and
 * exceptions, plus data imports and exports. It has no WebInvoke bindings, so it uses typed
 * parameters such as DateTime, int and IEnumerable. Every operation takes a session id first.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ServiceModel;
using System.ServiceModel.Web;

using Constants;
using Domain.entity;
using System.Xml.Serialization;
using VeldeVik.services.protocol;
using DataTransfer.DTO;
using System.ServiceModel.Channels;
using RestSharp;
using BusinessObjects.Integracao.OrcadoRealizado;
using DataTransfer;
using DataTransfer.Erros;
using DataTransfer.Integracao;
using DataTransfer.Proxy;

namespace VeldeVik.services
{
  [ServiceContract]
  public interface IIntegracaoService
  {
    #region FROTAS

    [OperationContract]
    ParametrosDeIntegracaoFrotasDTO ConsultaParametrosDeIntegracaoFrotas(string sessionId);

    /// <summary>
    /// Takes the same DTO type that ConsultaParametrosDeIntegracaoFrotas returns, so callers can
    /// read, modify and save the parameters back.
    /// </summary>
    [OperationContract]
    void SalvaParametrosDeIntegracaoDORNEVO(string sessionId, ParametrosDeIntegracaoFrotasDTO parametros);

    /// <summary>
    /// Only the nested Origem part of the parameters is needed to test the source database
    /// connection.
    /// </summary>
    [OperationContract]
    void TestaConexaoComBancoDeDadosDeOrigem(string sessionId, ParametrosDeIntegracaoFrotasDTO.Origem origem);

    [OperationContract]
    List<RegraDeContabilizacaoDeComprasJMKDTO> ListaRegrasDeContabilizacaoDeCompraDORNEVO(string sessionId);

    /// <summary>
    /// The read list is filtered by a DateTime range that the caller supplies.
    /// </summary>
    [OperationContract]
    List<LeituraFrotasProxy> ListaLeiturasFrotas(string sessionId, DateTime dataInicial, DateTime dataFinal);

    [OperationContract]
    int RealizaLeituraImediataFrotas(string sessionId);

    [OperationContract]
    List<ExcecaoFrotasProxy> ListaExcecoesFrotas(string sessionId);

    /// <summary>
    /// Reprocesses a batch of exception ids. ListaExcecoesFrotas is the only operation here that
    /// exposes exception data.
    /// </summary>
    [OperationContract]
    void ReprocessaExcecoesFrotas(string sessionId, IEnumerable<int> idsExcecoes);

    #endregion 

    #region IMPORTAÇÕES

    [OperationContract]
    ArvoreDeImportacoesDeDadosDTO ListaArvoreDeImportacoesDeDados(string sessionId);

    /// <summary>
    /// Imports are listed by type string, year and month.
    /// </summary>
    [OperationContract]
    ImportacoesDeDadosDTO ListaImportacoesDeDados(string sessionId, string tipo, int ano, int mes);

    [OperationContract]
    ImportacaoDeDadosDTO ConsultaImportacaoDeDados(string sessionId, int idImportacao);

    /// <summary>
    /// Saving an import returns an int instead of the DTO.
    /// </summary>
    [OperationContract]
    int SalvaImportacaoDeDados(string sessionId, ImportacaoDeDadosDTO importacaoDTO);

    #endregion 

    #region EXPORTAÇÕES

    [OperationContract]
    ArvoreDeExportacoesDeDadosDTO ListaArvoreDeExportacoesDeDados(string sessionId);

    /// <summary>
    /// Exports are filtered like imports, plus a business-unit id.
    /// </summary>
    [OperationContract]
    ExportacoesDeDadosDTO ListaExportacoesDeDados(string sessionId, string tipo, int ano, int mes, int idUnidadeDeNegocio);

    [OperationContract]
    ExportacaoDeDadosDTO ConsultaExportacaoDeDados(string sessionId, int idExportacao);

    /// <summary>
    /// Payments and receipts are exported with the same parameter DTO, and each returns the
    /// resulting ExportacaoDeDadosDTO.
    /// </summary>
    [OperationContract]
    ExportacaoDeDadosDTO ExportaPagamentos(string sessionId, ParametrosDeExportacaoDeDadosDTO parametros);

    [OperationContract]
    ExportacaoDeDadosDTO ExportaRecebimentos(string sessionId, ParametrosDeExportacaoDeDadosDTO parametros);

    #endregion 
  }
}
