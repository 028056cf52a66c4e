/*
 * Declares a WCF contract for fixed-asset administration: categories, items, maintenance
 * summaries, reports, depreciation settings and rural properties. It has no WebInvoke bindings, so
 * parameters keep their real types (int, bool, DateTime, nullable values, IEnumerable) and are
 * carried by the data contract serializer instead of as path strings. Operations that return void
 * report problems only as faults.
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
using DataTransfer;
using DataTransfer.Erros;
using BusinessObjects.Imobilizados.Imoveis;
using BusinessObjects.Imobilizados.Depreciacoes;

namespace VeldeVik.services
{
  [ServiceContract]
  public interface IImobilizadoService
  {
    #region CATEGORIAS_DE_IMOBILIZADO 

    [OperationContract]
    IEnumerable<CategoriaDeImobilizado> ListaCategoriasDeImobilizado(string sessionId);

    /// <summary>
    /// This returns the same category listing as the operation above, but as
    /// CategoriaDeImobilizadoDTO instead of the entity type.
    /// </summary>
    [OperationContract]
    IEnumerable<CategoriaDeImobilizadoDTO> ListaCategoriasDeImobilizadoDTO(string sessionId);

    [OperationContract]
    CategoriaDeImobilizado ConsultaCategoriaDeImobilizado(string sessionId, int idCategoria);

    [OperationContract]
    CategoriaDeImobilizado SalvaCategoriaDeImobilizado(string sessionId,
                                                        CategoriaDeImobilizado categoria);

    /// <summary>
    /// Deletion takes the whole category object, not just its id.
    /// </summary>
    [OperationContract]
    void ExcluiCategoriaDeImobilizado(string sessionId,
                                      CategoriaDeImobilizado categoria);

    #endregion

    #region ITENS_DE_IMOBILIZADO

    /// <summary>
    /// The two flags choose active and/or inactive items. The contract does not say what passing
    /// both as false returns.
    /// </summary>
    [OperationContract]
    List<ItemDeImobilizadoDTO> ListaItensDeImobilizado(string sessionId, bool incluirAtivos, bool incluirInativos);

    /// <summary>
    /// Consulta os Itens que consomem Combustível
    /// Consumidores (Máquinas / Equipamento) são cadastrados no cadastro de bens, mais precisamente na ficha de
    /// parâmetros Técnicos da Categoria
    /// </summary>
    [OperationContract]
    List<ItemDeImobilizadoDTO> ListaItensQueConsomemCombustivel(string sessionId);

    /// <summary>
    /// Unlike the other item lists, this one is limited to a single company through idEmpresa.
    /// </summary>
    [OperationContract]
    List<ItemDeImobilizadoDTO> ListaItensDeImobilizadoQueNaoPossuemComponentes(string sessionId, int idEmpresa);

    [OperationContract]
    ItemDeImobilizadoDTO ConsultaItemDeImobilizado(string sessionId, int idItem);

    /// <summary>
    /// Saving returns an IdentificadorDTO rather than the saved item, so a caller needing the full
    /// record calls ConsultaItemDeImobilizado next.
    /// </summary>
    [OperationContract]
    IdentificadorDTO SalvaItemDeImobilizado(string sessionId, ItemDeImobilizadoDTO itemDTO);

    /// <summary>
    /// dataDeReferencia is the point in time at which the reset applies.
    /// </summary>
    [OperationContract]
    void ZeraHorimetroOdometro(string sessionId, int idItemDeImobilizado, DateTime dataDeReferencia);

    #endregion

    #region MANUTENCOES DE ATIVO FIXO

    [OperationContract]
    SinteseDasManutencoesDoAtivoFixoDTO ConsultaSinteseDasManutencoesDoAtivoFixo(string sessionId,
                                                                                FiltroSinteseDasManutencoesDoAtivoFixoDTO filtro);

    #endregion

    #region RELATORIOS

    [OperationContract]
    ImobilizadoPorUnidadeDeNegocioDTO MontaRelatorioDoImobilizadoPorUnidadeDeNegocio(string sessionId,
                                                                                     IEnumerable<int> idsEmpresas,
                                                                                     IEnumerable<int> idsUnidadesDeNegocio);

    #endregion

    #region DEPRECIACOES

    [OperationContract]
    void ContabilizaDepreciacoes(string sessionId, ContabilizacaoDeDepreciacoesDTO contabilizacao);

    /// <summary>
    /// Both filters are nullable, so a caller may leave out the agricultural year or the reference
    /// date. The contract does not define how a null filter is handled.
    /// </summary>
    [OperationContract]
    void ExcluiContabilizacaoDeDepreciacoes(string sessionId, int? idAnoAgricola, DateTime? dataDeReferencia, IEnumerable<int> idsItensDeImobilizado);

    /// <summary>
    /// Frequency is a plain string here, not an enum, so its valid values are checked only inside
    /// the implementation.
    /// </summary>
    [OperationContract]
    void SalvaFrequenciaDeDepreciacao(string sessionId, IEnumerable<int> idsItens, string frequencia);

    /// <summary>
    /// vidaUtil is nullable, so null can be sent for the whole batch of items.
    /// </summary>
    [OperationContract]
    void SalvaVidaUtil(string sessionId, IEnumerable<int> idsItens, int? vidaUtil);

    [OperationContract]
    void SalvaCentroDeCustoDepreciacao(string sessionId, IEnumerable<int> idsItens, int? idCentroDeCustoDepreciacao);

    #endregion

    #region IMOVEIS

    [OperationContract]
    ImoveisRuraisDTO ListaImoveisRurais(string sessionId,
                                        FiltroDeImoveisRuraisDTO filtro);

    [OperationContract]
    ImoveisRuraisDTO ListaImoveisHabilitadosParaLancamentos(string sessionId,
                                                            int idEmpresa);

    [OperationContract]
    ImovelRuralDTO ConsultaImovelRural(string sessionId,
                                        int idImovel);

    [OperationContract]
    IdentificadorDTO SalvaImovelRural(string sessionId,
                                      ImovelRuralDTO imovelDTO);

    /// <summary>
    /// Rural properties are deleted in batch by id, whereas categories are deleted by object.
    /// </summary>
    [OperationContract]
    void ExcluiImoveisRurais(string sessionId,
                             IEnumerable<int> idsImoveis);

    #endregion
  }
}
