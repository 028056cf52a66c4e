/*
 * Wraps the fleet-integration readers, business objects and services in SOAP operations that each
 * own one working unit for the call. Reads only call Init and FinalizeWork around the reader.
 * Writers also call StartTransaction, stage everything on one new Repositorio, and call
 * SubmitChanges so new records get their Ids; they then write the audit entry with those Ids and
 * commit. The two exports hand these last steps to exporta, which commits on its own, so their
 * bodies only roll back. Any exception thrown inside the try loses its type and stack and reaches
 * the client as a FaultException holding just its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using BusinessObjects.Integracao;
using Constants.Constants;
using DataAccess.Context;
using DataAccess.Reader;
using DataTransfer.DTO;
using DataTransfer.Proxy;
using Domain.Integracao;

namespace VeldeVik.services
{
    /// <summary>
    /// The integrations (SOAP): the DORNEVO fleet system (its parameters and accounting rules, the
    /// reads of its purchases from its origin database and the exceptions they leave) and the
    /// registries of data imports and exports. Every operation checks the session before its try
    /// block; a failure rolls the changes back and is thrown as a fault carrying its message.
    /// Changes are recorded in the audit log in the same transaction.
    /// </summary>
    public class IntegracaoService : IIntegracaoService
    {
        public ParametrosDeIntegracaoFrotasDTO ConsultaParametrosDeIntegracaoFrotas(string sessionId)
        {
            // Outside the try, so whatever ValidateSession throws reaches the caller as it is
            // rather than as this method's FaultException, and FinalizeWork is not called for a
            // unit that was never initialized.
            SessionController.ValidateSession(sessionId);
            try
            {
                // Init comes before any repository or reader is used so they work on the session's
                // unit; the finally releases it on every path, success or fault.
                WorkingUnit.Init(sessionId);
                // With no stored parameters an empty DTO is returned, so the settings screen can open
                // before the first save.
                var parametros = new Repositorio().ParametrosDeIntegracaoFrotas.ConsultaParametros();
                // The rule list is set to an empty list rather than left null, so a client can
                // enumerate it even before any parameters exist.
                return parametros == null ? new ParametrosDeIntegracaoFrotasDTO { RegrasDeContabilizacaoDeCompras = new List<RegraDeContabilizacaoDeComprasJMKDTO>() } : parametros.GeraDTO();
            }
            catch (Exception ex)
            {
                // Only the message crosses to the client; the exception's type and stack trace are
                // dropped here.
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public void SalvaParametrosDeIntegracaoDORNEVO(string sessionId, ParametrosDeIntegracaoFrotasDTO parametros)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // Updates the stored parameter set when there is one and creates a BO only when
                // ConsultaParametros returns null, as on the very first save.
                var bo = repositorio.ParametrosDeIntegracaoFrotas.ConsultaParametros() ?? new ParametrosDeIntegracaoFrotasBO();
                bo.Repositorio = repositorio;
                bo.Atualiza(parametros);
                repositorio.ParametrosDeIntegracaoFrotas.SalvaParametros(bo);
                // Submitted before the audit entry so that, on a first save, bo.Id already holds
                // the key assigned by the save.
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, Tela.ParametrosDeIntegracaoFrotas, "ALTERAÇÃO", bo.Id);

                WorkingUnit.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rolled back before the fault is built; FinalizeWork still runs afterwards in the
                // finally.
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Opens and closes a connection to the origin database; the fault carries the reason it
        /// failed.
        /// </summary>
        public void TestaConexaoComBancoDeDadosDeOrigem(string sessionId, ParametrosDeIntegracaoFrotasDTO.Origem origem)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // The origin described by the argument is tried as given, without reading or
                // saving the stored parameters.
                ComprasDORNEVOReader.AbreConexao(origem).Dispose();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public List<RegraDeContabilizacaoDeComprasJMKDTO> ListaRegrasDeContabilizacaoDeCompraDORNEVO(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var parametros = new Repositorio().ParametrosDeIntegracaoFrotas.ConsultaParametros();
                // Same rule as the parameters query: with nothing stored the answer is an empty
                // list, not a fault; each stored rule is mapped by its own GeraDTO.
                return parametros == null ? new List<RegraDeContabilizacaoDeComprasJMKDTO>() : parametros.Regras.Select(r => r.GeraDTO()).ToList();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public List<LeituraFrotasProxy> ListaLeiturasFrotas(string sessionId, DateTime dataInicial, DateTime dataFinal)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // The period goes to the reader exactly as received; nothing here checks that
                // dataInicial precedes dataFinal.
                return new LeiturasFrotasReader().ListaLeituras(dataInicial, dataFinal);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Reads the purchases entered in the fleet system since the last read, accounts them and
        /// records the run; returns the number of purchases read.
        /// </summary>
        public int RealizaLeituraImediataFrotas(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // The reading service is given this repository, so what it stages is written by
                // the SubmitChanges below inside this transaction; unlike the other writers in
                // this class, no audit entry is recorded for a read.
                int quantidade = new LeituraFrotasService(repositorio).RealizaLeitura();
                repositorio.SubmitChanges();

                WorkingUnit.CommitTransaction();

                // The count is returned only after the commit, so a failed commit yields a fault
                // and no count.
                return quantidade;
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public List<ExcecaoFrotasProxy> ListaExcecoesFrotas(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                return new LeiturasFrotasReader().ListaExcecoes();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public void ReprocessaExcecoesFrotas(string sessionId, IEnumerable<int> idsExcecoes)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // Reprocessa stages its work on the shared repository and returns what it
                // resolved, which is passed unchanged to the audit entry as the affected records.
                var resolvidas = new LeituraFrotasService(repositorio).Reprocessa(idsExcecoes);
                repositorio.SubmitChanges();

                // Filed under the fleet-parameters screen as an ALTERAÇÃO, the same screen and
                // action used when the parameters are saved.
                new TransacaoRealizadaService().Salva(sessionId, Tela.ParametrosDeIntegracaoFrotas, "ALTERAÇÃO", resolvidas);

                WorkingUnit.CommitTransaction();
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ArvoreDeImportacoesDeDadosDTO ListaArvoreDeImportacoesDeDados(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                return new ImportacoesEExportacoesDeDadosReader().ListaArvoreDeImportacoes();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ImportacoesDeDadosDTO ListaImportacoesDeDados(string sessionId, string tipo, int ano, int mes)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                return new ImportacoesEExportacoesDeDadosReader().ListaImportacoes(tipo, ano, mes);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ImportacaoDeDadosDTO ConsultaImportacaoDeDados(string sessionId, int idImportacao)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // A null from the reader becomes an exception inside the try, so an unknown id
                // reaches the client as a fault carrying the not-found message.
                return new ImportacoesEExportacoesDeDadosReader().ConsultaImportacao(idImportacao) ?? throw new Exception("Importação não encontrada!");
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Runs the type's engine on the file (ImportacaoDeDadosBO.Processa) and records the
        /// import; a file the engine refuses is not recorded.
        /// </summary>
        public int SalvaImportacaoDeDados(string sessionId, ImportacaoDeDadosDTO importacaoDTO)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // The user comes from the database context that Init bound to the session, and the
                // time stamp is the server's local clock; both are set before Atualiza copies the
                // client's data.
                var importacao = new ImportacaoDeDadosBO { Repositorio = repositorio, DataEHora = DateTime.Now, IdUsuario = WorkingUnit.GetDb().IdUsuario };
                importacao.Atualiza(importacaoDTO);
                importacao.Processa();
                repositorio.ImportacoesDeDados.Salva(importacao);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, Tela.ImportacoesDeDados, "INCLUSÃO", importacao.Id);

                WorkingUnit.CommitTransaction();

                // Read after SubmitChanges, so the Id returned is the one the save assigned.
                return importacao.Id;
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ArvoreDeExportacoesDeDadosDTO ListaArvoreDeExportacoesDeDados(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                return new ImportacoesEExportacoesDeDadosReader().ListaArvoreDeExportacoes();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ExportacoesDeDadosDTO ListaExportacoesDeDados(string sessionId, string tipo, int ano, int mes, int idUnidadeDeNegocio)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                return new ImportacoesEExportacoesDeDadosReader().ListaExportacoes(tipo, ano, mes, idUnidadeDeNegocio);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ExportacaoDeDadosDTO ConsultaExportacaoDeDados(string sessionId, int idExportacao)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                return new ImportacoesEExportacoesDeDadosReader().ConsultaExportacao(idExportacao) ?? throw new Exception("Exportação não encontrada!");
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ExportacaoDeDadosDTO ExportaPagamentos(string sessionId, ParametrosDeExportacaoDeDadosDTO parametros)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // StartTransaction here pairs with the CommitTransaction inside exporta; this
                // method only rolls back, and the commit must not be repeated after the call.
                return exporta(sessionId, repositorio, ExportacaoDeDadosBO.Pagamentos, parametros);
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ExportacaoDeDadosDTO ExportaRecebimentos(string sessionId, ParametrosDeExportacaoDeDadosDTO parametros)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // Same flow as ExportaPagamentos; only the export type constant differs.
                return exporta(sessionId, repositorio, ExportacaoDeDadosBO.Recebimentos, parametros);
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Shared tail of both exports, run inside the caller's open transaction.
        /// ExportacaoDeDadosService builds the export, the submit gives it an Id, the audit entry
        /// and the read-back use that Id, and the commit comes last. Example: an export saved with
        /// Id 31 is audited as INCLUSÃO of 31 and answered as the reader's view of export 31.
        /// </summary>
        private static ExportacaoDeDadosDTO exporta(string sessionId, Repositorio repositorio, string tipo, ParametrosDeExportacaoDeDadosDTO parametros)
        {
            var exportacao = new ExportacaoDeDadosService(repositorio).Exporta(tipo, parametros, WorkingUnit.GetDb().IdUsuario);
            repositorio.SubmitChanges();

            new TransacaoRealizadaService().Salva(sessionId, Tela.ExportacoesDeDados, "INCLUSÃO", exportacao.Id);

            // Read back through the reader before committing, inside the same transaction, so the
            // client gets the stored export in the reader's DTO shape rather than a mapping of the
            // BO.
            var exportacaoDTO = new ImportacoesEExportacoesDeDadosReader().ConsultaExportacao(exportacao.Id);
            // If this commit throws, the caller's catch rolls back and the client gets a fault,
            // not the DTO read above.
            WorkingUnit.CommitTransaction();

            return exportacaoDTO;
        }
    }
}
