/*
 * Exposes the program's data to outside systems over HTTP. It has read endpoints that return lists
 * or CSV text, and write endpoints that save supplier invoices, purchase orders, order instalments
 * and material withdrawals. Every public method except ListaOrigensDeIntegracao first turns the
 * caller's token into a database name with ValidadorDeTokenDeAutenticacao, then opens a unit of
 * work for that database with WorkingUnit.InitWithoutSession, and closes it with
 * WorkingUnit.FinalizeWork in a finally block. Read methods pass the data from a reader class back
 * in one of three forms: a JSON string inside ApiResponseDTO, objects for the host to serialize,
 * or semicolon-separated text in a stream. Write methods do all their work in one WorkingUnit
 * transaction, run as a stored user with a session from SessionController, log each change through
 * TransacaoRealizadaService, and commit only after every save has succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using BusinessObjects.service;
using Constants.VO;
using DataAccess.Context;
using DataAccess.DBView;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain;
using Domain.Administracao;
using Domain.ContabilidadeGerencial;
using Domain.dto;
using Domain.Estoques;
using Domain.Evento;
using VeldeVik.localServices;
using Infra.TypeExtension;
using Newtonsoft.Json;
using System.Web;
using System.Globalization;
using System.Data.SqlTypes;
using System.Text;
using Domain.Compras;

namespace VeldeVik.services
{
    /// <summary>
    /// The class keeps no fields, so each call builds its own validator, reader or Repositorio and
    /// relies on WorkingUnit for the per-request database context. The code always opens that
    /// context with Init or InitWithoutSession before it creates any reader or Repositorio. Errors
    /// reach the caller in one of three forms, chosen by the return type: a DTO with IsSucesso
    /// false and the message, a WebFaultException built by falha, or the message itself written
    /// into the returned stream.
    /// </summary>
    public class IntegracaoAPIService : IIntegracaoAPIService
    {
        /// <summary>
        /// This is the only endpoint keyed by an existing session id rather than an integration
        /// token. The caller must already hold a session opened elsewhere in the program.
        /// </summary>
        public ApiResponseDTO ListaOrigensDeIntegracao(string sessionId)
        {
            // This check runs before the try block. If it throws, the exception goes to the host
            // as is instead of becoming an ApiResponseDTO, and FinalizeWork is not reached, which
            // fits because WorkingUnit.Init has not run yet.
            SessionController.ValidateSession(sessionId);

            try
            {
                // Init takes the session id, while every other method calls InitWithoutSession
                // with the database name taken from a token.
                WorkingUnit.Init(sessionId);

                var reader = new OrigemDeIntegracaoReader();

                var origens = reader.ListaOrigens();

                // Dados holds the list already serialized by Json.NET. Clients therefore receive a
                // JSON string nested inside the response object and must parse it a second time to
                // get the records.
                var response = new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(origens)
                };

                return response;
            }
            catch (Exception ex)
            {
                // Any failure, whether from Init, the reader or serialization, becomes IsSucesso
                // false with the exception's own message. The method returns normally in this case
                // instead of throwing.
                var response = new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };

                return response;
            }
            finally
            {
                // FinalizeWork runs on both success and failure, and it is paired with the Init
                // call above.
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The token check sits inside the try block, so a token that ValidaToken rejects by
        /// throwing produces a failed ApiResponseDTO that carries the validator's message.
        /// FinalizeWork still runs in that case, even though InitWithoutSession never did.
        /// </summary>
        public ApiResponseDTO ListaPerfisDeUsuarios(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                // The value that ValidaToken returns is used as the database name for the rest of
                // the request, so the token alone decides which database the profiles are read
                // from.
                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                var reader = new PerfilReader();

                var perfis = reader.ListaPerfis();

                var response = new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(perfis)
                };

                return response;
            }
            catch (Exception ex)
            {
                var response = new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };

                return response;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Follows the same path as ListaPerfisDeUsuarios, with BIDespesaReader as the source:
        /// validate the token, open the unit of work, read, serialize to Dados, and finalize in
        /// every case.
        /// </summary>
        public ApiResponseDTO ListaDespesas(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                var reader = new BIDespesaReader();

                var despesas = reader.ListaDespesas();

                var response = new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(despesas)
                };

                return response;
            }
            catch (Exception ex)
            {
                var response = new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };

                return response;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Reads the same BalancoDeLavouraReader data as ListaBalancosDeLavouras. Here the objects
        /// are serialized to JSON as they are, so dates and numbers keep Json.NET's formatting
        /// instead of the dd/MM/yyyy and culture-formatted text of the CSV version.
        /// </summary>
        public ApiResponseDTO ListaBalancosDeLavourasJson(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                var reader = new BalancoDeLavouraReader();

                var balancos = reader.ListaBalancos();

                var response = new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(balancos)
                };

                return response;
            }
            catch (Exception ex)
            {
                var response = new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };

                return response;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the objects themselves, so the WCF host serializes the list. Failures are thrown
        /// as web faults, not returned inside a DTO.
        /// </summary>
        public List<ContaAPagarIntegracaoDTO> ListaContasAPagar(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                // The content type is set only after the token and unit of work succeed. A fault
                // raised before this point leaves the type to the host.
                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var reader = new ContasAPagarIntegracaoReader();

                var contasAPagar = reader.ListaContasAPagar();

                return contasAPagar;
            }
            catch (Exception ex)
            {
                // Every failure, including a rejected token, is rethrown through falha as HTTP
                // 500, and the exception message becomes the fault body.
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Uses the same list-and-fault pattern as ListaContasAPagar, with
        /// ItemDeImobilizadoIntegracaoReader as the source.
        /// </summary>
        public List<ItemDeImobilizadoIntegracaoDTO> ListaItensDoImobilizado(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var reader = new ItemDeImobilizadoIntegracaoReader();

                var itens = reader.ListaItens();

                return itens;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The two dates are read in yyyyMMdd form and passed straight to the reader. Unlike
        /// ListaMovimentosDeEstoque, this method applies no order check and no length limit to the
        /// period.
        /// </summary>
        public List<AbastecimentoDeCombustivelIntegracaoDTO> ListaAbastecimentosDeCombustivel(string token, string dataInicial, string dataFinal)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();
                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);
                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                // The format text is passed to the ToDateTime extension. For example, "20240131"
                // matches the yyyyMMdd pattern for 31 January 2024. A result that has no value is
                // treated as bad input by the check below.
                var dateIni = dataInicial.ToDateTime("yyyyMMdd");
                var dateFim = dataFinal.ToDateTime("yyyyMMdd");

                if (!dateIni.HasValue || !dateFim.HasValue)
                {
                    // This fault is thrown inside the try block with status 400, so the catch
                    // clauses below decide whether it keeps that status.
                    throw falha("Datas inválidas.", HttpStatusCode.BadRequest);
                }

                var reader = new AbastecimentoDeCombustivelIntegracaoReader();

                var abastecimentos = reader.ListaAbastecimentos(dateIni.Value, dateFim.Value);

                return abastecimentos;
            }
            catch (FaultException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns stock records of all types. ListaEstoquesDePecas calls the same reader but
        /// filters by type.
        /// </summary>
        public List<EstoqueIntegracaoDTO> ListaEstoques(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var reader = new EstoqueIntegracaoReader();

                var estoques = reader.ListaEstoques();

                return estoques;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Uses EstoqueIntegracaoReader with a type filter instead of the full list.
        /// </summary>
        public List<EstoqueIntegracaoDTO> ListaEstoquesDePecas(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var reader = new EstoqueIntegracaoReader();

                // The filter holds two type ids, Peca and Combustivel, so fuel stocks are returned
                // together with part stocks.
                var tiposDePeca = new List<int>() { TipoDeEstoqueVO.Peca.Id, TipoDeEstoqueVO.Combustivel.Id };

                var estoques = reader.ListaEstoquesPorTipo(tiposDePeca);

                return estoques;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Checks the dates in three steps, each answered with 400 through falha: first that both
        /// parse, then that they are in order, then that the period is at most 90 days.
        /// </summary>
        public List<MovimentoDeEstoqueIntegracaoDTO> ListaMovimentosDeEstoque(string token, string dataInicial, string dataFinal)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();
                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var dateIni = dataInicial.ToDateTime("yyyyMMdd");
                var dateFim = dataFinal.ToDateTime("yyyyMMdd");

                if (!dateIni.HasValue || !dateFim.HasValue)
                {
                    throw falha("Datas inválidas.", HttpStatusCode.BadRequest);
                }

                // Both nullables have values at this point, so this is a plain date comparison.
                // For example, 20240301 to 20240201 is refused, while equal dates give a one-day
                // query.
                if (dateIni > dateFim)
                {
                    throw falha("Data inicial não pode ser maior que a data final.", HttpStatusCode.BadRequest);
                }

                // The span is measured by DiferencaEmDias. A span of 90 passes and 91 is refused.
                // The reader is not called for periods longer than that.
                if (dateIni.Value.DiferencaEmDias(dateFim.Value) > 90)
                {
                    throw falha("O período de consulta não pode ser maior que 90 dias.", HttpStatusCode.BadRequest);
                }

                var reader = new MovimentoDeEstoqueIntegracaoReader();

                // Both bounds are passed as parsed from yyyyMMdd, so the reader decides how the
                // time part of the final date is treated.
                var movimentos = reader.ListaMovimentosDoPeriodo(dateIni.Value, dateFim.Value);

                return movimentos;
            }
            catch (FaultException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Parses and checks the dates the same way as ListaAbastecimentosDeCombustivel: it
        /// requires only that both dates parse, with no order check or length limit.
        /// </summary>
        public List<ManutencaoDeImobilizadoIntegracaoDTO> ListaManutencoesDoImobilizado(string token, string dataInicial, string dataFinal)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();
                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);
                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var dateIni = dataInicial.ToDateTime("yyyyMMdd");
                var dateFim = dataFinal.ToDateTime("yyyyMMdd");

                if (!dateIni.HasValue || !dateFim.HasValue)
                {
                    throw falha("Datas inválidas.", HttpStatusCode.BadRequest);
                }

                var reader = new ManutencaoDeImobilizadoIntegracaoReader();

                var manutencoes = reader.ListaManutencoes(dateIni.Value, dateFim.Value);

                return manutencoes;
            }
            catch (FaultException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Uses the shared list pattern. The content type is set after the unit of work opens, and
        /// any error becomes a 500 through falha.
        /// </summary>
        public List<EmpresaIntegracaoDTO> ListaEmpresas(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var reader = new EmpresaIntegracaoReader();

                var empresas = reader.ListaEmpresas();

                return empresas;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Any filtering to active suppliers is done inside
        /// FornecedorIntegracaoReader.ListaFornecedoresAtivos. This method adds no condition of its
        /// own.
        /// </summary>
        public List<FornecedorIntegracaoDTO> ListaFornecedoresAtivos(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var reader = new FornecedorIntegracaoReader();

                var fornecedores = reader.ListaFornecedoresAtivos();

                return fornecedores;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Uses the same list pattern with ItemDeEstoqueIntegracaoReader. The item ids it returns
        /// are the kind that SalvaRetiradaDeMaterial later expects in IdItemDeEstoque.
        /// </summary>
        public List<ItemDeEstoqueIntegracaoDTO> ListaItensDeEstoqueAtivos(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var reader = new ItemDeEstoqueIntegracaoReader();

                var itens = reader.ListaItensDeEstoqueAtivos();

                return itens;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Uses the same list pattern with UnidadeDeMedidaIntegracaoReader. Its result variable is
        /// named itens, like those of the methods around it.
        /// </summary>
        public List<UnidadeDeMedidaIntegracaoDTO> ListaUnidadesDeMedidaAtivas(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var reader = new UnidadeDeMedidaIntegracaoReader();

                var itens = reader.ListaUnidadesDeMedidaAtivas();

                return itens;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Uses the same list pattern with CulturaIntegracaoReader. It has no date or status
        /// parameters.
        /// </summary>
        public List<CulturaIntegracaoDTO> ListaCulturas(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var reader = new CulturaIntegracaoReader();

                var itens = reader.ListaCulturas();

                return itens;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Uses the same list pattern with CentroDeInvestimentoIntegracaoReader. Any failure,
        /// including a rejected token, reaches the client as HTTP 500.
        /// </summary>
        public List<CentroDeInvestimentoIntegracaoDTO> ListaCentrosDeInvestimentosAtivos(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var reader = new CentroDeInvestimentoIntegracaoReader();

                var itens = reader.ListaCentrosDeInvestimentoAtivos();

                return itens;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Uses the same list pattern with InscricaoEstadualIntegracaoReader. It is the last of the
        /// token-only list endpoints.
        /// </summary>
        public List<InscricaoEstadualIntegracaoDTO> ListaInscricoesEstaduaisAtivas(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";

                var reader = new InscricaoEstadualIntegracaoReader();

                var itens = reader.ListaInscricoesEstaduaisAtivas();

                return itens;
            }
            catch (Exception ex)
            {
                throw falha(ex.Message, HttpStatusCode.InternalServerError);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Saves one supplier invoice sent as raw JSON in the request body. Before saving, it finds
        /// or creates a user named INTEGRAÇÃO and makes sure that user has a session, because the
        /// invoice save and the transaction log both need one. Validation errors roll back and are
        /// returned as text, and any exception rolls back as well.
        /// </summary>
        public ApiResponseDTO SalvaNotaFiscalDeEntrada(string token, Stream inputStream)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                // Everything from here on, including a newly created integration user, is written
                // inside this one transaction.
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var notaService = new NotaFiscalDeEntradaIntegracaoService(repositorio);

                var streamReader = new StreamReader(inputStream);

                // The body is read completely as text and then deserialized into
                // NotaFiscalDeEntradaIntegracaoRequestDTO. Fields that Json.NET cannot match to
                // the DTO are ignored by its default settings.
                string json = streamReader.ReadToEnd();

                var notaDTO = JsonConvert.DeserializeObject<NotaFiscalDeEntradaIntegracaoRequestDTO>(json);

                // A single stored user named INTEGRAÇÃO stands in for every token caller of this
                // method and of SalvaRetiradaDeMaterial.
                var usuario = repositorio.Usuarios.Consulta("INTEGRAÇÃO");

                if (usuario == null)
                {
                    // The first profile returned is taken for a new integration user. If
                    // ListaPerfis returns none, perfil is null, reading its Id throws, and the
                    // catch block turns that into a failed response.
                    var perfil = repositorio.Perfis.ListaPerfis().FirstOrDefault();

                    usuario = new UsuarioBO()
                    {
                        Nome = "INTEGRAÇÃO",
                        Senha = token,
                        IdPerfil = perfil.Id
                    };

                    // A new user is saved and submitted right away, so its Id is available for the
                    // GetSession lookup below.
                    repositorio.Usuarios.SalvaUsuario(usuario);

                    repositorio.SubmitChanges();
                }

                // The user object is attached to this request's Repositorio before it is passed to
                // SalvaNota and CreateSession.
                usuario.Repositorio = repositorio;

                // An existing session for this database and user is reused. A new one is opened
                // only when GetSession finds none, using credentials built from the stored name
                // and password, with no client address or machine name.
                var session = SessionController.GetSession(databaseName, usuario.Id);

                if (session == null)
                {
                    var credenciaisDeUsuario = new CredenciaisDeUsuario()
                    {
                        EnderecoIpDoComputadorCliente = null,
                        NomeDoBancoDeDados = databaseName,
                        NomeDoComputadorCliente = null,
                        NomeDoUsuario = usuario.Nome,
                        NomeDoUsuarioNoWindows = null,
                        SenhaDoUsuario = usuario.Senha
                    };

                    session = SessionController.CreateSession(databaseName, usuario, credenciaisDeUsuario);
                }

                // Validation runs after the user and session are prepared and before anything
                // about the invoice is written.
                var erros = notaService.ValidaNota(notaDTO);

                if(erros.Any()) {
                    // Validation errors roll back the transaction and are returned with \r\n
                    // passed to ToSeparatedString as the separator. A user created earlier in this
                    // request is written within the same transaction that is rolled back here.
                    WorkingUnit.RollbackTransaction();
                    
                    var result = new ApiResponseDTO()
                    {
                        IsSucesso = false,
                        Mensagem = erros.ToSeparatedString("\r\n")
                    };

                    return result;
                }

                // The identifier returned by SalvaNota supplies the Id for the log entry and is
                // also serialized into Dados for the caller.
                var identificador = notaService.SalvaNota(notaDTO, usuario);

                // An IdNota of 0 in the request is logged as an INCLUSÃO. Any other value is
                // logged as an ALTERAÇÃO of that invoice.
                string acaoDoUsuario = notaDTO.IdNota == 0 ? "INCLUSÃO" : "ALTERAÇÃO";

                var transacaoRealizadaService = new TransacaoRealizadaService();

                transacaoRealizadaService.Salva(session.SessionId, "NOTAS FISCAIS DE FORNECEDORES", acaoDoUsuario, identificador.Id);

                // The commit comes after both the invoice and its log entry are saved, so either
                // both are stored or neither is.
                WorkingUnit.CommitTransaction();

                var response = new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(identificador)
                };

                return response;
            }
            catch (Exception ex)
            {
                // Any exception undoes the transaction and returns IsSucesso false with the
                // message. FinalizeWork then runs in the finally block.
                WorkingUnit.RollbackTransaction();

                var response = new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };

                return response;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Saves a purchase order as a named user whose name and password come in the request, not
        /// as the integration user. The method checks the login, validates the order, applies
        /// quantity changes to the linked purchase requisitions, handles approval, and can generate
        /// forecast payables. Failed logins are logged and committed before the request is refused.
        /// Every other failure rolls back and returns the message in Erros.
        /// </summary>
        public OrdemDeCompraIntegracaoResponseDTO SalvaOrdemDeCompra(string token, OrdemDeCompraIntegracaoRequestDTO ordemDTO)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var service = new OrdemDeCompraIntegracaoValidator(repositorio);

                // The credentials come from ordemDTO.Usuario through null-conditional access. If
                // Usuario is missing, the name and password are null and the lookup below decides
                // the result.
                var credenciaisDeUsuario = new CredenciaisDeUsuario()
                {
                    EnderecoIpDoComputadorCliente = HttpHelper.ObtemIpDoCliente(HttpContext.Current?.Request),
                    NomeDoBancoDeDados = databaseName,
                    NomeDoComputadorCliente = ordemDTO.Usuario?.NomeDoComputador,
                    NomeDoUsuario = ordemDTO.Usuario?.Nome,
                    SenhaDoUsuario = ordemDTO.Usuario?.Senha
                };

                // A null result or a user with Id 0 is treated as a failed login.
                var usuario = repositorio.Usuarios.ConsultaUsuario(credenciaisDeUsuario.NomeDoUsuario, credenciaisDeUsuario.SenhaDoUsuario);

                if (usuario == null || usuario.Id == 0)
                {
                    var service2 = new TransacaoRealizadaService();

                    service2.Salva(credenciaisDeUsuario, "LOGIN", "LOGIN", "Acesso negado. Nome e/ou senha incorretos!");

                    // Committed at once, so the catch handler's rollback does not drop it.
                    WorkingUnit.CommitTransaction();

                    throw new Exception("Acesso negado!");
                }

                // An inactive user is refused in the same way: the attempt is logged, that log is
                // committed, and the request ends with "Acesso negado!".
                if (!usuario.Ativo)
                {
                    var service2 = new TransacaoRealizadaService();

                    service2.Salva(credenciaisDeUsuario, "LOGIN", "LOGIN,", "Acesso negado. Usuário inativo!");
                    WorkingUnit.CommitTransaction();

                    throw new Exception("Acesso negado!");
                }

                usuario.Repositorio = repositorio;

                // An existing session for this database and user is reused, and a new one is
                // created only when none is found. The session id is later used for every log
                // entry of this order.
                var session = SessionController.GetSession(credenciaisDeUsuario.NomeDoBancoDeDados, usuario.Id) ?? SessionController.CreateSession(credenciaisDeUsuario.NomeDoBancoDeDados, usuario, credenciaisDeUsuario);

                var db = WorkingUnit.GetDb();

                // The user id is stored on the unit of work's database context before any order
                // data is saved.
                db.IdUsuario = usuario.Id;

                // Validation uses OrdemDeCompraIntegracaoValidator with the same Repositorio. If
                // it reports errors, the transaction is rolled back and they are returned as they
                // are, without the catch block's single-message list.
                var erros = service.ValidaOrdem(ordemDTO);

                if (erros.Any())
                {
                    WorkingUnit.RollbackTransaction();

                    var result = new OrdemDeCompraIntegracaoResponseDTO()
                    {
                        IsSucesso = false,
                        Erros = erros
                    };

                    return result;
                }

                // An IdOrdem of 0 starts a new order. Any other value loads the stored order, and
                // an id with no matching order gives the "não encontrada" failure.
                var ordem = ordemDTO.IdOrdem == 0 ? new OrdemDeCompraBO() : repositorio.OrdensDeCompras.Consulta(ordemDTO.IdOrdem);

                if (ordem == null)
                {
                    throw new Exception("Ordem de compra não encontrada!");
                }

                ordem.Repositorio = repositorio;

                // Atualiza copies the request onto the order before the loops below read
                // ordem.Requisicoes, so those loops see the requisitions as they are after the
                // update.
                ordem.Atualiza(ordemDTO);

                // Changed requisitions are keyed by Id, so each one is saved once no matter how
                // many of its items changed.
                var requisicoesAlteradas = new Dictionary<int, RequisicaoDeCompraBO>();

                // Each origin in the request names a requisition item. Every requisition of the
                // order is searched for that item, and its quantity is replaced only when it
                // differs. For example, two origins that point at items of requisition 15 change
                // both items but add 15 to the dictionary once.
                foreach (var itemDTO in ordemDTO.Itens)
                {
                    foreach (var origemDTO in itemDTO.Origens)
                    {
                        foreach (var requisicao in ordem.Requisicoes)
                        {
                            foreach (var item in requisicao.Itens.Where(i => i.Id == origemDTO.IdItemDeRequisicao))
                            {
                                if (item.Quantidade != origemDTO.Quantidade)
                                {
                                    item.Quantidade = origemDTO.Quantidade;

                                    if (!requisicoesAlteradas.ContainsKey(requisicao.Id))
                                    {
                                        requisicoesAlteradas.Add(requisicao.Id, requisicao);
                                    }
                                }
                            }
                        }
                    }
                }

                // Requisitions are saved only when some quantity actually changed. An empty
                // dictionary skips the call.
                if (requisicoesAlteradas.Any())
                {
                    repositorio.RequisicoesDeCompras.SalvaRequisicoes(requisicoesAlteradas.Values);
                }

                // A new order that arrives approved is approved here by the current user. For an
                // order that already exists and is approved with approval by limit, the user's
                // purchase limit is checked instead.
                if (ordem.Id == 0 && ordem.IsAprovada)
                {
                    ordem.Aprova(usuario);
                }
                else if (ordem.IsAprovada)
                {
                    if (ordem.IsAprovacaoPorAlcada)
                    {
                        // The user's limit must cover the order's net value in local currency. For
                        // example, a limit of 50,000.00 against an order of 62,500.00 throws
                        // "Alçada insuficiente!" and rolls everything back. Equal values pass.
                        if (usuario.ValorAlcadaCompras < ordem.ValorLiquidoEmMoedaCorrente)
                        {
                            throw new Exception("Alçada insuficiente!");
                        }
                    }
                }

                repositorio.OrdensDeCompras.Salva(ordem);

                // The transaction logs and the response below read ordem.Id after this submit, and
                // GeraPrevisoesDeContasAPagar is called on the saved order.
                repositorio.SubmitChanges();

                //parcelas
                if (ordemDTO.IsGerarPrevisoesDeContasAPagar)
                {
                    // Forecast payables are created only when the request asks for them, then
                    // saved and submitted. The foreign-currency documents linked to them are saved
                    // in a separate step afterwards.
                    var parcelas = ordem.GeraPrevisoesDeContasAPagar();

                    repositorio.ContasAPagar.Salva(parcelas);

                    repositorio.SubmitChanges();

                    // Only payables that carry a foreign-currency document are handled here. If
                    // there are none, no extra save or submit happens.
                    if (parcelas.Any(p => p.DocumentoEmMoedaEstrangeira != null))
                    {
                        var movimentos = parcelas.Where(p => p.DocumentoEmMoedaEstrangeira != null).Select(p => p.DocumentoEmMoedaEstrangeira);

                        repositorio.DocumentosEmMoedaEstrangeira.Salva(movimentos);

                        repositorio.SubmitChanges();
                    }

                    var transacoesService = new TransacaoRealizadaService();

                    // One log entry covers all new payables by their Ids, which are read after the
                    // submit above.
                    transacoesService.Salva(session.SessionId, "CONTAS A PAGAR", "INCLUSÃO", parcelas.Select(p => p.Id));
                }

                // IsPreAprovada comes from the request and adds an APROVAÇÃO log entry. This entry
                // is added on top of the INCLUSÃO or ALTERAÇÃO entry below and does not depend on
                // whether Aprova was called.
                if (ordemDTO.IsPreAprovada)
                {
                    var transacoesService = new TransacaoRealizadaService();

                    transacoesService.Salva(session.SessionId, "ORDENS DE COMPRAS", "APROVAÇÃO", ordem.Id);
                }

                string acaoDoUsuario = ordemDTO.IdOrdem == 0 ? "INCLUSÃO" : "ALTERAÇÃO";

                var transacaoRealizadaService = new TransacaoRealizadaService();

                transacaoRealizadaService.Salva(session.SessionId, "ORDENS DE COMPRAS", acaoDoUsuario, ordem.Id);

                // The commit covers the order, the requisitions, the payables and all log entries
                // together.
                WorkingUnit.CommitTransaction();

                var response = new OrdemDeCompraIntegracaoResponseDTO()
                {
                    IsSucesso = true,
                    IdOrdem = ordem.Id
                };

                return response;
            }
            catch (Exception ex)
            {
                // Every exception, including "Acesso negado!", is returned as a single-message
                // Erros list with IsSucesso false.
                WorkingUnit.RollbackTransaction();

                var response = new OrdemDeCompraIntegracaoResponseDTO()
                {
                    IsSucesso = false,
                    Erros = new List<string>() { ex.Message }
                };

                return response;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Replaces the instalment plan of a purchase order. It uses the same login, session and
        /// validation steps as SalvaOrdemDeCompra, then updates the order's instalments, deletes
        /// the order's existing payables, and generates them again from the new plan. The whole
        /// change is committed once, at the end.
        /// </summary>
        public ParcelasDeOrdemDeCompraIntegracaoResponseDTO SalvaParcelasDeOrdemDeCompra(string token, ParcelasDeOrdemDeCompraIntegracaoRequestDTO parcelasDTO)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var credenciaisDeUsuario = new CredenciaisDeUsuario()
                {
                    EnderecoIpDoComputadorCliente = HttpHelper.ObtemIpDoCliente(HttpContext.Current?.Request),
                    NomeDoBancoDeDados = databaseName,
                    NomeDoComputadorCliente = parcelasDTO.Usuario?.NomeDoComputador,
                    NomeDoUsuario = parcelasDTO.Usuario?.Nome,
                    SenhaDoUsuario = parcelasDTO.Usuario?.Senha
                };

                // The login rules match SalvaOrdemDeCompra: no user or Id 0 means wrong
                // credentials, and an inactive user is refused. In both cases the attempt is
                // logged and committed first.
                var usuario = repositorio.Usuarios.ConsultaUsuario(credenciaisDeUsuario.NomeDoUsuario, credenciaisDeUsuario.SenhaDoUsuario);

                if (usuario == null || usuario.Id == 0)
                {
                    var service2 = new TransacaoRealizadaService();

                    service2.Salva(credenciaisDeUsuario, "LOGIN", "LOGIN", "Acesso negado. Nome e/ou senha incorretos!");
                    WorkingUnit.CommitTransaction();

                    throw new Exception("Acesso negado!");
                }

                if (!usuario.Ativo)
                {
                    var service2 = new TransacaoRealizadaService();

                    service2.Salva(credenciaisDeUsuario, "LOGIN", "LOGIN,", "Acesso negado. Usuário inativo!");
                    WorkingUnit.CommitTransaction();

                    throw new Exception("Acesso negado!");
                }

                usuario.Repositorio = repositorio;

                var session = SessionController.GetSession(credenciaisDeUsuario.NomeDoBancoDeDados, usuario.Id) ?? SessionController.CreateSession(credenciaisDeUsuario.NomeDoBancoDeDados, usuario, credenciaisDeUsuario);

                var db = WorkingUnit.GetDb();

                db.IdUsuario = usuario.Id;

                // Validation uses ParcelasDeOrdemDeCompraIntegracaoValidator. Its errors roll back
                // the transaction and are returned in Erros without being changed.
                var service = new ParcelasDeOrdemDeCompraIntegracaoValidator(repositorio);

                var erros = service.ValidaParcelas(parcelasDTO);

                if (erros.Any())
                {
                    WorkingUnit.RollbackTransaction();

                    var result = new ParcelasDeOrdemDeCompraIntegracaoResponseDTO()
                    {
                        IsSucesso = false,
                        Erros = erros
                    };

                    return result;
                }

                // An IdOrdem of 0 gives a new, empty OrdemDeCompraBO. AtualizaParcelas and Salva
                // then run on that new order.
                var ordem = parcelasDTO.IdOrdem == 0 ? new OrdemDeCompraBO() : repositorio.OrdensDeCompras.Consulta(parcelasDTO.IdOrdem);

                if (ordem == null)
                {
                    throw new Exception("Ordem de compra não encontrada!");
                }

                ordem.Repositorio = repositorio;

                // AtualizaParcelas applies the requested instalments before the order is saved and
                // its payables are rebuilt.
                ordem.AtualizaParcelas(parcelasDTO);

                repositorio.OrdensDeCompras.Salva(ordem);

                // This submit comes before the old payables are deleted by the order's Id and
                // before new ones are generated from the saved order.
                repositorio.SubmitChanges();

                //parcelas
                repositorio.ContasAPagar.ExcluiContasAPagar("OrdemDeCompra", ordem.Id);

                // The payables are regenerated after the delete "OrdemDeCompra" call above.
                // Calling this endpoint twice with the same plan therefore replaces the payables
                // instead of doubling them.
                var parcelas = ordem.GeraPrevisoesDeContasAPagar();

                repositorio.ContasAPagar.Salva(parcelas);

                repositorio.SubmitChanges();

                // Foreign-currency documents are saved only for payables that carry one, and only
                // after the payables themselves are submitted.
                if (parcelas.Any(p => p.DocumentoEmMoedaEstrangeira != null))
                {
                    var movimentos = parcelas.Where(p => p.DocumentoEmMoedaEstrangeira != null).Select(p => p.DocumentoEmMoedaEstrangeira);

                    repositorio.DocumentosEmMoedaEstrangeira.Salva(movimentos);

                    repositorio.SubmitChanges();
                }

                var transacoesService = new TransacaoRealizadaService();

                // Two log entries are written: INCLUSÃO for the new payables and ALTERAÇÃO for the
                // order. The order entry is ALTERAÇÃO even when IdOrdem was 0.
                transacoesService.Salva(session.SessionId, "CONTAS A PAGAR", "INCLUSÃO", parcelas.Select(p => p.Id));

                transacoesService.Salva(session.SessionId, "ORDENS DE COMPRAS", "ALTERAÇÃO", ordem.Id);

                WorkingUnit.CommitTransaction();

                // On success the response has IsSucesso true and an empty Erros list, not a null
                // one.
                var response = new ParcelasDeOrdemDeCompraIntegracaoResponseDTO()
                {
                    IsSucesso = true,
                    Erros = new List<string>()
                };

                return response;
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                var response = new ParcelasDeOrdemDeCompraIntegracaoResponseDTO()
                {
                    IsSucesso = false,
                    Erros = new List<string>() { ex.Message }
                };

                return response;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records a withdrawal of stock items from one storage place. The method validates the
        /// request, locks the stock cards of the items involved, books the stock reductions on
        /// those cards, creates the matching accounting entries, commits, releases the locks, and
        /// only then publishes the events produced by the reductions. It runs as the shared
        /// INTEGRAÇÃO user.
        /// </summary>
        public RetiradaDeMaterialIntegracaoResponseDTO SalvaRetiradaDeMaterial(string token, RetiradaDeMaterialIntegracaoRequestDTO retiradaDTO)
        {
            // The lock control is created outside the try block, so the catch block can use it to
            // release the locks.
            var fichaDeEstoqueLockControl = new FichaDeEstoqueLockControl();

            // A null value means that no cards are locked yet. The catch block releases locks only
            // when this holds ids.
            List<int> idsFichasBloqueadas = null;

            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                // The integration user is found or created the same way as in
                // SalvaNotaFiscalDeEntrada. A new user takes the first profile and is submitted at
                // once so that its Id exists.
                var usuario = repositorio.Usuarios.Consulta("INTEGRAÇÃO");

                if (usuario == null)
                {
                    var perfil = repositorio.Perfis.ListaPerfis().FirstOrDefault();

                    usuario = new UsuarioBO()
                    {
                        Nome = "INTEGRAÇÃO",
                        Senha = token,
                        IdPerfil = perfil.Id
                    };

                    repositorio.Usuarios.SalvaUsuario(usuario);

                    repositorio.SubmitChanges();
                }

                usuario.Repositorio = repositorio;

                var session = SessionController.GetSession(databaseName, usuario.Id);

                if (session == null)
                {
                    var credenciaisDeUsuario = new CredenciaisDeUsuario()
                    {
                        EnderecoIpDoComputadorCliente = null,
                        NomeDoBancoDeDados = databaseName,
                        NomeDoComputadorCliente = null,
                        NomeDoUsuario = usuario.Nome,
                        NomeDoUsuarioNoWindows = null,
                        SenhaDoUsuario = usuario.Senha
                    };

                    session = SessionController.CreateSession(databaseName, usuario, credenciaisDeUsuario);
                }

                var db = WorkingUnit.GetDb();

                // The user id is stored on the unit of work's database context before the cards
                // and accounting entries are saved.
                db.IdUsuario = usuario.Id;

                var service = new RetiradaDeMaterialIntegracaoService(repositorio);

                // Validation happens before any lock is taken, so rejected requests return without
                // touching the cards.
                var erros = service.ValidaRetirada(retiradaDTO);

                if (erros.Any())
                {
                    WorkingUnit.RollbackTransaction();

                    var result = new RetiradaDeMaterialIntegracaoResponseDTO()
                    {
                        IsSucesso = false,
                        Erros = erros
                    };

                    return result;
                }

                // Each item is locked once even when the request lists it several times. For
                // example, items 7, 7 and 9 lock the cards of 7 and 9.
                var idsItensDeEstoque = retiradaDTO.Itens.Select(m => m.IdItemDeEstoque).Distinct().ToList();

                // If any card is already in use, the request fails with a "wait and retry"
                // message. idsFichasBloqueadas is still null at that point, so the catch block
                // releases nothing it did not lock.
                if (!fichaDeEstoqueLockControl.BloqueiaFichas(retiradaDTO.IdLocalDeArmazenagem, idsItensDeEstoque))
                {
                    throw new Exception("Ficha(s) de estoque em uso. Aguarde alguns segundos e tente novamente!");
                }

                // Set only after a successful lock. From here on, any failure makes the catch
                // block release exactly these cards.
                idsFichasBloqueadas = idsItensDeEstoque;

                // The cards are loaded for the storage place, the items and the converted
                // withdrawal date, and are then attached to this Repositorio so that the changes
                // made to them are saved.
                List<FichaDeEstoqueBO> fichas = repositorio.FichasDeEstoque.ListaFichas(retiradaDTO.IdLocalDeArmazenagem, idsItensDeEstoque, retiradaDTO.DataConvertida);

                repositorio.Associa(fichas);

                // The reductions change the loaded cards in memory and return events. The cards
                // are saved below, and the events are held back until after the commit.
                var eventos = service.GeraBaixasDeEstoque(fichas, retiradaDTO);

                repositorio.FichasDeEstoque.SalvaFichas(fichas);

                repositorio.SubmitChanges();

                // Accounting entries are built from the request, not from the cards.
                var lancamentosContabeis = service.ContabilizaBaixasDeEstoque(retiradaDTO);

                repositorio.LancamentosContabeis.Salva(lancamentosContabeis);

                repositorio.SubmitChanges();

                var transacoesService = new TransacaoRealizadaService();

                // One log entry lists the Ids of all accounting entries, which exist after the
                // submit above.
                transacoesService.Salva(
                    session.SessionId,
                    "LANÇAMENTOS CONTÁBEIS",
                    "INCLUSÃO",
                    lancamentosContabeis.Select(l => l.Id).ToArray()
                );

                WorkingUnit.CommitTransaction();

                // The locks are released only after the commit: the transaction reads uncommitted
                // data, so another withdrawal could otherwise read card balances that a failed
                // accounting step then rolls back.
                fichaDeEstoqueLockControl.DesbloqueiaFichas(retiradaDTO.IdLocalDeArmazenagem, idsItensDeEstoque);

                // This is cleared right after unlocking, so the catch handler does not unlock the
                // same cards a second time if publishing the events fails.
                idsFichasBloqueadas = null;

                // The events are sent for the database of the current connection after the data is
                // committed and the cards are unlocked.
                EventosService.IncluiEventos(WorkingUnit.GetDb().Connection.Database, eventos);

                // The returned movement ids are the IdOrigem values of the accounting entries, one
                // per entry, not the entries' own Ids.
                var response = new RetiradaDeMaterialIntegracaoResponseDTO()
                {
                    IdsMovimentos = lancamentosContabeis.Select(l => l.IdOrigem).ToList(),
                    IsSucesso = true
                };

                return response;
            }
            catch (Exception ex)
            {
                // The rollback comes before the unlock, so the cards are freed only after their
                // changes are undone.
                WorkingUnit.RollbackTransaction();

                if (idsFichasBloqueadas != null)
                {
                    // A failure while unlocking is swallowed so that the caller still receives the
                    // original error message.
                    try
                    {
                        fichaDeEstoqueLockControl.DesbloqueiaFichas(retiradaDTO.IdLocalDeArmazenagem, idsFichasBloqueadas);
                    }
                    catch 
                    {
                    }
                }

                var response = new RetiradaDeMaterialIntegracaoResponseDTO()
                {
                    IsSucesso = false,
                    Erros = new List<string>() { ex.Message }
                };

                return response;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Builds a semicolon-separated CSV of the crop balance sheets: a header row followed by
        /// one row per balance sheet. The text is returned as a UTF-8 stream with content type
        /// text/csv. Errors are written into the stream as plain text instead of being raised as
        /// faults.
        /// </summary>
        public Stream ListaBalancosDeLavouras(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/csv";

                var reader = new BalancoDeLavouraReader();

                var balancos = reader.ListaBalancos();

                var sb = new StringBuilder();

                var titulos = new List<string>()
                {
                    "Ano",
                    "Safra",
                    "Area",
                    "DataDePlantioInicial",
                    "DataDePlantioFinal",
                    "Talhao",
                    "Fazenda",
                    "Cultura",
                    "Variedade",
                    "Producao",
                    "Produtividade",
                    "ReceitaBruta",
                    "DeducoesDasReceitas",
                    "ReceitaLiquida",
                    "CustosVariaveis",
                    "CustosFixos",
                    "CustoTotal",
                    "MargemDeContribuicao",
                    "MargemLiquida"
                };

                // The header has 19 titles in the same order as the values in each row below.
                // Adding a column means changing both lists.
                sb.AppendLine(titulos.ToSeparatedString(";"));

                foreach (var balanco in balancos)
                {
                    // Numbers use the server's current culture. Under pt-BR, for example, 1234.5
                    // becomes "1234,5", and the semicolon delimiter keeps that comma from
                    // splitting columns. In "dd/MM/yyyy", the slash is also replaced by the
                    // culture's date separator, and missing planting dates become empty fields.
                    var valores = new List<string>()
                    {
                        balanco.AnoAgricola,
                        balanco.Safra,
                        balanco.AreaDaLavoura.ToString(CultureInfo.CurrentCulture),
                        balanco.DataDePlantioInicial?.ToString("dd/MM/yyyy") ?? string.Empty,
                        balanco.DataDePlantioFinal?.ToString("dd/MM/yyyy") ?? string.Empty,
                        balanco.CodigoDoTalhao,
                        balanco.NomeDaFazenda,
                        balanco.NomeDaCultura,
                        balanco.NomeDaVariedade,
                        balanco.ProducaoDaLavoura.ToString(),
                        balanco.Produtividade.ToString(CultureInfo.CurrentCulture),
                        balanco.ReceitaBruta.ToString(CultureInfo.CurrentCulture),
                        balanco.DeducoesDasReceitas.ToString(CultureInfo.CurrentCulture),
                        balanco.ReceitaLiquida.ToString(CultureInfo.CurrentCulture),
                        balanco.CustosVariaveis.ToString(CultureInfo.CurrentCulture),
                        balanco.CustosFixos.ToString(CultureInfo.CurrentCulture),
                        balanco.CustoTotal.ToString(CultureInfo.CurrentCulture),
                        balanco.MargemDeContribuicao.ToString(CultureInfo.CurrentCulture),
                        balanco.MargemLiquida.ToString(CultureInfo.CurrentCulture)
                    };

                    sb.AppendLine(valores.ToSeparatedString(";"));
                }

                // The CSV of this method is encoded as UTF-8 through ChangeEncodingTo. Most of the
                // CSV endpoints below encode with windows-1252 instead.
                return sb.ToString().ChangeEncodingTo(Encoding.UTF8).ToMemoryStream();
            }
            catch (Exception ex)
            {
                // On failure the body is just the exception message, returned normally. Because
                // the text/csv type may already be set, clients have to tell the message apart
                // from real CSV by its content.
                return ex.Message.ToMemoryStream();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Exports every financing instalment as CSV. It runs the financing report with a filter
        /// that covers any company, any supplier and the widest due-date range that SQL Server
        /// accepts.
        /// </summary>
        public Stream ListaParcelasDeFinanciamentos(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/csv";

                // The period runs from SqlDateTime.MinValue to SqlDateTime.MaxValue, which are 1
                // January 1753 and 31 December 9999, so no instalment is left out because of its
                // due date.
                var filtro = new FiltroDoRelatorioDeFinanciamentosDTO()
                {
                    IdsEmpresas = new List<int>(),
                    IdsFornecedores = new List<int>(),
                    IsIncluirQualquerEmpresa = true,
                    IsIncluirQualquerFornecedor = true,
                    NomesDasEmpresas = "(QUALQUER)",
                    NomesDosFornecedores = "(QUALQUER)",
                    PeriodoDeVencimento = new BasicPeriodoDTO(SqlDateTime.MinValue.Value, SqlDateTime.MaxValue.Value)
                };

                var readerDeFinanciamentos = new RelatorioDeFinanciamentosReader();

                // Only the Parcelas of the generated report are used. Any totals the report holds
                // are not exported.
                var parcelas = readerDeFinanciamentos.GeraRelatorio(filtro).Parcelas;

                var sb = new StringBuilder();

                var titulos = new List<string>()
                {
                    "CnpjDoFornecedor",
                    "CpfDoFornecedor",
                    "DataDaContratacao",
                    "DataPagamento",
                    "DataVencimento",
                    "Garantia",
                    "IdAnoAgricola",
                    "IdContaAPagar",
                    "IdContaCredito",
                    "IdContrato",
                    "IdEmpresa",
                    "IdFornecedor",
                    "IdImovelRural",
                    "IdMoeda",
                    "IdSituacaoDoCambio",
                    "IdUnidadeDeNegocio",
                    "MatriculaDoImovel",
                    "NomeDaCategoria",
                    "NomeDaEmpresa",
                    "NomeDaMoeda",
                    "NomeDaUnidadeDeNegocio",
                    "NomeDoAnoAgricola",
                    "NomeDoFornecedor",
                    "NomeDoImovel",
                    "NumeroDoContrato",
                    "NumeroParcela",
                    "Objeto",
                    "TaxaAnualDeJuros",
                    "TaxaDeCambioInicial",
                    "TipoDeRecurso",
                    "ValorDosJuros",
                    "ValorOutrosAcrescimosEDescontos",
                    "ValorPago",
                    "ValorPrincipal",
                    "ValorTomado",
                    "ValorTotalDaContaAPagar",
                    "ValorTotalDoInvestimento",
                    "ValorPrincipalEmMoedaEstrangeira",
                    "ValorDosJurosEmMoedaEstrangeira"
                };

                sb.AppendLine(titulos.ToSeparatedString(";"));

                foreach (var p in parcelas)
                {
                    // The values follow the 39 header titles one by one. DataPagamento stays null
                    // for an unpaid instalment, and the values without a culture argument are
                    // formatted with the current culture by default.
                    var valores = new List<string>()
                    {
                        p.CnpjDoFornecedor,
                        p.CpfDoFornecedor,
                        p.DataDaContratacao.ToString("dd/MM/yyyy"),
                        p.DataPagamento?.ToString("dd/MM/yyyy"),
                        p.DataVencimento.ToString("dd/MM/yyyy"),
                        p.Garantia,
                        p.IdAnoAgricola.ToString(),
                        p.IdContaAPagar.ToString(),
                        p.IdContaCredito.ToString(),
                        p.IdContrato.ToString(),
                        p.IdEmpresa.ToString(),
                        p.IdFornecedor.ToString(),
                        p.IdImovelRural.ToString(),
                        p.IdMoeda.ToString(),
                        p.IdSituacaoDoCambio.ToString(),
                        p.IdUnidadeDeNegocio.ToString(),
                        p.MatriculaDoImovel,
                        p.NomeDaCategoria,
                        p.NomeDaEmpresa,
                        p.NomeDaMoeda,
                        p.NomeDaUnidadeDeNegocio,
                        p.NomeDoAnoAgricola,
                        p.NomeDoFornecedor,
                        p.NomeDoImovel,
                        p.NumeroDoContrato,
                        p.NumeroParcela,
                        p.Objeto,
                        p.TaxaEfetivaDeJuros.ToString(),
                        p.TaxaDeCambioInicial.ToString(),
                        p.TipoDeRecurso,
                        p.ValorDosJuros.ToString(CultureInfo.CurrentCulture),
                        p.ValorOutrosAcrescimosEDescontos.ToString(CultureInfo.CurrentCulture),
                        p.ValorPago.ToString(CultureInfo.CurrentCulture),
                        p.ValorPrincipal.ToString(CultureInfo.CurrentCulture),
                        p.ValorTomado.ToString(CultureInfo.CurrentCulture),
                        p.ValorTotalDaContaAPagar.ToString(CultureInfo.CurrentCulture),
                        p.ValorTotalDoInvestimento.ToString(CultureInfo.CurrentCulture),
                        p.ValorPrincipalEmMoedaEstrangeira.ToString(),
                        p.ValorDosJurosEmMoedaEstrangeira.ToString()
                    };

                    sb.AppendLine(valores.ToSeparatedString(";"));
                }

                return sb.ToString().ChangeEncodingTo(Encoding.UTF8).ToMemoryStream();
            }
            catch (Exception ex)
            {
                return ex.Message.ToMemoryStream();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Exports a budget against its actual figures, month by month, for the budget chosen by
        /// number and version. Each account row has four columns per month: budgeted, actual,
        /// difference and percentage. Accounting is on the accrual basis, given by the
        /// "Competência" argument.
        /// </summary>
        public Stream ListaOrcadoRealizado(string token, string numeroOrcamento, string versaoOrcamento)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/csv";

                var readerDeOrcamento = new OrcamentoReader();

                // Both texts are converted with the ToInt extension. If no budget matches, the
                // lookup result is null and the request fails with "Orçamento não encontrado.".
                var orcamento = readerDeOrcamento.ConsultaOrcamentoPorNumeroEVersao(
                    numeroOrcamento.ToInt(), versaoOrcamento.ToInt()
                );

                if (orcamento == null)
                {
                    throw new Exception("Orçamento não encontrado.");
                }

                var idsOrcamentos = new List<int>() { orcamento.Id };

                var readerOrcadoRealizado = new OrcadoRealizadoReader();

                // The reader receives a list that holds only this budget's id. Calcula is run on
                // the result before the loop reads its monthly properties.
                var orcadoRealizado = readerOrcadoRealizado.ConsultaOrcadoRealizado(idsOrcamentos, "Competência");

                orcadoRealizado.Calcula();

                var sb = new StringBuilder();

                var titulos = new List<string>() { "Conta" };

                // Columns are built for the budget's months from its start up to its end, at most
                // twelve. Example: a budget from 01/07/2023 to 30/06/2024 gets columns for 07/2023
                // through 06/2024.
                for (int i = 0; i < 12; i++)
                {
                    var competencia = new DateTime(orcamento.DataInicial.Year, orcamento.DataInicial.Month, 1).AddMonths(i);

                    if (competencia > orcamento.DataFinal) break;

                    var mesAno = competencia.ToString("MM/yyyy");

                    titulos.Add(mesAno + " Orcado");

                    titulos.Add(mesAno + " Realizado");

                    titulos.Add(mesAno + " Diferença");

                    titulos.Add(mesAno + " %");
                }

                sb.AppendLine(titulos.ToSeparatedString(";"));

                foreach (var v in orcadoRealizado.Verbas)
                {
                    // Rows whose IdConta is zero or negative are left out of the CSV.
                    if (v.IdConta <= 0) continue;

                    var valores = new List<string>();

                    valores.Add(v.DescricaoDaConta);

                    for (int i = 0; i < 12; i++)
                    {
                        // This repeats the month sequence of the header loop. Both loops must stay
                        // identical, or the values will drift out from under their column titles.
                        var competencia = new DateTime(orcamento.DataInicial.Year, orcamento.DataInicial.Month, 1).AddMonths(i);

                        if (competencia > orcamento.DataFinal) break;

                        // The property suffix is the calendar month, not the offset from the start
                        // of the budget. For a budget that starts in July, the first month reads
                        // ValorOrcado07 and the seventh month reads ValorOrcado01.
                        var m = competencia.Month;

                        // The properties are found by name through reflection. A missing name
                        // makes GetProperty return null and the call throw, and the cast unboxes,
                        // so each property must hold a decimal.
                        var valorOrcado = (decimal)v.GetType().GetProperty($"ValorOrcado{m:00}").GetValue(v);
                        var valorRealizado = (decimal)v.GetType().GetProperty($"ValorRealizado{m:00}").GetValue(v);
                        var valorDiferenca = (decimal)v.GetType().GetProperty($"ValorDiferenca{m:00}").GetValue(v);
                        var valorPercentual = (decimal)v.GetType().GetProperty($"PercentagemRealizada{m:00}").GetValue(v);

                        valores.Add(valorOrcado.ToString("0.00"));
                        valores.Add(valorRealizado.ToString("0.00"));
                        valores.Add(valorDiferenca.ToString("0.00"));
                        // Values use "0.00" with no thousands separator, and the percentage gets a
                        // literal % appended. For example, 87.456 becomes "87.46%", or "87,46%"
                        // under a culture that uses a decimal comma.
                        valores.Add(valorPercentual.ToString("0.00") + "%");
                    }

                    sb.AppendLine(valores.ToSeparatedString(";"));
                }

                return sb.ToString().ChangeEncodingTo(Encoding.UTF8).ToMemoryStream();
            }
            catch (Exception ex)
            {
                return ex.Message.ToMemoryStream();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Exports all accounting entries as CSV with 26 columns, from BILancamentoContabilReader
        /// without a period. ListaLancamentosContabeisDoPeriodo builds the same layout for a date
        /// range.
        /// </summary>
        public Stream ListaLancamentosContabeis(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/csv";

                var reader = new BILancamentoContabilReader();

                var balancos = reader.ListaLancamentos();

                var sb = new StringBuilder();

                var titulos = new List<string>()
                {
                    "IdLancamento",
                    "DataReferencia",
                    "Historico",
                    "ComplementoDoHistorico",
                    "NumeroDocumento",
                    "Origem",
                    "IdOrigem",
                    "RazaoSocialEmpresa",
                    "NomeFantasiaEmpresa",
                    "AnoAgricola",
                    "Classificacao",
                    "ContaContabil",
                    "CodigoReduzido",
                    "RazaoSocialClifor",
                    "NomeFantasiaClifor",
                    "UnidadeDeNegocio",
                    "CentroDeCusto",
                    "Fazenda",
                    "Talhao",
                    "Cultura",
                    "Safra",
                    "Variedade",
                    "AreaLavoura",
                    "ValorTotal",
                    "ValorDebito",
                    "ValorCredito"
                };

                sb.AppendLine(titulos.ToSeparatedString(";"));

                foreach (var m in balancos)
                {
                    var valores = new List<string>()
                    {
                        m.IdLancamento.ToString(),
                        m.DataReferencia.ToString("dd/MM/yyyy"),
                        m.Historico,
                        m.ComplementoDoHistorico,
                        m.NumeroDocumento,
                        m.Origem,
                        m.IdOrigem.ToString(),
                        m.RazaoSocialEmpresa,
                        m.NomeFantasiaEmpresa,
                        m.AnoAgricola,
                        m.Classificacao,
                        m.ContaContabil,
                        m.CodigoReduzido.ToString(),
                        m.RazaoSocialClifor,
                        m.NomeFantasiaClifor,
                        m.UnidadeDeNegocio,
                        m.CentroDeCusto,
                        m.Fazenda,
                        m.Talhao,
                        m.Cultura,
                        m.Safra,
                        m.Variedade,
                        m.AreaLavoura.ToString(),
                        m.ValorTotal.ToString(CultureInfo.CurrentCulture),
                        m.ValorDebito.ToString(CultureInfo.CurrentCulture),
                        m.ValorCredito.ToString(CultureInfo.CurrentCulture)
                    };

                    sb.AppendLine(valores.ToSeparatedString(";"));
                }

                // The text is encoded as windows-1252 instead of UTF-8. Characters outside that
                // code page are replaced by the encoder's default fallback.
                return new MemoryStream(Encoding.GetEncoding("windows-1252").GetBytes(sb.ToString()));
            }
            catch (Exception ex)
            {
                // As in the other CSV methods, the message is returned as the stream body and no
                // error status is set.
                return ex.Message.ToMemoryStream();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Same columns and encoding as ListaLancamentosContabeis, limited to a period. Invalid
        /// dates become an ArgumentException, whose message is returned in the stream.
        /// </summary>
        public Stream ListaLancamentosContabeisDoPeriodo(string token, string dataInicial, string dataFinal)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/csv";

                // Unlike the other period endpoints, this one calls ToDateTime with no format
                // argument, so the accepted text is whatever that extension parses by default.
                var dateIni = dataInicial.ToDateTime();

                var dateFim = dataFinal.ToDateTime();

                // Each date must parse and lie strictly inside the SQL Server datetime range. A
                // date equal to either limit is refused. This method does not check the order of
                // the two dates.
                if (
                    !dateIni.HasValue || dateIni.Value <= SqlDateTime.MinValue || dateIni.Value >= SqlDateTime.MaxValue ||
                    !dateFim.HasValue || dateFim.Value <= SqlDateTime.MinValue || dateFim.Value >= SqlDateTime.MaxValue
                )
                {
                    throw new ArgumentException("Datas inválidas.");
                }

                var reader = new BILancamentoContabilReader();

                var balancos = reader.ListaLancamentos(dateIni.Value, dateFim.Value);

                var sb = new StringBuilder();

                var titulos = new List<string>()
                {
                    "IdLancamento",
                    "DataReferencia",
                    "Historico",
                    "ComplementoDoHistorico",
                    "NumeroDocumento",
                    "Origem",
                    "IdOrigem",
                    "RazaoSocialEmpresa",
                    "NomeFantasiaEmpresa",
                    "AnoAgricola",
                    "Classificacao",
                    "ContaContabil",
                    "CodigoReduzido",
                    "RazaoSocialClifor",
                    "NomeFantasiaClifor",
                    "UnidadeDeNegocio",
                    "CentroDeCusto",
                    "Fazenda",
                    "Talhao",
                    "Cultura",
                    "Safra",
                    "Variedade",
                    "AreaLavoura",
                    "ValorTotal",
                    "ValorDebito",
                    "ValorCredito"
                };

                sb.AppendLine(titulos.ToSeparatedString(";"));

                foreach (var m in balancos)
                {
                    var valores = new List<string>()
                    {
                        m.IdLancamento.ToString(),
                        m.DataReferencia.ToString("dd/MM/yyyy"),
                        m.Historico,
                        m.ComplementoDoHistorico,
                        m.NumeroDocumento,
                        m.Origem,
                        m.IdOrigem.ToString(),
                        m.RazaoSocialEmpresa,
                        m.NomeFantasiaEmpresa,
                        m.AnoAgricola,
                        m.Classificacao,
                        m.ContaContabil,
                        m.CodigoReduzido.ToString(),
                        m.RazaoSocialClifor,
                        m.NomeFantasiaClifor,
                        m.UnidadeDeNegocio,
                        m.CentroDeCusto,
                        m.Fazenda,
                        m.Talhao,
                        m.Cultura,
                        m.Safra,
                        m.Variedade,
                        m.AreaLavoura.ToString(),
                        m.ValorTotal.ToString(CultureInfo.CurrentCulture),
                        m.ValorDebito.ToString(CultureInfo.CurrentCulture),
                        m.ValorCredito.ToString(CultureInfo.CurrentCulture)
                    };

                    sb.AppendLine(valores.ToSeparatedString(";"));
                }

                return new MemoryStream(Encoding.GetEncoding("windows-1252").GetBytes(sb.ToString()));
            }
            catch (Exception ex)
            {
                return ex.Message.ToMemoryStream();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Exports agricultural costs broken down by crop stage, operation, account and input as
        /// CSV. Area and value are formatted with "#,##0.00", which includes thousands separators.
        /// </summary>
        public Stream ListaCustosAgricolasPorEtapa(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/csv";

                var reader = new BICustosAgricolasPorEtapaReader();

                var custos = reader.ListaCustos();

                var sb = new StringBuilder();

                var titulos = new List<string>()
                {
                    "Ano Agrícola",
                    "Safra",
                    "Cultura",
                    "Variedade",
                    "Fazenda",
                    "Talhão",
                    "Área",
                    "Etapa",
                    "Operação",
                    "Classificação",
                    "Conta",
                    "Insumo",
                    "Valor"
                };

                sb.AppendLine(titulos.ToSeparatedString(";"));

                foreach (var c in custos)
                {
                    // Text fields are copied as they are. The two numbers use "#,##0.00" in the
                    // current culture, so under pt-BR, for example, 12345.6 becomes "12.345,60".
                    var valores = new List<string>()
                    {
                        c.AnoAgricola,
                        c.Safra,
                        c.Cultura,
                        c.Variedade,
                        c.Fazenda,
                        c.Talhao,
                        c.Area.ToString("#,##0.00"),
                        c.Etapa,
                        c.Operacao,
                        c.Classificacao,
                        c.Conta,
                        c.Insumo,
                        c.Valor.ToString("#,##0.00")
                    };

                    sb.AppendLine(valores.ToSeparatedString(";"));
                }

                return new MemoryStream(Encoding.GetEncoding("windows-1252").GetBytes(sb.ToString()));
            }
            catch (Exception ex)
            {
                return ex.Message.ToMemoryStream();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Exports packing-house production per crop field as CSV: packed quantities by category,
        /// the three kinds of discard, and the harvest date range, from ProducaoPackingReader with
        /// no filter.
        /// </summary>
        public Stream ListaProducaoPacking(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/csv";

                var reader = new ProducaoPackingReader();

                var producao = reader.ListaProducaoPacking();

                var sb = new StringBuilder();

                var titulos = new List<string>()
                {
                    "Ano",
                    "Safra",
                    "NomeDaFazenda",
                    "CodigoDoTalhao",
                    "AreaDaLavoura",
                    "NomeDaVariedade",
                    "CicloDaVariedade",
                    "MenorDataDeColheita",
                    "MaiorDataDeColheita",
                    "MateriaPrima",
                    "EmbaladoPremium",
                    "EmbaladoCat1",
                    "EmbaladoCat2",
                    "EmbaladoCat3",
                    "EmbaladoSemCategoria",
                    "DescarteDePreLimpeza",
                    "DescarteDeColheita",
                    "DescarteDeEmbalamento"
                };

                sb.AppendLine(titulos.ToSeparatedString(";"));

                foreach (var p in producao)
                {
                    // Each nullable value becomes an empty field when it is missing, so a row
                    // always has all 18 columns even for a field with no packing recorded.
                    var valores = new List<string>()
                    {
                        p.Ano,
                        p.Safra,
                        p.NomeDaFazenda,
                        p.CodigoDoTalhao,
                        p.AreaDaLavoura.ToString("#,##0.00"),
                        p.NomeDaVariedade,
                        p.CicloDaVariedade?.ToString() ?? "",
                        p.MenorDataDeColheita?.ToString("dd/MM/yyyy") ?? "",
                        p.MaiorDataDeColheita?.ToString("dd/MM/yyyy") ?? "",
                        p.MateriaPrima?.ToString("#,##0.00") ?? "",
                        p.EmbaladoPremium?.ToString("#,##0.00") ?? "",
                        p.EmbaladoCat1?.ToString("#,##0.00") ?? "",
                        p.EmbaladoCat2?.ToString("#,##0.00") ?? "",
                        p.EmbaladoCat3?.ToString("#,##0.00") ?? "",
                        p.EmbaladoSemCategoria?.ToString("#,##0.00") ?? "",
                        p.DescarteDePreLimpeza?.ToString("#,##0.00") ?? "",
                        p.DescarteDeColheita?.ToString("#,##0.00") ?? "",
                        p.DescarteDeEmbalamento?.ToString("#,##0.00") ?? ""
                    };

                    sb.AppendLine(valores.ToSeparatedString(";"));
                }

                return new MemoryStream(Encoding.GetEncoding("windows-1252").GetBytes(sb.ToString()));
            }
            catch (Exception ex)
            {
                return ex.Message.ToMemoryStream();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Exports raw-material entries at the packing houses for a yyyyMMdd period. The dates are
        /// parsed strictly with TryParseExact in the invariant culture, after surrounding spaces
        /// are trimmed.
        /// </summary>
        public Stream ListaEntradasDeMateriaPrimaPacking(string token, string dataInicial, string dataFinal)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/csv";

                //importante Trim para remover espaços antes da conversão de aaaammdd
                var dateIni = DateTime.TryParseExact(dataInicial?.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateIniConverted);

                var dateFim = DateTime.TryParseExact(dataFinal?.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateFimConverted);

                // The start date must be after 1 January 1753 and the end date before the SQL
                // maximum. Together with the order check below, these keep both dates strictly
                // inside the SQL datetime range. For example, 17530101 is refused, while "20240101
                // " is accepted after trimming.
                if (!dateIni || !dateFim ||
                    dateIniConverted <= SqlDateTime.MinValue.Value || dateFimConverted >= SqlDateTime.MaxValue.Value)
                {
                    throw new ArgumentException("Datas inválidas. Utilize o formato aaaammdd.");
                }

                // Equal dates are allowed. For example, 20240310 to 20240310 asks for a single
                // day.
                if (dateIniConverted > dateFimConverted)
                {
                    throw new ArgumentException("A data inicial deve ser menor ou igual à data final.");
                }

                var reader = new BIEntradaDeMateriaPrimaPackingReader();

                var entradas = reader.ListaEntradas(dateIniConverted, dateFimConverted);

                var sb = new StringBuilder();

                var titulos = new List<string>()
                {
                    "IdEntrada",
                    "DataDaEntrada",
                    "IdOrdemDeProducao",
                    "DataDaOrdemDeProducao",
                    "SiglaDaPackingHouse",
                    "NomeDaPackingHouse",
                    "AnoAgricola",
                    "Safra",
                    "NomeDaFazenda",
                    "CodigoDoTalhao",
                    "AreaDaLavoura",
                    "NomeDaCultura",
                    "NomeDaVariedade",
                    "CicloDaVariedade",
                    "NumeroDeContentores",
                    "PesoMedioPorContentor",
                    "PesoLiquidoTotal"
                };

                sb.AppendLine(titulos.ToSeparatedString(";"));

                foreach (var e in entradas)
                {
                    // Text fields that are null become empty fields. PesoLiquidoTotal is written
                    // with no decimals ("#,##0"), while the other weights keep two decimals.
                    var valores = new List<string>()
                    {
                        e.IdEntrada.ToString(),
                        e.DataDaEntrada.ToString("dd/MM/yyyy"),
                        e.IdOrdemDeProducao.ToString(),
                        e.DataDaOrdemDeProducao.ToString("dd/MM/yyyy"),
                        e.SiglaDaPackingHouse ?? "",
                        e.NomeDaPackingHouse ?? "",
                        e.AnoAgricola ?? "",
                        e.Safra ?? "",
                        e.NomeDaFazenda ?? "",
                        e.CodigoDoTalhao ?? "",
                        e.AreaDaLavoura.ToString("#,##0.00"),
                        e.NomeDaCultura ?? "",
                        e.NomeDaVariedade ?? "",
                        e.CicloDaVariedade?.ToString() ?? "",
                        e.NumeroDeContentores?.ToString() ?? "",
                        e.PesoMedioPorContentor?.ToString("#,##0.00") ?? "",
                        e.PesoLiquidoTotal?.ToString("#,##0") ?? ""
                    };

                    sb.AppendLine(valores.ToSeparatedString(";"));
                }

                return new MemoryStream(Encoding.GetEncoding("windows-1252").GetBytes(sb.ToString()));
            }
            catch (Exception ex)
            {
                return ex.Message.ToMemoryStream();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Exports packing discards by production order for a yyyyMMdd period. Parsing and bounds
        /// follow ListaEntradasDeMateriaPrimaPacking: trimmed, exact invariant parsing, dates
        /// inside the SQL range, and start not after end.
        /// </summary>
        public Stream ListaDescartesDeMateriaPrimaPacking(string token, string dataInicial, string dataFinal)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/csv";

                //importante Trim para remover espaços antes da conversão de aaaammdd
                var dateIni = DateTime.TryParseExact(dataInicial?.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateIniConverted);

                var dateFim = DateTime.TryParseExact(dataFinal?.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateFimConverted);

                if (!dateIni || !dateFim ||
                    dateIniConverted <= SqlDateTime.MinValue.Value || dateFimConverted >= SqlDateTime.MaxValue.Value)
                {
                    throw new ArgumentException("Datas inválidas. Utilize o formato aaaammdd.");
                }

                if (dateIniConverted > dateFimConverted)
                {
                    throw new ArgumentException("A data inicial deve ser menor ou igual à data final.");
                }

                var reader = new BIDescarteDeMateriaPrimaPackingReader();

                var descartes = reader.ListaDescartes(dateIniConverted, dateFimConverted);

                var sb = new StringBuilder();

                var titulos = new List<string>()
                {
                    "IdDescarte",
                    "IdOrdemDeProducao",
                    "DataDaOrdemDeProducao",
                    "SiglaDaPackingHouse",
                    "NomeDaPackingHouse",
                    "DescarteDePreLimpeza",
                    "DescarteDeColheita",
                    "DescarteDeEmbalamento",
                    "DescarteTotal"
                };

                sb.AppendLine(titulos.ToSeparatedString(";"));

                foreach (var ps in descartes)
                {
                    // The three discard kinds may be missing and then become empty fields.
                    // DescarteTotal is a plain number and is always written.
                    var valores = new List<string>()
                    {
                        ps.IdDescarte.ToString(),
                        ps.IdOrdemDeProducao.ToString(),
                        ps.DataDaOrdemDeProducao.ToString("dd/MM/yyyy"),
                        ps.SiglaDaPackingHouse ?? "",
                        ps.NomeDaPackingHouse ?? "",
                        ps.DescarteDePreLimpeza?.ToString("#,##0.00")  ?? "",
                        ps.DescarteDeColheita?.ToString("#,##0.00")  ?? "",
                        ps.DescarteDeEmbalamento?.ToString("#,##0.00")  ?? "",
                        ps.DescarteTotal.ToString("#,##0.00")
                    };

                    sb.AppendLine(valores.ToSeparatedString(";"));
                }

                return new MemoryStream(Encoding.GetEncoding("windows-1252").GetBytes(sb.ToString()));
            }
            catch (Exception ex)
            {
                return ex.Message.ToMemoryStream();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Exports packed pallets with product, category, box type and weights for a yyyyMMdd
        /// period, parsed and checked the same way as the other packing endpoints.
        /// </summary>
        public Stream ListaProducaoPackingDoPeriodo(string token, string dataInicial, string dataFinal)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/csv";

                //importante Trim para remover espaços antes da conversão de aaaammdd
                var dateIni = DateTime.TryParseExact(dataInicial?.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateIniConverted);

                var dateFim = DateTime.TryParseExact(dataFinal?.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateFimConverted);

                if (!dateIni || !dateFim ||
                    dateIniConverted <= SqlDateTime.MinValue.Value || dateFimConverted >= SqlDateTime.MaxValue.Value)
                {
                    throw new ArgumentException("Datas inválidas. Utilize o formato aaaammdd.");
                }

                if (dateIniConverted > dateFimConverted)
                {
                    throw new ArgumentException("A data inicial deve ser menor ou igual à data final.");
                }

                var reader = new BIProducaoPackingReader();

                var producao = reader.ListaProducao(dateIniConverted, dateFimConverted);

                var sb = new StringBuilder();

                var titulos = new List<string>()
                {
                    "IdPallet",
                    "NumeroDoPallet",
                    "IdOrdemDeProducao",
                    "DataDaOrdemDeProducao",
                    "SiglaDaPackingHouse",
                    "NomeDaPackingHouse",
                    "DescricaoDaFichaTecnica",
                    "IdProduto",
                    "NomeDoProduto",
                    "Variedade",
                    "Categoria",
                    "TipoDeCaixa",
                    "PesoLiquidoPorCaixa",
                    "NumeroDeCaixas",
                    "PesoLiquidoTotal"
                };

                sb.AppendLine(titulos.ToSeparatedString(";"));

                foreach (var p in producao)
                {
                    // The ids and the box count use plain ToString. The two weights use
                    // "#,##0.00", and null text fields become empty.
                    var valores = new List<string>()
                    {
                        p.IdPallet.ToString(),
                        p.NumeroDoPallet.ToString(),
                        p.IdOrdemDeProducao.ToString(),
                        p.DataDaOrdemDeProducao.ToString("dd/MM/yyyy"),
                        p.SiglaDaPackingHouse ?? "",
                        p.NomeDaPackingHouse ?? "",
                        p.DescricaoDaFichaTecnica ?? "",
                        p.IdProduto.ToString(),
                        p.NomeDoProduto ?? "",
                        p.Variedade ?? "",
                        p.Categoria ?? "",
                        p.TipoDeCaixa ?? "",
                        p.PesoLiquidoPorCaixa.ToString("#,##0.00"),
                        p.NumeroDeCaixas.ToString(),
                        p.PesoLiquidoTotal.ToString("#,##0.00")
                    };

                    sb.AppendLine(valores.ToSeparatedString(";"));
                }

                return new MemoryStream(Encoding.GetEncoding("windows-1252").GetBytes(sb.ToString()));
            }
            catch (Exception ex)
            {
                return ex.Message.ToMemoryStream();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Exports a yearly summary of service sheets, one row per year, company and client. For
        /// each of the 12 months it writes the quantity, the total value and a derived unit value.
        /// </summary>
        public Stream ListaSumarioFolhasDeServicos(string token)
        {
            try
            {
                var tokenValidator = new ValidadorDeTokenDeAutenticacao();

                var databaseName = tokenValidator.ValidaToken(token);

                WorkingUnit.InitWithoutSession(databaseName);

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/csv";

                var reader = new SumarioFolhasDeServicosReader();

                var sumario = reader.ListaSumarioFolhasDeServicos();

                var sb = new StringBuilder();

                var titulos = new List<string>()
                {
                    "Ano",
                    "Empresa",
                    "Cliente",
                    "Quantidade 01",
                    "Valor Total 01",
                    "Valor Unitário 01",
                    "Quantidade 02",
                    "Valor Total 02",
                    "Valor Unitário 02",
                    "Quantidade 03",
                    "Valor Total 03",
                    "Valor Unitário 03",
                    "Quantidade 04",
                    "Valor Total 04",
                    "Valor Unitário 04",
                    "Quantidade 05",
                    "Valor Total 05",
                    "Valor Unitário 05",
                    "Quantidade 06",
                    "Valor Total 06",
                    "Valor Unitário 06",
                    "Quantidade 07",
                    "Valor Total 07",
                    "Valor Unitário 07",
                    "Quantidade 08",
                    "Valor Total 08",
                    "Valor Unitário 08",
                    "Quantidade 09",
                    "Valor Total 09",
                    "Valor Unitário 09",
                    "Quantidade 10",
                    "Valor Total 10",
                    "Valor Unitário 10",
                    "Quantidade 11",
                    "Valor Total 11",
                    "Valor Unitário 11",
                    "Quantidade 12",
                    "Valor Total 12",
                    "Valor Unitário 12"
                };

                sb.AppendLine(titulos.ToSeparatedString(";"));

                foreach (var s in sumario)
                {
                    // The unit value is total divided by quantity, and it becomes "0" when either
                    // is missing or zero, so no division by zero can happen. For example, a value
                    // of 1500 over a quantity of 12 gives "125,00" under pt-BR. A missing quantity
                    // or value stays an empty field, while its unit value shows "0".
                    var valores = new List<string>()
                    {
                        s.Ano.ToString(),
                        s.IdEmpresa.ToString(),
                        s.Cliente,
                        s.Quantidade01?.ToString("#,##0.00") ?? "",
                        s.Valor01?.ToString("#,##0.00") ?? "",
                        s.Valor01.GetValueOrDefault() == 0 || s.Quantidade01.GetValueOrDefault() == 0 ? "0" : (s.Valor01 / s.Quantidade01).Value.ToString("#,##0.00"),
                        s.Quantidade02?.ToString("#,##0.00") ?? "",
                        s.Valor02?.ToString("#,##0.00") ?? "",
                        s.Valor02.GetValueOrDefault() == 0 || s.Quantidade02.GetValueOrDefault() == 0 ? "0" : (s.Valor02 / s.Quantidade02).Value.ToString("#,##0.00"),
                        s.Quantidade03?.ToString("#,##0.00") ?? "",
                        s.Valor03?.ToString("#,##0.00") ?? "",
                        s.Valor03.GetValueOrDefault() == 0 || s.Quantidade03.GetValueOrDefault() == 0 ? "0" : (s.Valor03 / s.Quantidade03).Value.ToString("#,##0.00"),
                        s.Quantidade04?.ToString("#,##0.00") ?? "",
                        s.Valor04?.ToString("#,##0.00") ?? "",
                        s.Valor04.GetValueOrDefault() == 0 || s.Quantidade04.GetValueOrDefault() == 0 ? "0" : (s.Valor04 / s.Quantidade04).Value.ToString("#,##0.00"),
                        s.Quantidade05?.ToString("#,##0.00") ?? "",
                        s.Valor05?.ToString("#,##0.00") ?? "",
                        s.Valor05.GetValueOrDefault() == 0 || s.Quantidade05.GetValueOrDefault() == 0 ? "0" : (s.Valor05 / s.Quantidade05).Value.ToString("#,##0.00"),
                        s.Quantidade06?.ToString("#,##0.00") ?? "",
                        s.Valor06?.ToString("#,##0.00") ?? "",
                        s.Valor06.GetValueOrDefault() == 0 || s.Quantidade06.GetValueOrDefault() == 0 ? "0" : (s.Valor06 / s.Quantidade06).Value.ToString("#,##0.00"),
                        s.Quantidade07?.ToString("#,##0.00") ?? "",
                        s.Valor07?.ToString("#,##0.00") ?? "",
                        s.Valor07.GetValueOrDefault() == 0 || s.Quantidade07.GetValueOrDefault() == 0 ? "0" : (s.Valor07 / s.Quantidade07).Value.ToString("#,##0.00"),
                        s.Quantidade08?.ToString("#,##0.00") ?? "",
                        s.Valor08?.ToString("#,##0.00") ?? "",
                        s.Valor08.GetValueOrDefault() == 0 || s.Quantidade08.GetValueOrDefault() == 0 ? "0" : (s.Valor08 / s.Quantidade08).Value.ToString("#,##0.00"),
                        s.Quantidade09?.ToString("#,##0.00") ?? "",
                        s.Valor09?.ToString("#,##0.00") ?? "",
                        s.Valor09.GetValueOrDefault() == 0 || s.Quantidade09.GetValueOrDefault() == 0 ? "0" : (s.Valor09 / s.Quantidade09).Value.ToString("#,##0.00"),
                        s.Quantidade10?.ToString("#,##0.00") ?? "",
                        s.Valor10?.ToString("#,##0.00") ?? "",
                        s.Valor10.GetValueOrDefault() == 0 || s.Quantidade10.GetValueOrDefault() == 0 ? "0" : (s.Valor10 / s.Quantidade10).Value.ToString("#,##0.00"),
                        s.Quantidade11?.ToString("#,##0.00") ?? "",
                        s.Valor11?.ToString("#,##0.00") ?? "",
                        s.Valor11.GetValueOrDefault() == 0 || s.Quantidade11.GetValueOrDefault() == 0 ? "0" : (s.Valor11 / s.Quantidade11).Value.ToString("#,##0.00"),
                        s.Quantidade12?.ToString("#,##0.00") ?? "",
                        s.Valor12?.ToString("#,##0.00") ?? "",
                        s.Valor12.GetValueOrDefault() == 0 || s.Quantidade12.GetValueOrDefault() == 0 ? "0" : (s.Valor12 / s.Quantidade12).Value.ToString("#,##0.00")
                    };

                    sb.AppendLine(valores.ToSeparatedString(";"));
                }

                return new MemoryStream(Encoding.GetEncoding("windows-1252").GetBytes(sb.ToString()));
            }
            catch (Exception ex)
            {
                return ex.Message.ToMemoryStream();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Mono's System.ServiceModel.Web has no WebFaultException&lt;T&gt;, and a method that builds
        /// one fails to compile there; built here, only this helper fails under Mono (a 500).
        /// </summary>
        private static Exception falha(string mensagem, HttpStatusCode codigo)
        {
            // Returning the exception instead of throwing it lets callers write throw falha(...),
            // so the compiler sees that the catch block always leaves the method. The message
            // becomes the fault body, with the given status.
            return new WebFaultException<string>(mensagem, codigo);
        }
    }
}
