/*
 * Exposes administrative operations as WCF web endpoints that take a session id and return an
 * ApiResponseDTO whose Dados carries a JSON string produced by JsonConvert. Read endpoints follow
 * one path: validate the session, WorkingUnit.Init, query a Reader, serialize the result. Write
 * endpoints read a JSON body from the request Stream, open a WorkingUnit transaction, change
 * business objects through a fresh Repositorio, call SubmitChanges, usually log an audit entry
 * through TransacaoRealizadaService, and commit. Each public method ends with FinalizeWork in
 * finally, and each method that starts a transaction calls RollbackTransaction in catch, so the
 * order is Init, StartTransaction, work, Commit or Rollback, then FinalizeWork. SalvaAprovacao
 * also applies approved or rejected requests to payables, receivables, invoices, stock and
 * purchases, and some saves clear entries of the per-database CacheContext.
 */
using Domain.Administracao;
using Domain.Compras;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Financeiro;
using Domain.Vendas;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using BusinessObjects.service;
using DataAccess.Context;
using DataAccess.Reader;
using DataTransfer.DTO;
using Infra.TypeExtension;
using Newtonsoft.Json;
using DataAccess.Cache;
using System.Net;
using System.Data.Linq;

namespace VeldeVik.services
{
    /// <summary>
    /// Holds no fields, so per-request state lives only in WorkingUnit, SessionController, the
    /// Repositorio each method creates and the CacheContext. Methods never call one another, except
    /// the certificate endpoints, which share criaServicoDeCertificados.
    /// </summary>
    public class AdministracaoAPIService : IAdministracaoAPIService
    {
        #region Perfis

