/*
 * Serves the fleet endpoints and returns each result as an ApiResponseDTO. These endpoints read
 * the event trees, event lists and single events of two integrations, start their syncs, read and
 * save their integration parameters, and remove a fill-up from the remote queue. They also list,
 * save and delete fuel fill-ups and read the maintenance schedule. Every method follows one frame:
 * the session is validated, WorkingUnit.Init binds the unit of work to it, and FinalizeWork in
 * finally releases it. Writes open a transaction on a fresh Repositorio, call SubmitChanges after
 * each group of changes, log through TransacaoRealizadaService and commit. A caught exception is
 * returned as IsSucesso false with its message, and results travel as JSON strings in Dados.
 */
using BusinessObjects.service;
using DataAccess.Context;
using DataAccess.DAO;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Frota;
using Domain.Estoques;
using VeldeVik.scheduled;
using Infra.TypeExtension;
using Newtonsoft.Json;
using System;
using System.Data.Linq;
using System.IO;
using System.Linq;

namespace VeldeVik.services
{
    /// <summary>
    /// Holds no fields, so each call builds its own readers, Repositorio and services, and all
    /// per-request state lives in WorkingUnit between Init and FinalizeWork.
    /// </summary>
    public class FrotaAPIService : IFrotaAPIService
    {
        /// <summary>
        /// Read-only: no transaction is opened, and the event tree from EventoNuntecReader is
        /// returned serialized as JSON in Dados.
        /// </summary>
        public ApiResponseDTO ListaArvoreDeEventosNuntec(string sessionId)
        {
            // Runs before the try, so a rejected session leaves the method as an exception instead
            // of an IsSucesso false response, and the finally with FinalizeWork is never entered.
            SessionController.ValidateSession(sessionId);

            try
            {
                // Init is inside the try, so FinalizeWork in the finally runs even when Init
                // itself throws.
                WorkingUnit.Init(sessionId);

                ArvoreDeEventosNuntecDTO lista = new EventoNuntecReader().ListaArvore();
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(lista), IsSucesso = true };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ListaEventosNuntec(string sessionId, string dataDoEvento)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                // ToDateTime yields a nullable value. If the text does not parse, .Value throws
                // and the catch returns that message. .Date drops the time, so a value with a time
                // of 14:30 reaches the reader as midnight of the same day.
                var lista = new EventoNuntecReader().ListaEventos(dataDoEvento.ToDateTime().Value.Date);
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(lista) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ConsultaEventoNuntec(string sessionId, string idEvento)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                // The id arrives as text in the route or query and is converted with ToInt before
                // the single event is read.
                EventoNuntecDTO lista = new EventoNuntecReader().ConsultaEvento(idEvento.ToInt());
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(lista) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO SincronizaNuntec(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                // The session object is read only after Init and handed whole to the sync service,
                // which takes it and the flag false.
                Domain.dto.Session session = SessionController.GetSession(sessionId);

                // This method opens no transaction of its own. The rollback in the catch covers
                // whatever the sync service left open when it failed.
                new SincronizacaoNuntecService().Execute(session, false);
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ConsultaParametrosDeIntegracaoNuntec(string sessionId)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                Repositorio repositorio = new Repositorio();
                ParametrosDeIntegracaoNuntecDTO parametros;
                // ConsultaParametros can return null when nothing was ever saved. In that case a
                // fresh DTO with its default values is returned instead of an error, so the client
                // always receives an object.
                var parametrosBO = repositorio.ParametrosDeIntegracaoNuntec.ConsultaParametros();
                if (parametrosBO == null)
                    parametros = new ParametrosDeIntegracaoNuntecDTO();
                else
                {
                    // The repository is attached before GeraDTO, so the business object can look
                    // up related data while building the DTO.
                    parametrosBO.Repositorio = repositorio;
                    parametros = parametrosBO.GeraDTO();
                }

                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(parametros), IsSucesso = true };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO SalvaParametrosDeIntegracaoNuntec(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                Repositorio repositorio = new Repositorio();
                // The whole body is read as text and deserialized into the parameters DTO. The
                // stream is not rewound, so it can be read only once.
                ParametrosDeIntegracaoNuntecDTO dto = JsonConvert.DeserializeObject<ParametrosDeIntegracaoNuntecDTO>(new StreamReader(inputStream).ReadToEnd());
                // Works as an upsert: the stored parameters are updated when they exist, otherwise
                // a new business object is created and filled from the DTO.
                var bo = repositorio.ParametrosDeIntegracaoNuntec.ConsultaParametros() ?? new Domain.Nuntec.ParametrosDeIntegracaoNuntecBO();
                bo.Repositorio = repositorio;
                bo.Atualiza(dto);

                repositorio.ParametrosDeIntegracaoNuntec.SalvaParametros(bo);
                repositorio.SubmitChanges();

                TransacaoRealizadaService service = new TransacaoRealizadaService();
                // Writes the audit entry inside the same transaction with 0 as the record id, so
                // the entry is rolled back together with the parameters on failure.
                service.Salva(sessionId, "INTEGRAÇÃO NUNTEC", "ALTERAÇÃO", 0);

                WorkingUnit.CommitTransaction();
                // Clearing the cached ParametrosDeSistema after the commit makes the next reader
                // reload from the database. A failure before the commit skips this line, so the
                // cache keeps the values that are still stored.
                DataAccess.Cache.CacheProvider.RecuperaCache(WorkingUnit.DatabaseName).ParametrosDeSistema = null;

                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ListaArvoreDeEventosBRANELORSmart(string sessionId)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                // Same read-only pattern as the first integration's tree, using
                // EventoBRANELORSmartReader.
                ArvoreDeEventosBRANELORSmartDTO lista = new EventoBRANELORSmartReader().ListaArvore();
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(lista), IsSucesso = true };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }


