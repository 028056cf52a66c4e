using DataAccess.Context;
using DataAccess.Reader;

using DataTransfer.DTO;
using DataTransfer.DTO.IntegracaoFrotas;
using DataTransfer.Proxy.FrotasAPI;

using Infra.TypeExtension;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel.Web;

using VeldeVik.localServices;

namespace VeldeVik.services
{
    /// <summary>
    /// REST service for the fleet system: the token names the database and the client's CNPJ the
    /// companies (every company of the database with that CNPJ) whose service orders, incoming
    /// invoices and service-order files are read. Dates are yyyyMMdd; a bad date answers 400 and
    /// any other failure 500, with the message as the body.
    /// </summary>
    public class IntegracaoFrotasService : IIntegracaoFrotasService
    {
        public List<OrdemDeServicoDTO> OrdensDeServicos(string token, string cnpjDoCliente, string dataInicial, string dataFinal)
        {
            try
            {
                var periodo = iniciaConsulta(token, dataInicial, dataFinal);

                return new OrdensDeServicosFrotasReader().ListaOrdens(new FiltroDeOrdensDeServicosFrotasDTO
                {
                    IdsEmpresas = idsDasEmpresas(cnpjDoCliente),
                    DataInicial = periodo.DataInicial,
                    DataFinal = periodo.DataFinal
                });
            }
            catch (Exception ex)
            {
                throw falha(ex);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public NotasFiscaisDeEntradaDTO NotasFiscaisDeEntrada(string token, string cnpjDoCliente, string dataInicial, string dataFinal)
        {
            try
            {
                var periodo = iniciaConsulta(token, dataInicial, dataFinal);

                // The reader takes in every company sharing the first one's CNPJ.
                return new NotasFiscaisDeEntradaReader().ListaNotasPorEmpresaEPeriodo(idsDasEmpresas(cnpjDoCliente).First(), periodo);
            }
            catch (Exception ex)
            {
                throw falha(ex);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public List<ArquivoDeOrdemDeServicoFrotasDTO> ListaArquivosDeOS(string token, string cnpjDoCliente, string numeroDaOS)
        {
            try
            {
                iniciaConsulta(token);

                var reader = new DocumentosVinculadosReader();

                return new OrdensDeServicosFrotasReader().ListaIdsDasOrdens(idsDasEmpresas(cnpjDoCliente), numeroDaOS)
                    .SelectMany(id => reader.ListaDocumentosVinculados(OrdensDeServicosFrotasReader.OrigemDosArquivos, id).Documentos)
                    .Select(arquivo => new ArquivoDeOrdemDeServicoFrotasDTO
                    {
                        Id = arquivo.Id,
                        Nome = arquivo.Nome,
                        Extensao = arquivo.Extensao,
                        DataEHora = arquivo.DataEHora
                    })
                    .ToList();
            }
            catch (Exception ex)
            {
                throw falha(ex);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The content of a file linked to a service order, with the content type of its
        /// extension.
        /// </summary>
        public Stream ConsultaArquivoDeOS(string token, string idArquivo)
        {
            try
            {
                iniciaConsulta(token);

                var arquivo = new ArquivosReader().ListaArquivos(new List<int> { idArquivo.ToInt() })
                                                  .FirstOrDefault(a => a.Origem == OrdensDeServicosFrotasReader.OrigemDosArquivos);

                if (arquivo == null)
                    throw new Exception("Arquivo não encontrado!");

                WebOperationContext.Current.OutgoingResponse.ContentType = System.Web.MimeMapping.GetMimeMapping(arquivo.Nome + arquivo.Extensao);

                return new MemoryStream(arquivo.Conteudo ?? new byte[0]);
            }
            catch (Exception ex)
            {
                throw falha(ex);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Opens the token's database and answers in JSON; with dates, checks them and answers the
        /// period.
        /// </summary>
        private PeriodoDTO iniciaConsulta(string token, string dataInicial = null, string dataFinal = null)
        {
            var databaseName = new ValidadorDeTokenDeAutenticacao().ValidaToken(token);

            WorkingUnit.InitWithoutSession(databaseName);

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

            if (dataInicial == null && dataFinal == null)
                return null;

            var dateIni = dataInicial.ToDateTime("yyyyMMdd");
            var dateFim = dataFinal.ToDateTime("yyyyMMdd");

            if (!dateIni.HasValue || !dateFim.HasValue)
                throw falha(new Exception("Datas inválidas."), HttpStatusCode.BadRequest);

            return new PeriodoDTO { DataInicial = dateIni.Value, DataFinal = dateFim.Value };
        }

        /// <summary>
        /// The HTTP fault of a failure: a fault already made passes as it is, any other becomes
        /// the status given (500 by default) with the message as the body. Mono's
        /// System.ServiceModel.Web has no WebFaultException, so there only this method fails
        /// (a TypeLoadException, answered as a 500) and the operations still run.
        /// </summary>
        private static Exception falha(Exception ex, HttpStatusCode codigo = HttpStatusCode.InternalServerError)
        {
            return ex as WebFaultException<string> ?? new WebFaultException<string>(ex.Message, codigo);
        }

        private List<int> idsDasEmpresas(string cnpjDoCliente)
        {
            var ids = new Repositorio().Empresas.ListaEmpresasPeloCnpjCpf(cnpjDoCliente).Select(e => e.Id).ToList();

            if (!ids.Any())
                throw new Exception("Empresa não cadastrada!");

            return ids;
        }
    }
}