        /// <summary>
        /// Returns every profile from PerfilReader. The list is serialized into Dados as a string,
        /// so the client parses that JSON separately after reading the response.
        /// </summary>
        public ApiResponseDTO ListaPerfis(string sessionId)
        {
            try
            {
                // ValidateSession sits inside the try here, so a rejected session comes back as a
                // failure DTO with a 500 status instead of escaping the method.
                SessionController.ValidateSession(sessionId);

                // Init runs before the reader is created, and the finally block pairs it with
                // FinalizeWork on both the success and the failure path.
                WorkingUnit.Init(sessionId);

                PerfilReader reader = new PerfilReader();

                var perfis = reader.ListaPerfis();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(perfis)
                };
            }
            catch (Exception ex)
            {
                // Only this method and SalvaPerfil set the HTTP status to 500 and copy the
                // exception message into the status description. The other endpoints report
                // failure solely through IsSucesso false and Mensagem.
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates or updates a profile from a JSON PerfilDTO body and returns its Identificador.
        /// Loading, updating, saving, submitting, auditing and committing all happen inside one
        /// transaction.
        /// </summary>
        public ApiResponseDTO SalvaPerfil(string sessionId, Stream inputStream)
        {
            // Called before the try, so a rejected session propagates to the caller as an
            // exception; neither the failure DTO nor FinalizeWork is reached. Most other methods
            // that read a request body place it the same way.
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                PerfilDTO perfilDTO = JsonConvert.DeserializeObject<PerfilDTO>(json);

                // Example: a body with Id 0 builds an empty PerfilBO. A body with Id 12 asks
                // ConsultaPerfil for profile 12, and a null answer is handled just below.
                PerfilBO perfil = (perfilDTO.Id == 0)? new PerfilBO() : repo.Perfis.ConsultaPerfil(perfilDTO.Id);

                // A missing profile throws, and the catch turns it into a rollback, a 500 status
                // and the message 'Perfil não encontrado!'.
                if (perfil == null)
                {
                    throw new Exception("Perfil não encontrado!");
                }

                // The repository is attached before Atualiza runs, so the update already works
                // against this request's repository.
                perfil.Repositorio = repo;

                perfil.Atualiza(perfilDTO);

                repo.Perfis.SalvaPerfil(perfil);

                // The submit happens before the audit call, which reads perfil.Id. For a new
                // profile, that Id is therefore read after the changes were written.
                repo.SubmitChanges();

                TransacaoRealizadaService transacaoService = new TransacaoRealizadaService();

                // The action label comes from the incoming DTO Id, not from the saved object: Id 0
                // logs INCLUSÃO and any other value logs ALTERAÇÃO.
                transacaoService.Salva(sessionId, "PERFIS DE USUÁRIOS", (perfilDTO.Id == 0) ? "INCLUSÃO" : "ALTERAÇÃO", perfil.Id);

                // Commit comes after the audit call, so an exception raised by the audit service
                // still leads to RollbackTransaction.
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(perfil.Identificador)
                };
            }
            catch (Exception ex)
            {
                // Any exception in the try ends here. That includes a JsonReaderException from a
                // malformed body, a NullReferenceException when the body is the text null, and the
                // not-found error above.
                WorkingUnit.RollbackTransaction();

                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion Perfis

        #region Conta de E-mail

        /// <summary>
        /// Lists email accounts through ContaDeEmailReader. Unlike ListaPerfis, a failure here
        /// leaves the HTTP status untouched and is reported only through IsSucesso false and
        /// Mensagem.
        /// </summary>
        public ApiResponseDTO ListaContasDeEmail(string sessionId)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                ContaDeEmailReader reader = new ContaDeEmailReader();

                var contas = reader.ListaContas();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(contas)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Looks up one account by the id string, converted with the ToInt extension. Whatever the
        /// reader returns is serialized as-is; a null result becomes the JSON text null in Dados.
        /// </summary>
        public ApiResponseDTO ConsultaContaDeEmail(string sessionId, string idConta)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                ContaDeEmailReader reader = new ContaDeEmailReader();

                ContaDeEmailDTO conta = reader.ConsultaConta(idConta.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(conta)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Same create-or-update flow as SalvaPerfil, applied to email accounts, and it returns the
        /// account's Identificador.
        /// </summary>
        public ApiResponseDTO SalvaContaDeEmail(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                ContaDeEmailDTO contaDTO = JsonConvert.DeserializeObject<ContaDeEmailDTO>(json);

                // Id 0 creates a new ContaDeEmailBO. Otherwise ConsultaConta loads the stored
                // account, and a null result aborts with 'Conta não encontrada!'.
                ContaDeEmailBO conta = (contaDTO.Id == 0) ? new ContaDeEmailBO() : repo.ContasDeEmails.ConsultaConta(contaDTO.Id);

                if (conta == null)
                {
                    throw new Exception("Conta não encontrada!");
                }

                conta.Atualiza(contaDTO);

                repo.ContasDeEmails.SalvaConta(conta);

                repo.SubmitChanges();

                TransacaoRealizadaService transacaoService = new TransacaoRealizadaService();

                // The audit entry is filed under CONTAS DE E-MAIL with INCLUSÃO or ALTERAÇÃO
                // chosen from the request Id. It points to conta.Id as read after the submit.
                transacaoService.Salva(sessionId, "CONTAS DE E-MAIL", (contaDTO.Id == 0) ? "INCLUSÃO" : "ALTERAÇÃO", conta.Id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(conta.Identificador)
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Deletes an email account whose id arrives as a bare JSON number in the body, for example
        /// the text 7. The account configured for sending purchase orders cannot be deleted.
        /// </summary>
        public ApiResponseDTO ExcluiContaDeEmail(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                // A body that is not a number makes DeserializeObject<int> throw, and the catch
                // rolls back and returns the message.
                int id = JsonConvert.DeserializeObject<int>(json);

                // Worked case: if the system parameter ID_CONTA_EMAIL_ORDENS_DE_COMPRA holds 7 and
                // the body is 7, the delete is refused before anything changes. With a body of 8,
                // the delete proceeds.
                if (repo.ParametrosDeSistema.ValorDeParametroAsInt("ID_CONTA_EMAIL_ORDENS_DE_COMPRA") == id)
                {
                    throw new Exception("Não é possível excluir porque a conta é utilizada para envio de ordens de compra!");
                }

                repo.ContasDeEmails.ExcluiConta(id);

                repo.SubmitChanges();

                TransacaoRealizadaService transacaoService = new TransacaoRealizadaService();

                // The audit entry records the requested id directly, because this method never
                // loads the account as an object.
                transacaoService.Salva(sessionId, "CONTAS DE E-MAIL", "EXCLUSÃO", id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion Conta de E-mail

        #region Gerenciador de Documentos

        /// <summary>
        /// Stores a file record from a JSON ArquivoDTO, returns its Identificador, and logs the
        /// change under COMPARTILHAMENTO DE DOCUMENTOS.
        /// </summary>
        public ApiResponseDTO SalvaArquivo(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                ArquivoDTO arquivoDTO = JsonConvert.DeserializeObject<ArquivoDTO>(json);

                // A new ArquivoBO is built on every call, whatever the DTO Id is. The incoming Id
                // only changes the audit label below.
                ArquivoBO arquivo = new ArquivoBO()
                {
                    Repositorio = repo
                };

                arquivo.Atualiza(arquivoDTO);

                repo.Arquivos.Salva(arquivo);

                repo.SubmitChanges();

                // Id 0 logs INCLUSÃO and any other value logs ALTERAÇÃO, while the entry points to
                // arquivo.Id as read after the submit.
                string acao = (arquivoDTO.Id == 0) ? "INCLUSÃO" : "ALTERAÇÃO";

                TransacaoRealizadaService transacaoService = new TransacaoRealizadaService();

                transacaoService.Salva(sessionId, "COMPARTILHAMENTO DE DOCUMENTOS", acao, arquivo.Id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(arquivo.Identificador)
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the documents linked to one source record: origem names the kind of record and
        /// idOrigem, converted with ToInt, gives its id.
        /// </summary>
        public ApiResponseDTO ListaDocumentosVinculados(string sessionId, string origem, string idOrigem)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                DocumentosVinculadosReader reader = new DocumentosVinculadosReader();

                DocumentosVinculadosDTO documentos = reader.ListaDocumentosVinculados(origem, idOrigem.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(documentos)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Reads a JSON array of ids such as [3, 7] and asks ArquivosReader for files of origin
        /// 'Nota Fiscal de Fornecedor' with extension .xml for those ids. It only reads and opens
        /// no transaction.
        /// </summary>
        public ApiResponseDTO ListaXmlsDeNotasFiscaisDeEntrada(string sessionId, Stream inputStream)
        {
            try
            {
                // ValidateSession is inside the try here, unlike the other body-reading methods,
                // so a bad session yields a failure DTO.
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                string json;

                StreamReader streamReader = new StreamReader(inputStream);

                json = streamReader.ReadToEnd();

                // A body of the text null deserializes to a null sequence, which is passed
                // straight to the reader.
                IEnumerable<int> ids = JsonConvert.DeserializeObject<IEnumerable<int>>(json);

                ArquivosReader reader = new ArquivosReader();

                List<ArquivoDTO> arquivos = reader.ListaArquivos("Nota Fiscal de Fornecedor", ids, ".xml");

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(arquivos)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns file DTOs for a JSON list of file ids, for example [12, 15], through
        /// ArquivosReader.ListaArquivos(ids).
        /// </summary>
        public ApiResponseDTO ListaArquivosUsandoId(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                // The success path returns without CommitTransaction. Only the catch calls
                // RollbackTransaction, and FinalizeWork runs in both cases.
                WorkingUnit.StartTransaction();

                StreamReader streamReader = new StreamReader(inputStream);

                json = streamReader.ReadToEnd();

                List<int> ids = JsonConvert.DeserializeObject<List<int>>(json);

                ArquivosReader arquivosReader = new ArquivosReader();

                List<ArquivoDTO> arquivos = arquivosReader.ListaArquivos(ids);

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(arquivos)
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion Gerenciador de Documentos

        #region Gerenciamento de Permissões

        /// <summary>
        /// Returns a user's company access permissions as PermissoesDeAcessoAEmpresasDTO, the same
        /// type that SalvaPermissoesDeAcessoAEmpresas receives back with IsAcessoPermitido flags
        /// and IdPermissao values.
        /// </summary>
        public ApiResponseDTO ListaPermissoesDeAcessoAEmpresas(string sessionId, string idUsuario)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                PermissoesDeAcessoAEmpresasReader reader = new PermissoesDeAcessoAEmpresasReader();

                PermissoesDeAcessoAEmpresasDTO permissoes = reader.ListaPermissoes(idUsuario.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(permissoes)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Rebuilds a user's company permissions from the posted DTO. Existing permission objects
        /// are reused where the client sends back their IdPermissao, and new ones are created for
        /// newly allowed companies. The resulting list goes to SalvaPermissoesDoUsuario, then the
        /// cached Empresas of this database is cleared and one audit entry is written.
        /// </summary>
        public ApiResponseDTO SalvaPermissoesDeAcessoAEmpresas(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                PermissoesDeAcessoAEmpresasDTO permissaoDTO = JsonConvert.DeserializeObject<PermissoesDeAcessoAEmpresasDTO>(json);

                // Indexes the user's current permissions by their own Id. ToDictionary throws
                // ArgumentException if two share an Id, which aborts the save through the catch.
                Dictionary<int, PermissaoDeAcessoAEmpresaBO> dict = repo.PermissoesDeAcessoAEmpresas.ListaPermissoesDoUsuario(permissaoDTO.IdUsuario).ToDictionary(p => p.Id);

                // Associa is called on every loaded permission, including any that will not appear
                // in the new list.
                repo.Associa(dict.Values);

                List<PermissaoDeAcessoAEmpresaBO> permissoes = new List<PermissaoDeAcessoAEmpresaBO>();

                // Only entries with IsAcessoPermitido true are processed. Companies sent with
                // false are simply left out of the list passed on, and a null Empresas collection
                // makes Where throw ArgumentNullException.
                foreach (PermissoesDeAcessoAEmpresasDTO.Empresa empresa in permissaoDTO.Empresas.Where(u => u.IsAcessoPermitido))
                {
                    // Worked case: the user holds permission 10 for company 1 and permission 11
                    // for company 2. The client sends company 1 allowed with IdPermissao 10,
                    // company 2 not allowed, and company 3 allowed without IdPermissao. The list
                    // becomes the stored object 10 plus a new object for company 3, and 11 is
                    // absent. An IdPermissao not among the user's permissions also yields a new
                    // object.
                    PermissaoDeAcessoAEmpresaBO permissao = (empresa.IdPermissao.HasValue && dict.ContainsKey(empresa.IdPermissao.Value)) ? dict[empresa.IdPermissao.Value] : new PermissaoDeAcessoAEmpresaBO()
                    {
                        IdEmpresa = empresa.IdEmpresa,
                        IdUsuario = permissaoDTO.IdUsuario,
                        Repositorio = repo
                    };

                    permissoes.Add(permissao);
                }

                // SalvaPermissoesDoUsuario receives the complete set of permissions built above
                // for this user.
                repo.PermissoesDeAcessoAEmpresas.SalvaPermissoesDoUsuario(permissaoDTO.IdUsuario, permissoes);

                repo.SubmitChanges();

                // The cache is chosen by the database name of the current connection, obtained by
                // casting WorkingUnit.GetDb() to DataContext. The cast throws InvalidCastException
                // if GetDb returns another type.
                CacheContext context = CacheProvider.RecuperaCache(((DataContext)WorkingUnit.GetDb()).Connection.Database);

                // Setting Empresas to null drops this database's cached company data after the
                // submit. This happens before commit, so the cache stays cleared even if a later
                // step rolls back.
                if (context.Empresas != null)
                {
                    context.Empresas = null;
                }

                TransacaoRealizadaService transacaoService = new TransacaoRealizadaService();

                // One ALTERAÇÃO entry is written per save, keyed by the user id rather than by any
                // permission id.
                transacaoService.Salva(sessionId, "PERMISSÕES DE USUÁRIO DE ACESSO A EMPRESAS", "ALTERAÇÃO", permissaoDTO.IdUsuario);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Cost-center counterpart of ListaPermissoesDeAcessoAEmpresas. It returns the DTO that
        /// SalvaPermissoesDeAcessoACentrosDeCustos accepts.
        /// </summary>
        public ApiResponseDTO ListaPermissoesDeAcessoACentrosDeCustos(string sessionId, string idUsuario)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                PermissoesDeAcessoACentrosDeCustosReader reader = new PermissoesDeAcessoACentrosDeCustosReader();

                PermissoesDeAcessoACentrosDeCustosDTO permissoes = reader.ListaPermissoes(idUsuario.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(permissoes)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Same reuse-or-create flow as the company permissions, over CentrosDeCustos. Unlike that
        /// method, it does not touch the cache.
        /// </summary>
        public ApiResponseDTO SalvaPermissoesDeAcessoACentrosDeCustos(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                PermissoesDeAcessoACentrosDeCustosDTO permissaoDTO = JsonConvert.DeserializeObject<PermissoesDeAcessoACentrosDeCustosDTO>(json);

                // A client IdPermissao matching one of these keys keeps the stored object
                // unchanged. For example, IdPermissao 5 reuses permission 5 even if the entry's
                // IdCentroDeCustos differs, because only new objects take IdCentroDeCustos from
                // the DTO.
                Dictionary<int, PermissaoDeAcessoACentroDeCustosBO> dict = repo.PermissoesDeAcessoACentrosDeCustos.ListaPermissoesDoUsuario(permissaoDTO.IdUsuario).ToDictionary(p => p.Id);

                repo.Associa(dict.Values);

                List<PermissaoDeAcessoACentroDeCustosBO> permissoes = new List<PermissaoDeAcessoACentroDeCustosBO>();

                // Cost centers sent with IsAcessoPermitido false are omitted from the list handed
                // to SalvaPermissoesDoUsuario.
                foreach (PermissoesDeAcessoACentrosDeCustosDTO.CentroDeCustos cc in permissaoDTO.CentrosDeCustos.Where(u => u.IsAcessoPermitido))
                {
                    PermissaoDeAcessoACentroDeCustosBO permissao = (cc.IdPermissao.HasValue && dict.ContainsKey(cc.IdPermissao.Value)) ? dict[cc.IdPermissao.Value] : new PermissaoDeAcessoACentroDeCustosBO()
                    {
                        IdCentroDeCustos = cc.IdCentroDeCustos,
                        IdUsuario = permissaoDTO.IdUsuario,
                        Repositorio = repo
                    };

                    permissoes.Add(permissao);
                }

                repo.PermissoesDeAcessoACentrosDeCustos.SalvaPermissoesDoUsuario(permissaoDTO.IdUsuario, permissoes);

                repo.SubmitChanges();

                TransacaoRealizadaService transacaoService = new TransacaoRealizadaService();

                transacaoService.Salva(sessionId, "PERMISSÕES DE USUÁRIO DE ACESSO A CENTROS DE CUSTOS", "ALTERAÇÃO", permissaoDTO.IdUsuario);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Business-unit variant of the permission listings. It takes the user id as a string
        /// converted with ToInt.
        /// </summary>
        public ApiResponseDTO ListaPermissoesDeAcessoAUnidadesDeNegocios(string sessionId, string idUsuario)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                PermissoesDeAcessoAUnidadesDeNegociosReader reader = new PermissoesDeAcessoAUnidadesDeNegociosReader();

                PermissoesDeAcessoAUnidadesDeNegociosDTO permissoes = reader.ListaPermissoes(idUsuario.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(permissoes)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Business-unit version of the same reuse-or-create flow. A DTO that lists the same
        /// IdPermissao twice adds the same stored object twice to the list.
        /// </summary>
        public ApiResponseDTO SalvaPermissoesDeAcessoAUnidadesDeNegocios(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                PermissoesDeAcessoAUnidadesDeNegociosDTO permissaoDTO = JsonConvert.DeserializeObject<PermissoesDeAcessoAUnidadesDeNegociosDTO>(json);

                Dictionary<int, PermissaoDeAcessoAUnidadeDeNegocioBO> dict = repo.PermissoesDeAcessoAUnidadesDeNegocios.ListaPermissoesDoUsuario(permissaoDTO.IdUsuario).ToDictionary(p => p.Id);

                repo.Associa(dict.Values);

                List<PermissaoDeAcessoAUnidadeDeNegocioBO> permissoes = new List<PermissaoDeAcessoAUnidadeDeNegocioBO>();

                // Iterates Unidades filtered by IsAcessoPermitido. A null Unidades collection
                // makes Where throw ArgumentNullException, which rolls the save back.
                foreach (PermissoesDeAcessoAUnidadesDeNegociosDTO.Unidade un in permissaoDTO.Unidades.Where(u => u.IsAcessoPermitido))
                {
                    PermissaoDeAcessoAUnidadeDeNegocioBO permissao = (un.IdPermissao.HasValue && dict.ContainsKey(un.IdPermissao.Value)) ? dict[un.IdPermissao.Value] : new PermissaoDeAcessoAUnidadeDeNegocioBO()
                    {
                        IdUnidadeDeNegocio = un.IdUnidadeDeNegocio,
                        IdUsuario = permissaoDTO.IdUsuario,
                        Repositorio = repo
                    };

                    permissoes.Add(permissao);
                }

                repo.PermissoesDeAcessoAUnidadesDeNegocios.SalvaPermissoesDoUsuario(permissaoDTO.IdUsuario, permissoes);

                repo.SubmitChanges();

                TransacaoRealizadaService transacaoService = new TransacaoRealizadaService();

                transacaoService.Salva(sessionId, "PERMISSÕES DE USUÁRIO DE ACESSO A UNIDADES DE NEGÓCIOS", "ALTERAÇÃO", permissaoDTO.IdUsuario);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Operation-nature variant of the permission listings.
        /// </summary>
        public ApiResponseDTO ListaPermissoesDeAcessoANaturezasDeOperacoes(string sessionId, string idUsuario)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                PermissoesDeAcessoANaturezasDeOperacoesReader reader = new PermissoesDeAcessoANaturezasDeOperacoesReader();

                PermissoesDeAcessoANaturezasDeOperacoesDTO permissoes = reader.ListaPermissoes(idUsuario.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(permissoes)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Operation-nature version of the reuse-or-create flow. Like the company permissions save,
        /// it also clears the cached Empresas of the database before commit.
        /// </summary>
        public ApiResponseDTO SalvaPermissoesDeAcessoANaturezasDeOperacoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                PermissoesDeAcessoANaturezasDeOperacoesDTO permissaoDTO = JsonConvert.DeserializeObject<PermissoesDeAcessoANaturezasDeOperacoesDTO>(json);

                Dictionary<int, PermissaoDeAcessoANaturezaDeOperacaoBO> dict = repo.PermissoesDeAcessoANaturezasDeOperacoes.ListaPermissoesDoUsuario(permissaoDTO.IdUsuario).ToDictionary(p => p.Id);

                repo.Associa(dict.Values);

                List<PermissaoDeAcessoANaturezaDeOperacaoBO> permissoes = new List<PermissaoDeAcessoANaturezaDeOperacaoBO>();

                foreach (PermissoesDeAcessoANaturezasDeOperacoesDTO.Natureza nat in permissaoDTO.Naturezas.Where(u => u.IsAcessoPermitido))
                {
                    // New objects carry IdNatureza and the user id from the request, while reused
                    // objects keep the IdNatureza they were stored with.
                    PermissaoDeAcessoANaturezaDeOperacaoBO permissao = (
                        nat.IdPermissao.HasValue && dict.ContainsKey(nat.IdPermissao.Value)) ? dict[nat.IdPermissao.Value] : new PermissaoDeAcessoANaturezaDeOperacaoBO()
                    {
                        IdNatureza = nat.IdNatureza,
                        IdUsuario = permissaoDTO.IdUsuario,
                        Repositorio = repo
                    };

                    permissoes.Add(permissao);
                }

                repo.PermissoesDeAcessoANaturezasDeOperacoes.SalvaPermissoesDoUsuario(permissaoDTO.IdUsuario, permissoes);

                repo.SubmitChanges();

                // Same cache lookup as in the company save: the database name of the current
                // connection selects the CacheContext whose Empresas is dropped.
                CacheContext context = CacheProvider.RecuperaCache(((DataContext)WorkingUnit.GetDb()).Connection.Database);

                if (context.Empresas != null)
                {
                    context.Empresas = null;
                }

                TransacaoRealizadaService transacaoService = new TransacaoRealizadaService();

                transacaoService.Salva(sessionId, "PERMISSÕES DE USUÁRIO DE ACESSO A EMPRESAS", "ALTERAÇÃO", permissaoDTO.IdUsuario);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion Gerenciamento de Permissões

        #region Parametros do sistema

        /// <summary>
        /// Returns the audit entries for one screen name (tela) and one record id, the id converted
        /// from its string with ToInt.
        /// </summary>
        public ApiResponseDTO ListaTransacoesRealizadasDaOrigem(string sessionId, string tela, string idOrigem)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                TransacoesRealizadasReader reader = new TransacoesRealizadasReader();

                TransacoesRealizadasDTO transacoesRealizadas = reader.ListaTransacoes(tela, idOrigem.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(transacoesRealizadas)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the same audit listing for several origins at once, taking a JSON list of
        /// FiltroDeOrigemDeTransacaoRealizadaDTO filters from the body.
        /// </summary>
        public ApiResponseDTO ListaTransacoesRealizadasPorOrigens(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                // As in ListaArquivosUsandoId, a transaction is started but the success path
                // returns without committing. Only the catch rolls back.
                WorkingUnit.StartTransaction();

                StreamReader streamReader = new StreamReader(inputStream);

                json = streamReader.ReadToEnd();

                List<FiltroDeOrigemDeTransacaoRealizadaDTO> filtros = JsonConvert.DeserializeObject<List<FiltroDeOrigemDeTransacaoRealizadaDTO>>(json);

                TransacoesRealizadasReader reader = new TransacoesRealizadasReader();

                TransacoesRealizadasDTO transacoesRealizadas = reader.ListaTransacoes(filtros);

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(transacoesRealizadas)
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Sets the system parameter DATA_FECHAMENTO_CONTABIL to a posted date. It first checks
        /// that the date is not in the future and fits the SQL Server datetime range, then audits
        /// the change and clears the cached system parameters after commit.
        /// </summary>
        public ApiResponseDTO SalvaDataDeFechamentoContabil(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                StreamReader reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                // The body must be a JSON date string. Text that Json.NET cannot read as a
                // DateTime throws and goes to the rollback path.
                DateTime data = JsonConvert.DeserializeObject<DateTime>(json);

                // The comparison is against DateTime.Today, midnight of the server's current day,
                // so any later time today also counts as future. Today at 00:00 passes, while
                // today at 10:30 is refused.
                if (data > DateTime.Today)
                {
                    throw new Exception("Operação não permitida para data futura!");
                }

                // The SqlDateTime bounds give the range that a SQL Server datetime value can hold.
                DateTime sqlMin = System.Data.SqlTypes.SqlDateTime.MinValue.Value;

                DateTime sqlMax = System.Data.SqlTypes.SqlDateTime.MaxValue.Value;

                // Both bounds are exclusive, so a value equal to either limit is refused. A
                // default DateTime, with year 1, lies below the minimum and is refused as well.
                if ((data <= sqlMin) || (data >= sqlMax))
                {
                    throw new Exception("Data inválida!");
                }

                // The parameter row must already exist; this method never creates it.
                ParametroDeSistemaBO parametro = repo.ParametrosDeSistema.ConsultaParametro("DATA_FECHAMENTO_CONTABIL");

                if (parametro == null)
                {
                    throw new Exception("Parâmetro de sistema não encontrado!");
                }

                // The repository is attached only when the loaded object has none, leaving an
                // existing attachment untouched.
                if (parametro.Repositorio == null)
                {
                    parametro.Repositorio = repo;
                }

                // Stored as text in day/month/year form: day 5 of month 3 becomes '05/03/'
                // followed by the four-digit year, and the time part is dropped. Because no format
                // provider is given, '/' is replaced by the current culture's date separator.
                parametro.Valor = string.Format("{0:dd/MM/yyyy}", data);

                repo.ParametrosDeSistema.SalvaParametro(parametro);

                repo.SubmitChanges();

                // The audit text repeats the stored value, so the history shows what the closing
                // date became.
                new TransacaoRealizadaService().Salva(sessionId, "PARÂMETROS DE SISTEMA",
                    "ALTERAÇÃO", parametro.Id, $"Alterado para {parametro.Valor}");

                // Cache clearing comes after commit here, so a failed save leaves the cached
                // parameters in place. SalvaParametrosDeSistema clears before committing instead.
                WorkingUnit.CommitTransaction();

                // The cache key here is WorkingUnit.DatabaseName, not the connection's database
                // name used by the permission saves.
                CacheContext cache = CacheProvider.RecuperaCache(WorkingUnit.DatabaseName);

                cache.ParametrosDeSistema = null;

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(parametro.Identificador)
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion Parametros do sistema

        #region Notificacoes

        /// <summary>
        /// Lists notifications for the session's own user. The user and profile ids come from the
        /// session, so the request cannot name another user.
        /// </summary>
        public ApiResponseDTO ListaNotificacoesDoSistema(string sessionId)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                // GetSession runs only after ValidateSession succeeded, and its Usuario supplies
                // both ids passed to the reader.
                UsuarioDTO usuario = SessionController.GetSession(sessionId).Usuario;

                int usuarioId = usuario.Id;

                int perfilId = usuario.IdPerfil;

                NotificacaoDoSistemaReader reader = new NotificacaoDoSistemaReader();

                var notificacoes = reader.ListaNotificacoes(usuarioId, perfilId);

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(notificacoes)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion Notificacoes

        #region Aprovacoes de Pagamentos

        /// <summary>
        /// Filters approval requests with a FiltroDeAprovacoesDTO from the body and returns the
        /// reader's AprovacoesDTO. It opens no transaction.
        /// </summary>
        public ApiResponseDTO ListaAprovacoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                StreamReader streamReader = new StreamReader(inputStream);

                json = streamReader.ReadToEnd();

                // A body of the text null gives a null filter, which is passed unchanged to the
                // reader.
                FiltroDeAprovacoesDTO filtros = JsonConvert.DeserializeObject<FiltroDeAprovacoesDTO>(json);

                AprovacoesReader aprovacoesReader = new AprovacoesReader();

                AprovacoesDTO aprovacoes = aprovacoesReader.ListaAprovacoes(filtros);

                return new ApiResponseDTO()
                {
                    Dados = JsonConvert.SerializeObject(aprovacoes),
                    IsSucesso = true
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Loads one approval by id, converted from its string with ToInt, and serializes whatever
        /// the reader returns.
        /// </summary>
        public ApiResponseDTO ConsultaAprovacao(string sessionId, string idAprovacao)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                AprovacaoReader aprovacaoReader = new AprovacaoReader();

                AprovacaoDTO aprovacao = aprovacaoReader.ConsultaAprovacao(idAprovacao.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(aprovacao)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns what ConsultaUltimaAprovacao yields for an operation code and an origin record
        /// id, both converted from strings with ToInt, for example code '3' with origin '120'.
        /// </summary>
        public ApiResponseDTO ConsultaUltimaAprovacao(string sessionId, string codigoDaOperacao, string idOrigem)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                AprovacaoReader aprovacaoReader = new AprovacaoReader();

                AprovacaoDTO aprovacao = aprovacaoReader.ConsultaUltimaAprovacao(codigoDaOperacao.ToInt(), idOrigem.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(aprovacao)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Saves the decision on an approval request and carries out its effect in the same
        /// transaction. After the approval itself is submitted, its state and kind pick one branch.
        /// A branch may change a payable or receivable due date, update installments of an invoice
        /// or an outgoing fiscal note, post a stock adjustment with its accounting entry, update a
        /// purchase without order or a service measurement, or run a title payment.
        /// </summary>
        public ApiResponseDTO SalvaAprovacao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                AprovacaoDTO aprovacaoDTO = JsonConvert.DeserializeObject<AprovacaoDTO>(json);

                // Id 0 creates a new approval. Otherwise the stored one is loaded, and a missing
                // record aborts with 'Registro da aprovação não encontrado!'.
                AprovacaoBO aprovacao = (aprovacaoDTO.Id == 0) ? new AprovacaoBO() : repo.Aprovacoes.ConsultaAprovacao(aprovacaoDTO.Id);

                if (aprovacao == null)
                {
                    throw new Exception("Registro da aprovação não encontrado!");
                }

                if (aprovacao.Repositorio == null)
                {
                    aprovacao.Repositorio = repo;
                }

                // The session user must exist as a record. Its ValorAlcadaCompras is the limit
                // checked in the stock adjustment branch.
                UsuarioBO usuario = repo.Usuarios.ConsultaUsuarioDaSessao();

                if (usuario == null)
                {
                    throw new Exception("Cadastro do usuário não encontrado!");
                }

                // Atualiza applies the posted decision. The IsAprovada, IsIndeferida, IsCancelada
                // and kind flags below are read from the object after this update, not from the
                // DTO.
                aprovacao.Atualiza(aprovacaoDTO);

                repo.Aprovacoes.SalvaAprovacao(aprovacao);

                // The approval is submitted before its effects run. A branch that throws later
                // still sends the whole request to RollbackTransaction.
                repo.SubmitChanges();

                // Kinds are tested in order and only the first match runs. An approval that is
                // neither approved nor rejected is only saved.
                if (aprovacao.IsAprovada)
                {
                    // Inside the approved branch, each due-date kind still tests IsCancelada and
                    // IsIndeferida first. Only the final IsAprovada case changes the payable; the
                    // other two only write a log entry.
                    if (aprovacao.IsAlteracaoDeVencimentoDeContaAPagar)
                    {
                        // Dados holds the requested change as JSON. Its original and proposed due
                        // dates feed both the log texts and AlteraDataDeVencimento.
                        AlteracaoDeVencimentoDTO dto = JsonConvert.DeserializeObject<AlteracaoDeVencimentoDTO>(aprovacao.Dados);

                        if (aprovacao.IsCancelada)
                        {
                            new TransacaoRealizadaService().Salva(sessionId, "CONTAS A PAGAR",
                                "CANCELAMENTO", aprovacao.IdOrigem.Value, string.Format("Cancelada alteração de vencimento de {0:dd/MM/yyyy} para {1:dd/MM/yyyy} solicitada por {2}",
                                dto.DataVencimentOriginal, dto.DataVencimentoProposta, aprovacaoDTO.UsuarioSolicitante.Nome));
                        }
                        else if (aprovacao.IsIndeferida)
                        {
                            new TransacaoRealizadaService().Salva(sessionId, "CONTAS A PAGAR",
                                "INDEFERIMENTO", aprovacao.IdOrigem.Value, string.Format("Indeferida alteração de vencimento de {0:dd/MM/yyyy} para {1:dd/MM/yyyy} solicitada por {2}",
                                dto.DataVencimentOriginal, dto.DataVencimentoProposta, aprovacaoDTO.UsuarioSolicitante.Nome));
                        }
                        else if (aprovacao.IsAprovada)
                        {
                            // IdOrigem is the payable's id here. Its .Value throws
                            // InvalidOperationException when IdOrigem is null, which ends in
                            // rollback.
                            ContaAPagarBO conta = repo.ContasAPagar.Consulta(aprovacao.IdOrigem.Value);

                            if (conta == null)
                            {
                                throw new Exception("Conta a pagar não encontrada!");
                            }

                            // Same attach-if-missing rule as elsewhere, so AlteraDataDeVencimento
                            // runs with this request's repository.
                            if (conta.Repositorio == null)
                            {
                                conta.Repositorio = repo;
                            }

                            conta.AlteraDataDeVencimento(dto);

                            repo.ContasAPagar.Salva(conta);

                            // This second SubmitChanges writes the payable after the approval's
                            // own submit. Both belong to the transaction committed at the end.
                            repo.SubmitChanges();

                            new TransacaoRealizadaService().Salva(sessionId, "CONTAS A PAGAR",
                                "APROVAÇÃO", aprovacao.IdOrigem.Value, string.Format("Vencimento alterado de {0:dd/MM/yyyy} para {1:dd/MM/yyyy} conforme solicitação de {2}",
                                dto.DataVencimentOriginal, dto.DataVencimentoProposta, aprovacaoDTO.UsuarioSolicitante.Nome));
                        }
                    }
                    else if (aprovacao.IsAlteracaoDeVencimentoDeContaAReceber)
                    {
                        // Receivable counterpart of the payable branch. It parses the same
                        // AlteracaoDeVencimentoDTO from Dados and logs under CONTAS A RECEBER.
                        AlteracaoDeVencimentoDTO dto = JsonConvert.DeserializeObject<AlteracaoDeVencimentoDTO>(aprovacao.Dados);

                        if (aprovacao.IsCancelada)
                        {
                            new TransacaoRealizadaService().Salva(sessionId, "CONTAS A RECEBER",
                                "CANCELAMENTO", aprovacao.IdOrigem.Value, string.Format("Cancelada alteração de vencimento de {0:dd/MM/yyyy} para {1:dd/MM/yyyy} solicitada por {2}",
                                dto.DataVencimentOriginal, dto.DataVencimentoProposta, aprovacaoDTO.UsuarioSolicitante.Nome));
                        }
                        else if (aprovacao.IsIndeferida)
                        {
                            new TransacaoRealizadaService().Salva(sessionId, "CONTAS A RECEBER",
                                "INDEFERIMENTO", aprovacao.IdOrigem.Value, string.Format("Indeferida alteração de vencimento de {0:dd/MM/yyyy} para {1:dd/MM/yyyy} solicitada por {2}",
                                dto.DataVencimentOriginal, dto.DataVencimentoProposta, aprovacaoDTO.UsuarioSolicitante.Nome));
                        }
                        else if (aprovacao.IsAprovada)
                        {
                            // IdOrigem points to the receivable here, and a missing one aborts
                            // with 'Conta a receber não encontrada!'.
                            ContaAReceberBO conta = repo.ContasAReceber.Consulta(aprovacao.IdOrigem.Value);

                            if (conta == null)
                            {
                                throw new Exception("Conta a receber não encontrada!");
                            }

                            if (conta.Repositorio == null)
                            {
                                conta.Repositorio = repo;
                            }

                            conta.AlteraDataDeVencimento(dto);

                            repo.ContasAReceber.Salva(conta);

                            repo.SubmitChanges();

                            new TransacaoRealizadaService().Salva(sessionId, "CONTAS A RECEBER",
                                "APROVAÇÃO", aprovacao.IdOrigem.Value, string.Format("Vencimento alterado de {0:dd/MM/yyyy} para {1:dd/MM/yyyy} conforme solicitação de {2}",
                                dto.DataVencimentOriginal, dto.DataVencimentoProposta, aprovacaoDTO.UsuarioSolicitante.Nome));
                        }
                    }
                    else if (aprovacao.IsAlteracaoDeDuplicatasDeFaturaDeVenda)
                    {
                        // For invoice installment changes, Dados holds an
                        // AlteracaoDeDuplicatasDTO. The log texts take the requester's name from
                        // the stored approval, whereas the due-date branches take it from the
                        // posted DTO.
                        var dto = JsonConvert.DeserializeObject<AlteracaoDeDuplicatasDTO>(aprovacao.Dados);

                        if (aprovacao.IsCancelada)
                        {
                            new TransacaoRealizadaService().Salva(sessionId, "FATURAS",
                                "CANCELAMENTO", aprovacao.IdOrigem.Value, "Cancelamento da alteração de duplicatas solicitada por " + aprovacao.UsuarioSolicitante.Nome);
                        }
                        else if (aprovacao.IsIndeferida)
                        {
                            new TransacaoRealizadaService().Salva(sessionId, "FATURAS",
                                "INDEFERIMENTO", aprovacao.IdOrigem.Value, "Indeferimento da alteração de duplicatas solicitada por " + aprovacao.UsuarioSolicitante.Nome);
                        }
                        else if (aprovacao.IsAprovada)
                        {
                            // IdOrigem is the invoice id, and its installments are updated through
                            // AtualizaDuplicatas with the parsed DTO.
                            FaturaBO fatura = repo.Faturas.ConsultaFatura(aprovacao.IdOrigem.Value);

                            if (fatura == null)
                            {
                                throw new Exception("Fatura não encontrada!");
                            }

                            if (fatura.Repositorio == null)
                            {
                                fatura.Repositorio = repo;
                            }

                            fatura.AtualizaDuplicatas(dto);

                            repo.Faturas.SalvaFatura(fatura);

                            repo.SubmitChanges();

                            new TransacaoRealizadaService().Salva(sessionId, "FATURAS",
                                "APROVAÇÃO", aprovacao.IdOrigem.Value, "Alteração das duplicatas conforme solicitação de " + aprovacao.UsuarioSolicitante.Nome);
                        }
                    }
                    else if (aprovacao.IsAlteracaoDeDuplicatasDeNFDeVenda)
                    {
                        // Same installment flow for an outgoing fiscal note, logged under NOTAS
                        // FISCAIS DE SAÍDA.
                        var dto = JsonConvert.DeserializeObject<AlteracaoDeDuplicatasDTO>(aprovacao.Dados);

                        if (aprovacao.IsCancelada)
                        {
                            new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE SAÍDA",
                                "CANCELAMENTO", aprovacao.IdOrigem.Value, "Cancelamento da alteração de duplicatas solicitada por " + aprovacao.UsuarioSolicitante.Nome);
                        }
                        else if (aprovacao.IsIndeferida)
                        {
                            new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE SAÍDA",
                                "INDEFERIMENTO", aprovacao.IdOrigem.Value, "Indeferimento da alteração de duplicatas solicitada por " + aprovacao.UsuarioSolicitante.Nome);
                        }
                        else if (aprovacao.IsAprovada)
                        {
                            // IdOrigem is the outgoing note's id, and a missing note aborts with
                            // 'Nota fiscal não encontrada!'.
                            NotaFiscalDeSaidaBO nf = repo.NotasFiscaisDeSaida.Consulta(aprovacao.IdOrigem.Value);

                            if (nf == null)
                            {
                                throw new Exception("Nota fiscal não encontrada!");
                            }

                            if (nf.Repositorio == null)
                            {
                                nf.Repositorio = repo;
                            }

                            nf.AtualizaDuplicatas(dto);

                            repo.NotasFiscaisDeSaida.Salva(nf);

                            repo.SubmitChanges();

                            new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE SAÍDA",
                                "APROVAÇÃO", aprovacao.IdOrigem.Value, "Alteração das duplicatas conforme solicitação de " + aprovacao.UsuarioSolicitante.Nome);
                        }
                    }
                    else if (aprovacao.IsAjusteDeEstoque)
                    {
                        // Stock adjustments act only in the approved state. Cancel and reject
                        // variants have no branch here, so only the saved approval remains.
                        if (aprovacao.IsAprovada)
                        {
                            var dto = JsonConvert.DeserializeObject<SolicitacaoDeAjusteDeEstoqueDTO>(aprovacao.Dados);

                            // Worked case: an adjustment valued 1500 against a limit of 1000
                            // throws 'Alçada insuficiente!' and rolls back, while 1000 against
                            // 1000 passes because the check is strictly greater. The limit is the
                            // approver's, taken from the session user, not the requester's.
                            if (dto.Ajuste.Valor > usuario.ValorAlcadaCompras)
                            {
                                throw new Exception("Alçada insuficiente!");
                            }

                            // The adjustment becomes a new stock movement built from dto.Ajuste
                            // and attached to this request's repository.
                            MovimentoDeEstoqueBO movimento = new MovimentoDeEstoqueBO()
                            {
                                Repositorio = repo
                            };

                            movimento.Atualiza(dto.Ajuste);

                            repo.MovimentosDeEstoque.SalvaMovimento(movimento);

                            // The movement is submitted before the two checks below run. If either
                            // check throws, the catch rolls the transaction back.
                            repo.SubmitChanges();

                            repo.SaldosDeEstoque.Valida(movimento);

                            // ValidaLimitesDeQuantidade takes an array, so the single movement is
                            // wrapped in a one-element array.
                            repo.ContratosDeArmazenagem.ValidaLimitesDeQuantidade(new MovimentoDeEstoqueBO[] { movimento });

                            LancamentoContabilBO lancamento = new LancamentoContabilBO();

                            lancamento.Repositorio = repo;

                            lancamento.Atualiza(dto.Ajuste.LancamentoContabil);

                            // The accounting entry is linked to the movement through IdOrigem,
                            // read after the movement's submit. Valida runs before the entry is
                            // saved.
                            lancamento.IdOrigem = movimento.Id;

                            lancamento.Valida();

                            repo.LancamentosContabeis.Salva(lancamento);

                            repo.SubmitChanges();

                            // The audit entry under AJUSTE DE ESTOQUE points to the new movement
                            // id, not to the approval's IdOrigem.
                            new TransacaoRealizadaService().Salva(sessionId, "AJUSTE DE ESTOQUE",
                                "APROVAÇÃO", movimento.Id, "Ajuste de estoque conforme solicitação de " + aprovacao.UsuarioSolicitante.Nome);
                        }
                    }
                    else if (aprovacao.IsCompraSemOrdem)
                    {
                        // A purchase without order is approved through the note's DTO and the
                        // local NotaFiscalDeCompraService, which shares this request's repo. The
                        // rejection branch below edits the business object directly instead.
                        NotaFiscalDeCompraReader notaReader = new NotaFiscalDeCompraReader();

                        NotaFiscalDeCompraDTO nota = notaReader.ConsultaNota(aprovacao.IdOrigem.Value);

                        if (nota == null)
                        {
                            throw new Exception("Nota fiscal de entrada não encontrada!");
                        }

                        // The approval's situation code is copied onto the note, so the note holds
                        // the same code as the approval.
                        nota.SituacaoDeCompraSemOrdem = aprovacao.CodigoDaSituacao;

                        localServices.NotaFiscalDeCompraService service = new localServices.NotaFiscalDeCompraService(repo);

                        service.SalvaNota(nota);

                        new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE FORNECEDORES",
                            "APROVAÇÃO", aprovacao.IdOrigem.Value, "Compra sem ordem aprovada");
                    }
                    else if (aprovacao.IsMedicaoAcimaDaContratada)
                    {
                        // For a service measurement above the contracted amount, the approval's
                        // situation code is copied into medicao.Aprovacao and saved.
                        MedicaoDeServicoBO medicao = repo.MedicoesDeServicos.ConsultaMedicao(aprovacao.IdOrigem.Value);

                        if (medicao == null)
                        {
                            throw new Exception("Medição não encontrada!");
                        }

                        medicao.Aprovacao = aprovacao.CodigoDaSituacao;

                        repo.MedicoesDeServicos.SalvaMedicao(medicao);

                        repo.SubmitChanges();

                        new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE FORNECEDORES",
                            "APROVAÇÃO", aprovacao.IdOrigem.Value, "Aprovação de medição acima da contratada");
                    }
                    else if (aprovacao.IsPagamentoDeTituloComAcrescimo)
                    {
                        // Dados is parsed as Domain.dto.PagamentoDeTitulosDTO. A stored text of
                        // null yields null and aborts with 'Pagamentos não encontrados!'.
                        var parametros = JsonConvert.DeserializeObject<Domain.dto.PagamentoDeTitulosDTO>(aprovacao.Dados);

                        if (parametros == null)
                        {
                            throw new Exception("Pagamentos não encontrados!");
                        }

                        // The payment service is built from the session id and the parameters
                        // only, not from repo. No TransacaoRealizadaService entry is written in
                        // this branch.
                        new PagamentoDeTitulosService(sessionId, parametros).ExecutaPagamento();
                    }
                }
                else if (aprovacao.IsIndeferida)
                {
                    // In the rejected state only purchases without order and measurements react;
                    // other kinds leave just the saved approval.
                    if (aprovacao.IsCompraSemOrdem)
                    {
                        // Here the note is loaded as a business object with repo passed in, then
                        // updated and submitted directly.
                        NotaFiscalDeCompraBO nota = repo.NotasFiscaisDeCompra.ConsultaNota(aprovacao.IdOrigem.Value, repo);

                        if (nota == null)
                        {
                            throw new Exception("Nota fiscal de entrada não encontrada!");
                        }

                        nota.SituacaoDeCompraSemOrdem = aprovacao.CodigoDaSituacao;

                        repo.NotasFiscaisDeCompra.SalvaNota(nota);

                        repo.SubmitChanges();

                        new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE FORNECEDORES",
                            "INDEFERIMENTO", aprovacao.IdOrigem.Value, "Compra sem ordem indeferida");
                    }
                    else if (aprovacao.IsMedicaoAcimaDaContratada)
                    {
                        // Measurement rejection mirrors the approval branch: the rejected
                        // situation code is copied into medicao.Aprovacao.
                        MedicaoDeServicoBO medicao = repo.MedicoesDeServicos.ConsultaMedicao(aprovacao.IdOrigem.Value);

                        if (medicao == null)
                        {
                            throw new Exception("Medição não encontrada!");
                        }

                        medicao.Aprovacao = aprovacao.CodigoDaSituacao;

                        repo.MedicoesDeServicos.SalvaMedicao(medicao);

                        repo.SubmitChanges();

                        new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE FORNECEDORES",
                            "APROVAÇÃO", aprovacao.IdOrigem.Value, "Indeferimento de medição acima da contratada");
                    }
                }

                // A single commit covers the approval and every effect written above.
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(aprovacao.Identificador)
                };
            }
            catch (Exception ex)
            {
                // Rollback covers not-found records, the authority check, validation errors and
                // JSON parse errors alike.
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion Aprovacoes de Pagamentos

        #region Permissões por perfil

        /// <summary>
        /// Saves a new version of per-profile feature permissions. A version row stamped with the
        /// current time and the caller's user id is inserted first, then the permissions built for
        /// that version. The whole set is refused if the caller's own profile would lack the entry
        /// for interface element 17.
        /// </summary>
        public ApiResponseDTO SalvaPermissoesPorPerfil(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                // The caller's UsuarioDTO from the session supplies both the version author and
                // the profile checked below.
                UsuarioDTO usuario = SessionController.GetSession(sessionId).Usuario;

                StreamReader streamReader = new StreamReader(inputStream);

                json = streamReader.ReadToEnd();

                PermissoesPorPerfilDTO permissoes = JsonConvert.DeserializeObject<PermissoesPorPerfilDTO>(json);

                // DateTime.Now is the server's local time, not UTC.
                VersaoDePermissaoPorFuncionalidadeBO versao = new VersaoDePermissaoPorFuncionalidadeBO()
                {
                    DataEHora = DateTime.Now,
                    IdUsuario = usuario.Id,
                    Repositorio = repo
                };

                repo.VersoesDePermissoesPorFuncionalidade.IncluiVersao(versao);

                // The version is submitted before the builder runs, so it has already been written
                // when permissions are created from it.
                repo.SubmitChanges();

                // PermissaoPorFuncionalidadeBuilder turns the posted profiles into permission
                // objects tied to this version.
                List<PermissaoPorFuncionalidadeBO> permissao = new PermissaoPorFuncionalidadeBuilder().Cria(versao, permissoes);

                // Worked case: the caller has IdPerfil 2. If no built permission has
                // IdElementoDeInterface 17 with IdPerfil 2, the save throws and the catch rolls
                // back the transaction that also holds the version insert. Element 17 granted only
                // to other profiles does not count.
                if (!permissao.Any(p => p.IdElementoDeInterface == 17 && p.IdPerfil == usuario.IdPerfil))
                {
                    throw new Exception("Não é permitido remover a função de gerenciamento de permissões por funcionalidade do próprio perfil!");
                }

                repo.PermissoesPorFuncionalidade.IncluiPermissoes(permissao);

                repo.SubmitChanges();

                TransacaoRealizadaService transacaoService = new TransacaoRealizadaService();

                // The audit entry points to the version id, not to any profile.
                transacaoService.Salva(sessionId, "PERMISSÕES POR FUNCIONALIDADE", "INCLUSÃO", versao.Id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion Permissões por perfil

        #region Modelos de E-mail

        /// <summary>
        /// Loads the email template of the given tipo for one company, with the company id
        /// converted from its string by ToInt.
        /// </summary>
        public ApiResponseDTO ConsultaModeloDeEmail(string sessionId, string tipo, string idEmpresa)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                ModeloDeEmailReader reader = new ModeloDeEmailReader();

                ModeloDeEmailDTO modelo = reader.ConsultaModelo(tipo, idEmpresa.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(modelo)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion Modelos de E-mail

        #region Parâmetros de Sistema

        /// <summary>
        /// Updates the Valor of several system parameters posted as a JSON list of
        /// ParametroDeSistemaDTO. Only Valor is copied, and ids with no stored parameter are
        /// skipped without error.
        /// </summary>
        public ApiResponseDTO SalvaParametrosDeSistema(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                Repositorio repo = new Repositorio();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                List<ParametroDeSistemaDTO> parametrosDTO = JsonConvert.DeserializeObject<List<ParametroDeSistemaDTO>>(json);

                // The requested ids, including any that do not exist, are kept for the audit call.
                List<int> parametrosId = parametrosDTO.Select(p => p.Id).ToList();

                // Example: posting ids 1, 2 and 99 when only 1 and 2 exist fills the dictionary
                // with two entries. Id 99 is ignored by the loop below but still appears in the
                // audit list.
                Dictionary<int, ParametroDeSistemaBO> dict = repo.ParametrosDeSistema.ListaParametros(parametrosId).ToDictionary(p => p.Id);

                // If the same id is posted twice, the later DTO's Valor overwrites the earlier
                // one, because both write to the same dictionary entry.
                foreach (var parametroDTO in parametrosDTO)
                {
                    if (dict.ContainsKey(parametroDTO.Id))
                    {
                        dict[parametroDTO.Id].Valor = parametroDTO.Valor;
                    }
                }

                // Only parameters found in the store are saved, each with its possibly updated
                // Valor.
                repo.ParametrosDeSistema.SalvaParametros(dict.Values.ToList());

                repo.SubmitChanges();

                TransacaoRealizadaService transacaoService = new TransacaoRealizadaService();

                // This Salva overload takes the whole id list, so one call covers every posted
                // parameter.
                transacaoService.Salva(sessionId, "PARÂMETROS DE SISTEMA", "ALTERAÇÃO", parametrosId);

                // The cache is cleared before commit here, unlike in
                // SalvaDataDeFechamentoContabil, so a rollback after this point still leaves it
                // cleared.
                CacheContext cache = CacheProvider.RecuperaCache(WorkingUnit.DatabaseName);

                cache.ParametrosDeSistema = null;

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion Parâmetros de Sistema

        #region Certificados Digitais

        /// <summary>
        /// Lists a user's current-account access permissions. It uses its own reader and no
        /// certificate service.
        /// </summary>
        public ApiResponseDTO ListaPermissoesDeAcessoAContasCorrentes(string sessionId, string idUsuario)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                PermissoesDeAcessoAContasCorrentesReader reader = new PermissoesDeAcessoAContasCorrentesReader();

                PermissoesDeAcessoAContasCorrentesDTO permissoes = reader.ListaPermissoes(idUsuario.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(permissoes)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Builds a CertificadosDigitaisService for one request from the session id and three
        /// values in AppDataContext.Parameters: ThumbprintTransporteCertificados,
        /// ThumbprintKekCertificados and HospedagemDoServidor. Each certificate endpoint calls it
        /// anew, so no service instance is shared between calls.
        /// </summary>
        private static CertificadosDigitaisService criaServicoDeCertificados(string sessionId)
        {
            var ctx = AppDataContext.Parameters;

            return new CertificadosDigitaisService(sessionId, ctx.ThumbprintTransporteCertificados,
                ctx.ThumbprintKekCertificados, ctx.HospedagemDoServidor);
        }

        /// <summary>
        /// Returns what ConsultaChaveDeTransporte yields, serialized into Dados. Nothing is
        /// written, so no transaction is opened.
        /// </summary>
        public ApiResponseDTO ConsultaChaveDeTransporteDeCertificados(string sessionId)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                var service = criaServicoDeCertificados(sessionId);

                var chave = service.ConsultaChaveDeTransporte();

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(chave)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists certificates through the service; this endpoint only reads.
        /// </summary>
        public ApiResponseDTO ListaCertificadosDigitais(string sessionId)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                var service = criaServicoDeCertificados(sessionId);

                var certificados = service.Lista();

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(certificados)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the service's log for one certificate id, converted from its string with ToInt.
        /// </summary>
        public ApiResponseDTO ListaLogDeCertificadoDigital(string sessionId, string idCertificado)
        {
            try
            {
                SessionController.ValidateSession(sessionId);

                WorkingUnit.Init(sessionId);

                var service = criaServicoDeCertificados(sessionId);

                var log = service.ListaLog(idCertificado.ToInt());

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(log)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Uploads a certificate: the body is an EnvioDeCertificadoDigitalDTO handed to
        /// service.Envia inside a transaction, and the object Envia returns is serialized back.
        /// Unlike the other saves, no TransacaoRealizadaService entry is written here.
        /// </summary>
        public ApiResponseDTO EnviaCertificadoDigital(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                var envioDTO = JsonConvert.DeserializeObject<EnvioDeCertificadoDigitalDTO>(json);

                var service = criaServicoDeCertificados(sessionId);

                var certificado = service.Envia(envioDTO);

                // Commit follows Envia directly, and any exception from Envia ends in
                // RollbackTransaction.
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(certificado)
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Saves the links of a certificate from a VinculosDeCertificadoDigitalDTO through the
        /// service, inside a transaction, and returns no data.
        /// </summary>
        public ApiResponseDTO SalvaVinculosDeCertificadoDigital(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                var vinculosDTO = JsonConvert.DeserializeObject<VinculosDeCertificadoDigitalDTO>(json);

                var service = criaServicoDeCertificados(sessionId);

                service.SalvaVinculos(vinculosDTO);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = true
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Deletes a certificate whose id is posted as a bare JSON number, for example 4. A
        /// non-numeric body throws into the rollback path.
        /// </summary>
        public ApiResponseDTO ExcluiCertificadoDigital(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                string json;

                WorkingUnit.Init(sessionId);

                WorkingUnit.StartTransaction();

                StreamReader reader = new StreamReader(inputStream);

                json = reader.ReadToEnd();

                int id = JsonConvert.DeserializeObject<int>(json);

                var service = criaServicoDeCertificados(sessionId);

                // The service performs the removal; this method adds only the transaction and the
                // response envelope.
                service.Exclui(id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = true
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = ex.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion Certificados Digitais
    }
}