        public ApiResponseDTO ListaEventosBRANELORSmart(string sessionId, string dataDoEvento)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                // As with the other event list, an unparsable date throws at .Value and the time
                // part is dropped before the reader runs.
                var lista = new EventoBRANELORSmartReader().ListaEventos(dataDoEvento.ToDateTime().Value.Date);
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(lista) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ConsultaEventoBRANELORSmart(string sessionId, string idEvento)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                // The text id goes through ToInt and the single event DTO is serialized into
                // Dados.
                EventoBRANELORSmartDTO lista = new EventoBRANELORSmartReader().ConsultaEvento(idEvento.ToInt());
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(lista) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO SincronizaBRANELORSmart(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                // The session is loaded after Init, because the sync receives the full session
                // object and not just its id.
                Domain.dto.Session session = SessionController.GetSession(sessionId);

                // Manual BRANELORSmart sync, started with false as its second argument. A failure rolls
                // back any open transaction before the message is returned.
                new SincronizacaoBRANELORSmartService().Sincroniza(session, false);
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO RemoveAbastecimentoDaFilaBRANELORSmart(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                // A transaction is opened because the method writes a local event row after the
                // remote call.
                WorkingUnit.StartTransaction();

                Repositorio repositorio = new Repositorio();
                // The body must be a JSON object, otherwise JObject.Parse throws. A missing key
                // gives null from Value<string>, and the null-conditional Trim keeps it null.
                var body = Newtonsoft.Json.Linq.JObject.Parse(new StreamReader(inputStream).ReadToEnd());
                string id = body.Value<string>("IdAbastecimento")?.Trim();
                string motivo = body.Value<string>("Motivo")?.Trim();

                // After trimming, the id must be non-empty and contain only digit characters. For
                // example " 123 " passes as "123", while "12a" and "-5" are rejected. char.IsDigit
                // also accepts Unicode decimal digits from other scripts.
                if (string.IsNullOrWhiteSpace(id) || !id.All(char.IsDigit))
                    throw new Exception("Informe um ID de abastecimento numérico.");

                // A blank or missing reason is replaced by a fixed default text, so the remote
                // call and the log always carry a reason.
                if (string.IsNullOrWhiteSpace(motivo))
                    motivo = "Removido manualmente da fila pelo SelleZa";

                var parametros = repositorio.ParametrosDeIntegracaoBRANELORSmart.ConsultaParametros();
                // All three conditions must hold before the remote call: a parameters row, a
                // server address and a token.
                if (parametros == null || string.IsNullOrWhiteSpace(parametros.EnderecoDoServidor) || string.IsNullOrWhiteSpace(parametros.Token))
                    throw new Exception("Parâmetros de integração BRANELORSmart não configurados.");

                // The remote queue is changed before the local event row is written. A later
                // failure rolls back only the local transaction, so the removal on the BRANELORSmart
                // side stays in place even when the response reports an error.
                new BRANELORSmartClient.BRANELORSmartClient().RemoveAbastecimentoDaFila(
                    parametros.EnderecoDoServidor, parametros.Token, id, motivo);

                // The session may lack a user, and the null-conditional chain then passes null,
                // which esc turns into an empty USUARIO element.
                Domain.dto.Session session = SessionController.GetSession(sessionId);
                // SecurityElement.Escape replaces the characters &, <, >, quotes and apostrophes
                // with XML entities, so an id or reason holding them cannot break the XML. A null
                // input becomes an empty string first.
                string esc(string s) => System.Security.SecurityElement.Escape(s ?? string.Empty);
                // STATUS is always written as PENDENTE. The XML holds the id, the reason and the
                // user name and is stored as the event's Dados.
                string xmlRemocao = "<REMOCAO_DA_FILA><ID>" + esc(id) + "</ID><STATUS>PENDENTE</STATUS>"
                    + "<MOTIVO_ERRO>" + esc(motivo) + "</MOTIVO_ERRO>"
                    + "<USUARIO>" + esc(session?.Usuario?.Nome) + "</USUARIO></REMOCAO_DA_FILA>";

                // The removal is recorded as a one-item event counted as an exception (1 item, 0
                // successes, 1 exception), so it shows up in the BRANELORSmart event log with the
                // reason in Excecoes.
                var evento = new Domain.BRANELORSmart.EventoBRANELORSmartBO
                {
                    Dados = xmlRemocao,
                    DataEHora = DateTime.Now,
                    Origem = "remocaoManualDaFila",
                    Excecoes = "Abastecimento " + id + " removido manualmente da fila: " + motivo,
                    NumeroDeItens = 1,
                    NumeroDeSucessos = 0,
                    NumeroDeExcecoes = 1
                };
                // Set after the initializer so the business object can reach the repository when
                // SalvaEvento persists it.
                evento.Repositorio = repositorio;

                repositorio.EventosBRANELORSmart.SalvaEvento(evento);
                repositorio.SubmitChanges();

                // Commit only follows a successful remote call and local save. Any earlier
                // exception ends in the rollback below with the exception's message.
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ConsultaParametrosDeIntegracaoBRANELORSmart(string sessionId)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                Repositorio repositorio = new Repositorio();
                ParametrosDeIntegracaoBRANELORSmartDTO parametros;
                var parametrosBO = repositorio.ParametrosDeIntegracaoBRANELORSmart.ConsultaParametros();
                if (parametrosBO == null)
                    parametros = new ParametrosDeIntegracaoBRANELORSmartDTO();
                else
                {
                    parametrosBO.Repositorio = repositorio;
                    parametros = parametrosBO.GeraDTO();
                }

                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(parametros), IsSucesso = true };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO SalvaParametrosDeIntegracaoBRANELORSmart(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                Repositorio repositorio = new Repositorio();
                ParametrosDeIntegracaoBRANELORSmartDTO dto = JsonConvert.DeserializeObject<ParametrosDeIntegracaoBRANELORSmartDTO>(new StreamReader(inputStream).ReadToEnd());
                var bo = repositorio.ParametrosDeIntegracaoBRANELORSmart.ConsultaParametros() ?? new Domain.BRANELORSmart.ParametrosDeIntegracaoBRANELORSmartBO();
                bo.Repositorio = repositorio;
                bo.Atualiza(dto);

                repositorio.ParametrosDeIntegracaoBRANELORSmart.SalvaParametros(bo);
                repositorio.SubmitChanges();

                TransacaoRealizadaService service = new TransacaoRealizadaService();
                service.Salva(sessionId, "INTEGRAÇÃO BRANELOR SMART", "ALTERAÇÃO", 0);

                WorkingUnit.CommitTransaction();
                DataAccess.Cache.CacheProvider.RecuperaCache(WorkingUnit.DatabaseName).ParametrosDeSistema = null;

                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ListaAbastecimentosDeCombustiveis(string sessionId, string dataInicial, string dataFinal)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                AbastecimentosDeCombustiveisDTO dto = new AbastecimentoDeCombustivelReader().ListaAbastecimentos(dataInicial.ToDateTime().Value, dataFinal.ToDateTime().Value);
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(dto) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ConsultaAbastecimentoDeCombustivel(string sessionId, string idAbastecimento)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                AbastecimentoDeCombustivelDTO dto = new AbastecimentoDeCombustivelReader().ConsultaAbastecimento(idAbastecimento.ToInt());
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(dto) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO SalvaAbastecimentoDeCombustivel(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                Repositorio repositorio = new Repositorio();
                // The lock controller guards the stock card for one storage location and item
                // while the card is rebuilt.
                FichaDeEstoqueLockControl fichaLockControl = new FichaDeEstoqueLockControl();
                AbastecimentoDeCombustivelDTO dto = JsonConvert.DeserializeObject<AbastecimentoDeCombustivelDTO>(new StreamReader(inputStream).ReadToEnd());
                // Id 0 means a new fill-up. Any other id must already exist, otherwise the lookup
                // returns null and the save stops with "not found".
                AbastecimentoDeCombustivelBO bo = dto.Id == 0 ? new AbastecimentoDeCombustivelBO() : repositorio.AbastecimentosDeCombustiveis.ConsultaAbastecimento(dto.Id);
                if (bo == null)
                    throw new Exception("Abastecimento não encontrado!");

                bo.Repositorio = repositorio;
                // Atualiza copies the DTO into the business object, and Valida then checks the
                // result before anything is written.
                bo.Atualiza(dto);
                bo.Valida();

                repositorio.AbastecimentosDeCombustiveis.SalvaAbastecimento(bo);
                // Submitting here gives a new fill-up its generated Id, which the card item and
                // the ledger entries use further down.
                repositorio.SubmitChanges();

                // An edit deletes the stock movement and ledger entries from the previous save, so
                // the card is rebuilt from a single new stock issue. For a new record dto.Id is 0,
                // so the lookup is keyed by 0.
                var movimentoDeEstoque = bo.Id == 0 ? null : repositorio.MovimentosDeEstoque.Consulta("AbastecimentoDeCombustivel", dto.Id);
                if (movimentoDeEstoque != null)
                {
                    repositorio.MovimentosDeEstoque.ExcluiMovimento(movimentoDeEstoque.Id);
                    repositorio.LancamentosContabeis.Exclui("MovimentoDeEstoque", movimentoDeEstoque.Id);
                    repositorio.SubmitChanges();
                }

                // Only an edit can have an advance linked from a previous save. The advance and
                // its ledger entries are removed here and may be recreated in the advance branch
                // below.
                if (dto.Id > 0)
                {
                    var adiantamentoSalvo = repositorio.AdiantamentosAFornecedores.ConsultaAdiantamentoVinculadoAAbastecimentoDeCombustivel(dto.Id);
                    if (adiantamentoSalvo != null)
                    {
                        repositorio.AdiantamentosAFornecedores.Exclui(adiantamentoSalvo.Id);
                        repositorio.LancamentosContabeis.Exclui("Adiantamento", adiantamentoSalvo.Id);
                        repositorio.SubmitChanges();
                    }
                }

                // If the lock cannot be taken, the method throws before entering the inner try, so
                // no unlock is attempted. The earlier deletions are then undone by the rollback.
                if (!fichaLockControl.BloqueiaFicha(bo.IdLocalDeArmazenagem, bo.IdItemDeEstoque, null))
                    throw new Exception("Ficha de estoque em uso. Aguarde alguns segundos e tente novamente!");

                FichaDeEstoqueBO.Item item;
                System.Collections.Generic.List<Domain.Evento.EventoBO> eventos;
                try
                {
                // The card is read for the fill-up's reference date. BaixaEstoque yields the issue
                // item that is added to it, and Recalcula recomputes the card and returns the
                // events it produced.
                var fichaDeEstoque = repositorio.FichasDeEstoque.ConsultaFicha(bo.IdLocalDeArmazenagem, bo.IdItemDeEstoque, null, bo.DataReferencia);
                fichaDeEstoque.Repositorio = repositorio;
                item = bo.BaixaEstoque();
                fichaDeEstoque.Itens.Add(item);
                eventos = fichaDeEstoque.Recalcula();
                repositorio.FichasDeEstoque.SalvaFicha(fichaDeEstoque);
                repositorio.SubmitChanges();
                }
                finally
                {
                // The lock is released once the card is saved (or its save failed), before the
                // accounting steps, so those steps do not hold up other saves on the same card.
                fichaLockControl.DesbloqueiaFicha(bo.IdLocalDeArmazenagem, bo.IdItemDeEstoque, null);
                }

                // Events are stored only when Recalcula returned some, which saves a SubmitChanges
                // round trip when the list is empty.
                if (eventos.Any())
                {
                    repositorio.Eventos.SalvaEventos(eventos);
                    repositorio.SubmitChanges();
                }

                // The configured advances ledger account decides the branch. Without that setting,
                // or when the debit account differs from it, a plain ledger entry is posted. When
                // the debit account equals it, the fill-up is booked as an advance to the supplier
                // instead.
                var contaContabilAdiantamentos = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_ADIANTAMENTOS_A_FORNECEDORES");
                if (contaContabilAdiantamentos == null || dto.IdContaDebito != contaContabilAdiantamentos.Id)
                {
                    // The entry is built from the issue item, so its amounts come from the card's
                    // recalculated cost, with the chosen debit account and cost center.
                    var lancamentoContabil = bo.Contabiliza(item, dto.IdContaDebito, dto.IdCentroDeCusto);

                    repositorio.LancamentosContabeis.Salva(lancamentoContabil);
                    repositorio.SubmitChanges();

                    TransacaoRealizadaService service = new TransacaoRealizadaService();
                    service.Salva(sessionId, "ABASTECIMENTOS", dto.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", bo.Id);
                }
                else
                {
                    // The advance account is looked up by the storage location's company and the
                    // asset owner. When the asset has no owner, 0 is used as the holder id.
                    var contaDeAdiantamento = repositorio.ContasDeAdiantamento.Consulta(bo.LocalDeArmazenagem.IdEmpresa, bo.ItemDeImobilizado.Proprietario?.Id ?? 0);
                    if (contaDeAdiantamento == null)
                    {
                        // When no account exists, an active one is created and linked to the
                        // configured advances ledger account, named after the owner. It is
                        // submitted first so the advance can refer to its Id.
                        contaDeAdiantamento = new Domain.Financeiro.ContaDeAdiantamentoBO
                        {
                            Ativa = true,
                            IdContaContabil = contaContabilAdiantamentos.Id,
                            IdEmpresa = bo.LocalDeArmazenagem.IdEmpresa,
                            IdTitular = bo.ItemDeImobilizado.IdProprietario,
                            Nome = bo.ItemDeImobilizado.Proprietario?.Nome
                        };
                        contaDeAdiantamento.Repositorio = repositorio;

                        repositorio.ContasDeAdiantamento.Salva(contaDeAdiantamento);
                        repositorio.SubmitChanges();
                    }
                    // The advance is generated from the issue item and the account. After it is
                    // saved, it produces its own ledger entry.
                    var adiantamento = bo.GeraAdiantamentoAFornecedor(item, contaDeAdiantamento);

                    repositorio.AdiantamentosAFornecedores.Salva(adiantamento);
                    repositorio.SubmitChanges();

                    var lancamentoContabil = adiantamento.ContabilizaAdiantamentoEmCombustivel();

                    repositorio.LancamentosContabeis.Salva(lancamentoContabil);
                    repositorio.SubmitChanges();

                    TransacaoRealizadaService service = new TransacaoRealizadaService();
                    // The advance branch writes two audit entries, one for the fill-up and one for
                    // the advance, both marked as insert or update according to the incoming id.
                    service.Salva(sessionId, "ABASTECIMENTOS", dto.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", bo.Id);
                    service.Salva(sessionId, "ADIANTAMENTOS", dto.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", adiantamento.Id);
                }

                // The DTO sent back carries the stored Id and TimeStamp, plus the average cost and
                // total taken from the card item after recalculation.
                dto.Id = bo.Id;
                dto.TimeStamp = bo.TimeStamp;
                dto.CustoMedio = item.CustoMedio;
                dto.ValorTotal = item.ValorMovimento;

                WorkingUnit.CommitTransaction();
                // Runs after the commit, so the card events are passed on only once the save is
                // durable. The database name comes from the open connection.
                EventosService.IncluiEventos(WorkingUnit.GetDb().Connection.Database, eventos);

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(dto) };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ExcluiAbastecimentoDeCombustivel(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                Repositorio repositorio = new Repositorio();
                // The body is a bare JSON integer, for example 42, and not an object.
                int id = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
                // The stock movement is looked up through a separate DAO instead of the
                // repository. If the fill-up has no movement, the whole deletion fails.
                var movimentoDeEstoqueSalvo = new MovimentoDeEstoqueDAO().Consulta("AbastecimentoDeCombustivel", id);
                if (movimentoDeEstoqueSalvo == null)
                    throw new Exception("Movimento de estoque não encontrado!");
                new MovimentoDeEstoqueDAO().Exclui(movimentoDeEstoqueSalvo);

                var lancamentoContabil = repositorio.LancamentosContabeis.Consulta("MovimentoDeEstoque", movimentoDeEstoqueSalvo.Id);
                if (lancamentoContabil != null)
                {
                    lancamentoContabil.Repositorio = repositorio;
                    // The agricultural-year check runs on the ledger entry before it is deleted.
                    // If it throws, the catch rolls back the movement deletion done just above.
                    lancamentoContabil.ValidaAnoAgricola();

                    repositorio.LancamentosContabeis.Exclui("MovimentoDeEstoque", movimentoDeEstoqueSalvo.Id);
                    repositorio.SubmitChanges();
                }

                // An advance created by the advance branch of the save is removed together with
                // its ledger entries.
                var adiantamentoSalvo = repositorio.AdiantamentosAFornecedores.ConsultaAdiantamentoVinculadoAAbastecimentoDeCombustivel(id);
                if (adiantamentoSalvo != null)
                {
                    repositorio.AdiantamentosAFornecedores.Exclui(adiantamentoSalvo.Id);
                    repositorio.LancamentosContabeis.Exclui("Adiantamento", adiantamentoSalvo.Id);
                    repositorio.SubmitChanges();
                }

                // The fill-up itself is removed last, after its stock movement, its advance and
                // their ledger entries.
                repositorio.AbastecimentosDeCombustiveis.ExcluiAbastecimento(id);
                repositorio.SubmitChanges();

                TransacaoRealizadaService service = new TransacaoRealizadaService();
                // The audit entry uses the deleted id and is committed in the same transaction as
                // the deletions.
                service.Salva(sessionId, "ABASTECIMENTOS", "EXCLUSÃO", id);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ConsultaAgendaDeManutencoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                // The filter arrives as a JSON body and is passed unchanged to
                // AgendaDeManutencoesReader, whose result is serialized into Dados.
                FiltroDaAgendaDeManutencoesDTO filtro = JsonConvert.DeserializeObject<FiltroDaAgendaDeManutencoesDTO>(new StreamReader(inputStream).ReadToEnd());
                AgendaDeManutencoesDTO agenda = new AgendaDeManutencoesReader().ConsultaAgenda(filtro);

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(agenda) };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
    }
}
