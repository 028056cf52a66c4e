/*
 * Serves the livestock screens over REST, taking ids and dates as URL strings and larger inputs as
 * JSON bodies read from the request stream. Reads go through consulta or repeat its shape inline,
 * and the result goes out serialized as a JSON string inside Dados. Writes use one Repositorio per
 * call in a fixed order: load or create the BO, attach the repository, apply Atualiza from the
 * DTO, save, call SubmitChanges, run the balance checks against the saved state, write the audit
 * entry, then commit. A check that throws after SubmitChanges is undone by the rollback in the
 * catch, which is why checks may run after saving.
 */
using BusinessObjects.service;

using DataAccess.Context;
using DataAccess.Reader;

using DataTransfer.DTO;

using Domain.ContabilidadeGerencial;
using Domain.Pecuaria;

using Infra.TypeExtension;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VeldeVik.services
{
    /// <summary>
    /// REST service of the livestock area: animals, lots, herd movements and transfers, animals in
    /// stock, feed consumptions, weight performance and feed costs per animal. Every operation validates the session, binds the working unit to it and
    /// answers an ApiResponseDTO; a failure comes back as IsSucesso = false with its message.
    /// </summary>
    public class PecuariaAPIService : IPecuariaAPIService
    {
        /// <summary>
        /// Screen names under which this service files its audit entries; transfers are filed under
        /// the movements screen.
        /// </summary>
        private const string TelaDeLotes = Constants.Constants.Tela.LotesDeAnimais;
        private const string TelaDeMovimentos = Constants.Constants.Tela.MovimentacaoDeRebanho;
        private const string TelaDeConsumos = Constants.Constants.Tela.ConsumosDeRacoesDaPecuaria;

        /// <summary>
        /// Runs a read on the session's unit and answers its result as JSON; a null result is
        /// refused with the message given.
        /// </summary>
        private static ApiResponseDTO consulta(string sessionId, Func<object> leitura, string naoEncontrado = null)
        {
            // Outside the try, so a rejected session is not turned into IsSucesso = false; it
            // propagates as ValidateSession throws it, here and in every operation below.
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                // The delegate runs inside the try, so parsing a body, converting an id or the
                // query itself can fail and still come back as IsSucesso = false with that
                // message.
                var resultado = leitura();

                // Without a not-found message, a null result is a success whose Dados is the JSON
                // text null; ListaDesempenhoPorAnimal and ListaConsumosDeRacoes pass none.
                if (resultado == null && naoEncontrado != null)
                    throw new Exception(naoEncontrado);

                // Dados holds JSON text inside the response, so a client decodes the envelope and
                // then decodes Dados again.
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(resultado)
                };
            }
            catch (Exception ex)
            {
                // No rollback here, because consulta never opens a transaction.
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #region Animais
        public ApiResponseDTO ConsultaAnimalPeloCodigo(string sessionId, string codigo)
        {
            return consulta(sessionId, () => new AnimaisReader().ConsultaAnimalPeloCodigo(codigo), "Animal não encontrado!");
        }

        /// <summary>
        /// The body is a FiltroDeDesempenhoPorAnimalDTO.
        /// </summary>
        public ApiResponseDTO ListaDesempenhoPorAnimal(string sessionId, Stream inputStream)
        {
            // The body is read to its end as text and deserialized inside the delegate, so
            // malformed JSON answers IsSucesso = false instead of escaping the operation.
            return consulta(sessionId, () => new AnimaisReader().ListaDesempenho(
                JsonConvert.DeserializeObject<FiltroDeDesempenhoPorAnimalDTO>(new StreamReader(inputStream).ReadToEnd())));
        }

        public ApiResponseDTO ConsultaCustosDeAnimal(string sessionId, string idAnimal)
        {
            // The id arrives as a URL string and is converted with ToInt before the read; a null
            // from ConsultaCustos gives the not-found message.
            return consulta(sessionId, () => new AnimaisReader().ConsultaCustos(idAnimal.ToInt()), "Animal não encontrado!");
        }
        #endregion

        #region Consumos de rações
        /// <summary>
        /// The body is a FiltroDeConsumosDeRacoesDTO.
        /// </summary>
        public ApiResponseDTO ListaConsumosDeRacoes(string sessionId, Stream inputStream)
        {
            return consulta(sessionId, () => new ConsumosDeRacoesReader().ListaConsumos(
                JsonConvert.DeserializeObject<FiltroDeConsumosDeRacoesDTO>(new StreamReader(inputStream).ReadToEnd())));
        }

        public ApiResponseDTO ConsultaConsumoDeRacoes(string sessionId, string idConsumo)
        {
            return consulta(sessionId, () => new ConsumosDeRacoesReader().ConsultaConsumo(idConsumo.ToInt()), "Consumo de rações não encontrado!");
        }

        /// <summary>
        /// Creates or updates a consumption; its stock withdrawal is replaced and valued at the
        /// storage location's current average cost, and the location's balance must cover it.
        /// </summary>
        public ApiResponseDTO SalvaConsumoDeRacoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var consumoDTO = JsonConvert.DeserializeObject<ConsumoDeRacoesDTO>(new StreamReader(inputStream).ReadToEnd());

                // Id 0 in the body means a new consumption; any other Id must match a stored one,
                // or the not-found message is answered.
                var consumo = consumoDTO.Id == 0 ? new ConsumoDeRacoesBO() : repositorio.ConsumosDeRacoes.Consulta(consumoDTO.Id);

                if (consumo == null)
                    throw new Exception("Consumo de rações não encontrado!");

                // The repository is attached before Atualiza and the later calls on the BO, so
                // they work on this call's repository.
                consumo.Repositorio = repositorio;

                consumo.Atualiza(consumoDTO);

                // The old withdrawal goes first, so the average cost and the balance check see
                // the stock without it.
                if (consumoDTO.Id > 0)
                {
                    repositorio.MovimentosDeEstoque.ExcluiMovimentos(ConsumoDeRacoesBO.Origem, consumoDTO.Id);

                    repositorio.SubmitChanges();
                }

                var saldo = repositorio.SaldosDeEstoque.ConsultaSaldoAtual(consumo.IdLocalDeArmazenagem, consumo.IdItemDeEstoque);

                // The withdrawal is built from the balance read just above, but it gets its origin
                // and document number only after the consumption has an Id.
                var movimento = consumo.GeraMovimentoDeEstoque(saldo);

                repositorio.ConsumosDeRacoes.Salva(consumo);

                // The consumption needs its Id before the withdrawal refers to it.
                repositorio.SubmitChanges();

                movimento.IdOrigem = consumo.Id;
                // Example: a consumption saved with Id 57 gets IdOrigem 57 and the document number
                // Consumo de rações 57.
                movimento.NumeroDocumento = $"Consumo de rações {consumo.Id}";

                repositorio.MovimentosDeEstoque.SalvaMovimento(movimento);

                repositorio.SubmitChanges();

                // Valida runs after the withdrawal is submitted; if the location's balance cannot
                // cover it, the exception rolls back the consumption and the movement together.
                repositorio.SaldosDeEstoque.Valida(movimento);

                // The action comes from the body's Id (0 gives INCLUSÃO), while the recorded key
                // is consumo.Id, read after the submit so a new consumption is logged under its
                // assigned Id.
                new TransacaoRealizadaService().Salva(sessionId, TelaDeConsumos, consumoDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", consumo.Id);

                WorkingUnit.CommitTransaction();

                // Only the consumption's Identificador is answered, not the stored record.
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(consumo.Identificador)
                };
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
        #endregion

        #region Lotes
        public ApiResponseDTO ListaLotesDoLocal(string sessionId, string idLocal)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                // No not-found check here: the list is serialized as the reader returns it.
                var lotes = new LoteDeAnimaisReader().ListaLotesDoLocal(idLocal.ToInt());

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(lotes)
                };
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

        public ApiResponseDTO ConsultaLote(string sessionId, string idLote)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var lote = new LoteDeAnimaisReader().ConsultaLote(idLote.ToInt());

                // A null lot becomes an exception inside the try, so the client sees IsSucesso =
                // false with the not-found message.
                if (lote == null)
                    throw new Exception("Lote não encontrado!");

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(lote)
                };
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

        /// <summary>
        /// The body is a LoteDeAnimaisDTO with the location and the number; an unknown number
        /// answers no data.
        /// </summary>
        public ApiResponseDTO ConsultaLotePorNumero(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var filtro = JsonConvert.DeserializeObject<LoteDeAnimaisDTO>(new StreamReader(inputStream).ReadToEnd());

                // A missing number is replaced by an empty string so the lookup gets a non-null
                // value; the result, possibly null, is serialized without a check.
                var lote = new LoteDeAnimaisReader().ConsultaLote(filtro.IdLocal, filtro.Numero ?? string.Empty);

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(lote)
                };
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

        /// <summary>
        /// Creates or updates a lot; its number is unique in its location.
        /// </summary>
        public ApiResponseDTO SalvaLote(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var loteDTO = JsonConvert.DeserializeObject<LoteDeAnimaisDTO>(new StreamReader(inputStream).ReadToEnd());

                var lote = loteDTO.Id == 0 ? new LoteDeAnimaisBO() : repositorio.LotesDeAnimais.ConsultaLote(loteDTO.Id);

                if (lote == null)
                    throw new Exception("Lote não encontrado!");

                // Checked on the body before Atualiza, for new and existing lots alike, so a blank
                // or whitespace-only number is refused before anything changes.
                if (string.IsNullOrWhiteSpace(loteDTO.Numero))
                    throw new Exception("Número do lote não informado!");

                lote.Repositorio = repositorio;

                lote.Atualiza(loteDTO);

                // Loading the location refuses an unknown one.
                _ = lote.LocalDePecuaria;

                // Looked up after Atualiza, with the lot's new location and number. A match with
                // the same Id is the lot itself. Example: saving lot 12 with a number already held
                // by lot 15 in that location finds Id 15, which differs from 12, so the save is
                // refused.
                var homonimo = new LoteDeAnimaisReader().ConsultaLote(lote.IdLocal, lote.Numero);

                if (homonimo != null && homonimo.Id != lote.Id)
                    throw new Exception($"Lote {homonimo.Numero} - {homonimo.NomeDoLocal} já cadastrado!");

                repositorio.LotesDeAnimais.SalvaLote(lote);

                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, TelaDeLotes, loteDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", lote.Id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(lote.Identificador)
                };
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

        /// <summary>
        /// Deletes the lot whose id is the body; a lot with herd movements stays.
        /// </summary>
        public ApiResponseDTO ExcluiLote(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                // The body is a bare JSON number such as 42, not an object.
                int idLote = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());

                // Checked before the delete is staged, so a lot still referenced by herd movements
                // is not removed.
                if (repositorio.MovimentosDeRebanho.ExistemMovimentosDoLote(idLote))
                    throw new Exception("Lote com movimentos de rebanho. Exclusão não permitida!");

                repositorio.LotesDeAnimais.ExcluiLote(idLote);

                repositorio.SubmitChanges();

                // The audit records the id taken from the body.
                new TransacaoRealizadaService().Salva(sessionId, TelaDeLotes, "EXCLUSÃO", idLote);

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
        #endregion

        #region Movimentos de rebanho
        /// <summary>
        /// The movements of the location in the period (yyyy-MM-dd or dd-MM-yyyy), headed by the
        /// opening balance, with the running balances and their invoices; 0 for the lot or the
        /// GTA company means any. Only the companies the user may access count.
        /// </summary>
        public ApiResponseDTO ListaMovimentosDeRebanho(string sessionId, string idLocal, string idLote, string idEmpresaGTA, string dataInicial, string dataFinal)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                // Each date is parsed on its own so the message names the one that failed; a null
                // from ToDateTime throws before the reader is called.
                var inicio = dataInicial.ToDateTime() ?? throw new Exception("Data inicial inválida!");
                var fim = dataFinal.ToDateTime() ?? throw new Exception("Data final inválida!");

                var movimentos = new MovimentosDeRebanhoReader().ListaMovimentos(idLocal.ToInt(), idLote.ToInt(), idEmpresaGTA.ToInt(), inicio, fim);

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(movimentos)
                };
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

        public ApiResponseDTO ConsultaMovimentoDeRebanho(string sessionId, string idMovimento)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var movimento = new MovimentosDeRebanhoReader().ConsultaMovimento(idMovimento.ToInt());

                if (movimento == null)
                    throw new Exception("Movimento de rebanho não encontrado!");

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(movimento)
                };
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

        /// <summary>
        /// Creates or updates a movement; the lots it touches must not end up, at any date, with
        /// more animals out than in. A movement of a transfer changes only with its transfer.
        /// </summary>
        public ApiResponseDTO SalvaMovimentoDeRebanho(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var movimentoDTO = JsonConvert.DeserializeObject<MovimentoDeRebanhoDTO>(new StreamReader(inputStream).ReadToEnd());

                // Same load-or-create rule as the other saves: Id 0 is new, and any other Id must
                // exist.
                var movimento = movimentoDTO.Id == 0 ? new MovimentoDeRebanhoBO() : repositorio.MovimentosDeRebanho.Consulta(movimentoDTO.Id);

                if (movimento == null)
                    throw new Exception("Movimento de rebanho não encontrado!");

                // Checked on the stored movement before the body is applied; a movement that
                // belongs to a transfer can only leave through ExcluiMovimentosDeRebanho, which
                // removes both of its sides.
                if (movimento.IdTransferencia != null)
                    throw new Exception("Movimento de transferência de animais. Exclua a transferência para alterá-lo!");

                // The lot before the change is kept so both lots can be checked. Example: a
                // movement moved from lot 5 to lot 8 has lot 8 checked and then lot 5; the test
                // against 0 skips the second check for a BO that had no lot yet.
                int idLoteAnterior = movimento.IdLote;

                movimento.Repositorio = repositorio;

                movimento.Atualiza(movimentoDTO);

                repositorio.MovimentosDeRebanho.Salva(movimento);

                // Submitted before ValidaSaldoDoLote so the balance check sees the movement as
                // saved; a failed check is undone by the rollback.
                repositorio.SubmitChanges();

                repositorio.MovimentosDeRebanho.ValidaSaldoDoLote(movimento.IdLote);

                if (idLoteAnterior != 0 && idLoteAnterior != movimento.IdLote)
                    repositorio.MovimentosDeRebanho.ValidaSaldoDoLote(idLoteAnterior);

                new TransacaoRealizadaService().Salva(sessionId, TelaDeMovimentos, movimentoDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", movimento.Id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(movimento.Identificador)
                };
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

        /// <summary>
        /// Deletes the movements whose ids are the body; a movement of a transfer takes the other
        /// side of the transfer with it. The lots left must keep a balance.
        /// </summary>
        public ApiResponseDTO ExcluiMovimentosDeRebanho(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var ids = JsonConvert.DeserializeObject<List<int>>(new StreamReader(inputStream).ReadToEnd());

                var movimentos = new Dictionary<int, MovimentoDeRebanhoBO>();

                // Ids are deduplicated, and every transfer contributes both of its movements,
                // keyed by Id. Example: a body of 10, 11 and 10, where 10 and 11 are the two sides
                // of one transfer, yields two entries and two deletions.
                foreach (int id in ids.Distinct())
                {
                    var movimento = repositorio.MovimentosDeRebanho.Consulta(id);

                    if (movimento == null)
                        throw new Exception($"Movimento de rebanho {id} não encontrado!");

                    // A movement outside a transfer stands alone; one inside pulls in every
                    // movement listed for its transfer, the requested one among them.
                    var daTransferencia = movimento.IdTransferencia == null
                        ? new List<MovimentoDeRebanhoBO> { movimento }
                        : repositorio.MovimentosDeRebanho.ListaMovimentosDaTransferencia(movimento.IdTransferencia.Value);

                    foreach (var m in daTransferencia)
                        movimentos[m.Id] = m;
                }

                // Deletes are staged only after every id has been found, so one unknown id refuses
                // the whole request before anything is removed.
                foreach (int id in movimentos.Keys)
                    repositorio.MovimentosDeRebanho.Exclui(id);

                repositorio.SubmitChanges();

                // Each affected lot is checked once, after the submit; removing an entry can leave
                // a lot with more animals out than in, which rolls everything back.
                foreach (int idLote in movimentos.Values.Select(m => m.IdLote).Distinct())
                    repositorio.MovimentosDeRebanho.ValidaSaldoDoLote(idLote);

                // The audit lists every deleted Id, including transfer partners that the body did
                // not name.
                new TransacaoRealizadaService().Salva(sessionId, TelaDeMovimentos, "EXCLUSÃO", movimentos.Keys.ToArray());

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

        /// <summary>
        /// The animals leave the origin lot and enter the destination lot on the same date; both
        /// movements carry the exit's id as IdTransferencia. Answers the exit's identifier.
        /// </summary>
        public ApiResponseDTO SalvaTransferenciaDeAnimais(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var transferencia = JsonConvert.DeserializeObject<TransferenciaDeAnimaisDTO>(new StreamReader(inputStream).ReadToEnd());

                // Equal lots are refused before any movement is built.
                if (transferencia.IdLoteDeOrigem == transferencia.IdLoteDeDestino)
                    throw new Exception("Lote de destino igual ao lote de origem!");

                // Builds one side of the transfer; both sides share every field of the body and
                // differ only in nature and lot.
                MovimentoDeRebanhoBO movimento(string natureza, int idLote)
                {
                    var bo = new MovimentoDeRebanhoBO { Repositorio = repositorio };
                    bo.Atualiza(new MovimentoDeRebanhoDTO
                    {
                        Data = transferencia.Data,
                        IdEmpresa = transferencia.IdEmpresa,
                        IdLote = idLote,
                        IdTipoDeMovimento = transferencia.IdTipoDeMovimento,
                        Natureza = natureza,
                        NumeroDeAnimais = transferencia.NumeroDeAnimais,
                        Peso = transferencia.Peso,
                        NumeroDaGTA = transferencia.NumeroDaGTA,
                        IdEmpresaGTA = transferencia.IdEmpresaGTA,
                        NumeroDocumento = transferencia.NumeroDocumento
                    });
                    return bo;
                }

                // Built in memory only; neither side is staged until the exit is saved below.
                var saida = movimento(MovimentoDeRebanhoBO.Saida, transferencia.IdLoteDeOrigem);
                var entrada = movimento(MovimentoDeRebanhoBO.Entrada, transferencia.IdLoteDeDestino);

                repositorio.MovimentosDeRebanho.Salva(saida);

                // The exit is submitted alone first so that its Id exists and can serve as the
                // transfer's key for both sides.
                repositorio.SubmitChanges();

                saida.IdTransferencia = saida.Id;
                // Example: an exit saved with Id 300 gets IdTransferencia 300, and so does the
                // entry, which receives its own Id on the next submit.
                entrada.IdTransferencia = saida.Id;

                // The exit is saved again so its new IdTransferencia is written together with the
                // entry in one submit.
                repositorio.MovimentosDeRebanho.Salva(saida);
                repositorio.MovimentosDeRebanho.Salva(entrada);

                repositorio.SubmitChanges();

                // Only the origin lot is checked, because an entry cannot give the destination
                // more animals out than in.
                repositorio.MovimentosDeRebanho.ValidaSaldoDoLote(saida.IdLote);

                // Both Ids are audited in one entry with its own description, under the movements
                // screen.
                new TransacaoRealizadaService().Salva(sessionId, TelaDeMovimentos, "INCLUSÃO", new[] { saida.Id, entrada.Id }, "Transferência de animais");

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(saida.Identificador)
                };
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

        /// <summary>
        /// The lots of the location holding animals at the date; idLote 0 means every lot.
        /// </summary>
        public ApiResponseDTO ListaAnimaisEmEstoque(string sessionId, string idLocal, string idLote, string data)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                // The date is required; a missing or unparsable one answers IsSucesso = false.
                var dataDoEstoque = data.ToDateTime() ?? throw new Exception("Data inválida!");

                var animais = new MovimentosDeRebanhoReader().ListaAnimaisEmEstoque(idLocal.ToInt(), idLote.ToInt(), dataDoEstoque);

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(animais)
                };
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
        #endregion
    }
}
