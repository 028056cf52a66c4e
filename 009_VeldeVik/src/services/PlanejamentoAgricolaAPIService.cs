/*
 * Exposes agricultural planning operations (fields, variable costs, input prices, varieties,
 * operations, crop phases and production stages) as API calls that each return an ApiResponseDTO,
 * with the payload serialized to JSON text in Dados. Every method follows one pattern: validate
 * the session, call WorkingUnit.Init for that session, delegate to a reader for queries or to a
 * Repositorio plus business objects for writes, and call WorkingUnit.FinalizeWork in finally.
 * Writes open a transaction, call SubmitChanges, record an audit entry through
 * TransacaoRealizadaService and then commit; any exception rolls back and becomes IsSucesso =
 * false carrying the exception message. Methods that take a Stream call ValidateSession before
 * their try block, so a validation exception leaves the method as an exception rather than as an
 * error response.
 */
using Domain;
using Domain.PlanejamentoAgricola;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using BusinessObjects.service;
using DataAccess.Context;
using Domain.ControleAgricola;
using DataAccess.Reader;
using DataTransfer.DTO;
using DataTransfer.Proxy;
using Infra.TypeExtension;

namespace VeldeVik.services
{
    /// <summary>
    /// Stateless service: each call creates its own readers, Repositorio and
    /// TransacaoRealizadaService, and the only context shared between steps is the one WorkingUnit
    /// sets up from the session id.
    /// </summary>
    public class PlanejamentoAgricolaAPIService : IPlanejamentoAgricolaAPIService
    {
        /// <summary>
        /// Loads the edit view of one field by its id and returns it serialized; a failure in
        /// validation, conversion or the read comes back as IsSucesso = false with the message.
        /// </summary>
        public ApiResponseDTO ConsultaEditaLavoura(string sessionId, string idLavoura)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                var idVl = idLavoura.ToInt();
                EditaLavouraDTO dto = new EditaLavouraReader().Consulta(idVl);
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(dto) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                // Runs on success and on failure alike, pairing every Init that was reached with
                // its cleanup.
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates a field when the incoming IdLavoura is 0, or otherwise updates the existing one,
        /// together with its cost centre, in a single transaction, and returns the field's
        /// Identificador.
        /// </summary>
        public ApiResponseDTO SalvaLavoura(string sessionId, Stream inputStream)
        {
            // Sits outside the try, so a rejected session throws to the caller and neither
            // rollback nor FinalizeWork runs.
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                Repositorio repositorio = new Repositorio();

                // The whole request body is read as text and expected to be a JSON
                // EditaLavouraDTO.
                string inputContent = new StreamReader(inputStream).ReadToEnd();
                EditaLavouraDTO dto = JsonConvert.DeserializeObject<EditaLavouraDTO>(inputContent);

                EditaLavouraDTO.LavouraDTO dtoLavoura = dto.Lavoura;
                // IdLavoura 0 means a new BO; any other value is looked up, and a null result
                // throws, which the catch turns into a rollback and an error response.
                LavouraBO lavoura = dtoLavoura.IdLavoura == 0 ? new LavouraBO() : repositorio.Lavouras.Consulta(dtoLavoura.IdLavoura);
                if (lavoura == null)
                {
                    throw new Exception("Lavoura não encontrada!");
                }
                // The repository is attached before Atualiza is called, so the update works
                // against the same Repositorio that later saves the field.
                lavoura.Repositorio = repositorio;
                lavoura.Atualiza(dtoLavoura);

                // The cost centre is saved and submitted first, and only afterwards is its Id
                // copied into lavoura.IdCentroDeCusto; doing the copy before this submit would
                // read the Id before the submit that precedes it.
                repositorio.CentrosDeCustos.Salva(lavoura.CentroDeCusto);
                repositorio.SubmitChanges();
                lavoura.IdCentroDeCusto = lavoura.CentroDeCusto.Id;
                // A second SubmitChanges persists the field now that it carries the cost centre's
                // Id, and it runs before lavoura.Id is read for the audit entry.
                repositorio.Lavouras.Salva(lavoura);
                repositorio.SubmitChanges();
                // The action label depends on the Id that came in the request, not on the state
                // after saving: 0 gives "INCLUSÃO" and anything else "ALTERAÇÃO".
                String descricaoAcao = dtoLavoura.IdLavoura == 0 ? "INCLUSÃO" : "ALTERAÇÃO";
                // Two audit entries are written with the same label, one for the field and one for
                // its cost centre, inside the transaction so they roll back with it.
                new TransacaoRealizadaService().Salva(sessionId, "LAVOURAS", descricaoAcao, lavoura.Id);
                new TransacaoRealizadaService().Salva(sessionId, "CENTROS DE CUSTOS", descricaoAcao, lavoura.IdCentroDeCusto);
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(lavoura.Identificador) };
            }
            catch (Exception e)
            {
                // Any exception after StartTransaction, including "Lavoura não encontrada!",
                // undoes both submits before the error response is built.
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists field proxies for the given agricultural year and crop; both ids arrive as strings
        /// and are converted with ToInt.
        /// </summary>
        public ApiResponseDTO ListaLavourasDoAnoECultura(string sessionId, string idAnoAgricola, string idCultura)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                var idAno = idAnoAgricola.ToInt();
                int idCulturaVl = idCultura.ToInt();
                List<LavouraProxy> lavouras = new LavourasProxyReader().ListaLavouras(idAno, idCulturaVl);
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(lavouras) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Same flow as the year-and-crop list, but filtered only by crop and delegated to
        /// ListaLavourasAtivasDaCultura.
        /// </summary>
        public ApiResponseDTO ListaLavourasAtivasDaCultura(string sessionId, string idCultura)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                int idCulturaVl = idCultura.ToInt();
                List<LavouraProxy> lavouras = new LavourasProxyReader().ListaLavourasAtivasDaCultura(idCulturaVl);
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(lavouras) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Same flow again, delegated to ListaLavourasAColherDaCultura for the given crop.
        /// </summary>
        public ApiResponseDTO ListaLavourasAColherDaCultura(string sessionId, string idCultura)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                int idCulturaVl = idCultura.ToInt();
                List<LavouraProxy> lavouras = new LavourasProxyReader().ListaLavourasAColherDaCultura(idCulturaVl);
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(lavouras) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists the field proxies that LavourasProxyReader returns for the given scale id.
        /// </summary>
        public ApiResponseDTO ListaLavourasParaPesagem(string sessionId, string idBalanca)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                int idBl = idBalanca.ToInt();
                List<LavouraProxy> lavouras = new LavourasProxyReader().ListaLavourasParaPesagem(idBl);
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(lavouras) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Read-only query whose filter arrives as a JSON FiltroOrcamentoAgricolaDTO in the body
        /// rather than as path strings; no transaction is opened.
        /// </summary>
        public ApiResponseDTO ConsultaOrcamentoAgricola(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                String dtoString = new StreamReader(inputStream).ReadToEnd();
                FiltroOrcamentoAgricolaDTO filtro = JsonConvert.DeserializeObject<FiltroOrcamentoAgricolaDTO>(dtoString);
                OrcamentoAgricolaDTO orcamento = new OrcamentoAgricolaReader().ConsultaOrcamento(filtro);
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(orcamento) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Uses the same filter DTO as the budget query and returns the variable cost sheet built
        /// by CustosVariaveisReader.
        /// </summary>
        public ApiResponseDTO ListaCustosVariaveis(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                String dtoString = new StreamReader(inputStream).ReadToEnd();
                FiltroOrcamentoAgricolaDTO filtro = JsonConvert.DeserializeObject<FiltroOrcamentoAgricolaDTO>(dtoString);
                CustosVariaveisDTO custos = new CustosVariaveisReader().ListaCustosVariaveis(filtro);
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(custos) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Saves a variable cost sheet: rows are fields, columns are stock items, and each non-zero
        /// coefficient cell becomes one cost record for the DTO's account and version.
        /// </summary>
        public ApiResponseDTO SalvaCustosVariaveis(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                Repositorio repositorio = new Repositorio();

                String dtoString = new StreamReader(inputStream).ReadToEnd();
                CustosVariaveisDTO dto = JsonConvert.DeserializeObject<CustosVariaveisDTO>(dtoString);

                // Existing costs for this account and version are keyed by the pair (IdLavoura,
                // IdItemDeEstoque); if two records share a pair, ToDictionary throws and the whole
                // save rolls back.
                var dicCustos = repositorio.CustosVariaveisDeLavouras.ListaCustos(dto.IdContaContabil, dto.IdVersao).ToDictionary(c => new { c.IdLavoura, c.IdItemDeEstoque });
                // The loaded costs go to repositorio.Associa before any of them is modified
                // further down.
                repositorio.Associa(dicCustos.Values);

                List<CustoVariavelDeLavouraBO> listaCustos = new List<CustoVariavelDeLavouraBO>();
                foreach (var itemDto in dto.Itens)
                {
                    // Tracks whether the row produced at least one coefficient record; only rows
                    // with none are eligible for the area-only record below.
                    bool alterouOQueEraPraTerAlterado = false;
                    foreach (var colunaDto in dto.Colunas)
                    {
                        // Columns without a stock item are skipped, so they never produce a
                        // coefficient record.
                        if (colunaDto.IdItemDeEstoque != null)
                        {
                            // The coefficient is picked by the column's Index, so Coeficientes
                            // must line up with the column indexes or this indexing throws.
                            var coeficiente = itemDto.Coeficientes[colunaDto.Index];
                            // Null and zero cells produce no record; 0.5 is kept, while 0 or an
                            // empty cell is skipped.
                            if (coeficiente != null && coeficiente != decimal.Zero)
                            {
                                CustoVariavelDeLavouraBO custo;
                                // The lookup compiles against the dictionary only because this
                                // anonymous key has the same property names, order and types as
                                // the one used in ToDictionary; a missed lookup leaves custo null.
                                dicCustos.TryGetValue(new { IdLavoura = itemDto.IdLavoura, IdItemDeEstoque = colunaDto.IdItemDeEstoque }, out custo);
                                if (custo == null)
                                {
                                    custo = new CustoVariavelDeLavouraBO();
                                }
                                // Existing and new records alike are filled from the row, the
                                // column, the coefficient value, the account and the version.
                                custo.Atualiza(itemDto, colunaDto, coeficiente.Value, dto.IdContaContabil, dto.IdVersao);
                                listaCustos.Add(custo);
                                alterouOQueEraPraTerAlterado = true;
                            }
                        }
                    }
                    // A row with no coefficients still gets a record when the informed area
                    // differs from the field's area at two decimals. decimal.Round rounds half to
                    // even, so 10.005 and 10.00 both give 10.00 and produce nothing, while 10.006
                    // gives 10.01 and produces a record.
                    if (!alterouOQueEraPraTerAlterado && decimal.Round(itemDto.AreaInformada, 2) != decimal.Round(itemDto.AreaDaLavoura, 2))
                    {
                        CustoVariavelDeLavouraBO custo;
                        // The area-only record is keyed with a null stock item, so it matches an
                        // existing record of the same field that has no item.
                        dicCustos.TryGetValue(new { IdLavoura = itemDto.IdLavoura, IdItemDeEstoque = default(int?) }, out custo);
                        if (custo == null)
                        {
                            custo = new CustoVariavelDeLavouraBO();
                        }
                        custo.AtualizaSomenteArea(itemDto, dto.IdContaContabil, dto.IdVersao);
                        listaCustos.Add(custo);
                    }
                }
                // Every record built in the loops goes to SalvaCustos along with the account and
                // version.
                repositorio.CustosVariaveisDeLavouras.SalvaCustos(dto.IdContaContabil, dto.IdVersao, listaCustos);
                repositorio.SubmitChanges();
                // Audit ids are taken after SubmitChanges, so records created in this call are
                // logged with their assigned Id.
                new TransacaoRealizadaService().Salva(sessionId, "PLANILHA DE CUSTOS VARIÁVEIS", "ATUALIZAÇÃO", listaCustos.Select(c => c.Id));
                WorkingUnit.CommitTransaction();

                // The success response carries no Dados.
                return new ApiResponseDTO() { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Reads the input prices for an account, agricultural year and harvest, yet still opens a
        /// transaction, commits it after the read and rolls it back on error.
        /// </summary>
        public ApiResponseDTO ConsultaPrecosParaOrcamento(string sessionId, string idContaContabil, string idAnoAgricola, string safra)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var idCorEmpresa = idContaContabil.ToInt();
                var idAno = idAnoAgricola.ToInt();

                // The harvest string goes to the reader unconverted; only the two ids pass through
                // ToInt.
                PrecosParaOrcamentoDTO precos = new PrecosParaOrcamentoReader().ConsultaPrecos(idCorEmpresa, idAno, safra);
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(precos) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Replaces the stored input prices for the account, year and harvest of the given budget
        /// version with the non-zero prices in the request.
        /// </summary>
        public ApiResponseDTO SalvaPrecosParaOrcamento(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                String dtoString = new StreamReader(inputStream).ReadToEnd();
                PrecosParaOrcamentoDTO dto = JsonConvert.DeserializeObject<PrecosParaOrcamentoDTO>(dtoString);
                // The year and harvest come from the version record, not from the request; if the
                // version is missing, reading versao.IdAnoAgricola throws and the transaction
                // rolls back.
                VersaoDeOrcamentoAgricolaBO versao = repositorio.VersoesDeOrcamentosAgricolas.ConsultaVersao(dto.IdVersaoDeOrcamento);
                // Existing prices are keyed by stock item, so a duplicate item in the stored set
                // makes ToDictionary throw.
                var dicPrecos = repositorio.PrecosDeInsumos.ListaPrecos(dto.IdContaContabil, versao.IdAnoAgricola, versao.Safra).ToDictionary(p => p.IdItemDeEstoque);
                repositorio.Associa(dicPrecos.Values);
                List<PrecoDeInsumoBO> listaPrecos = new List<PrecoDeInsumoBO>();
                foreach (var itemDto in dto.Itens)
                {
                    // A price of zero is treated as absent: the item's stored price stays in
                    // dicPrecos and is deleted below.
                    if (itemDto.Preco != decimal.Zero)
                    {
                        PrecoDeInsumoBO preco;
                        dicPrecos.TryGetValue(itemDto.IdItem, out preco);
                        if (preco == null)
                        {
                            preco = new PrecoDeInsumoBO()
                            {
                                IdAnoAgricola = versao.IdAnoAgricola,
                                Safra = versao.Safra,
                                IdItemDeEstoque = itemDto.IdItem,
                                PrecoUnitario = itemDto.Preco
                            };
                        }
                        else
                        {
                            preco.PrecoUnitario = itemDto.Preco;
                            // Matched prices leave the dictionary, so by the end it holds only
                            // stored prices that were not resent with a non-zero value. Stored
                            // items 5, 7 and 9 with a request of 5→12.5, 7→0 and 11→3 update 5,
                            // create 11, and delete 7 and 9.
                            dicPrecos.Remove(preco.IdItemDeEstoque);
                        }
                        listaPrecos.Add(preco);
                    }
                }
                repositorio.PrecosDeInsumos.SalvaPrecos(listaPrecos);
                // ToList copies the remaining values before they are handed over for deletion.
                repositorio.PrecosDeInsumos.ExcluiPrecos(dicPrecos.Values.ToList());
                repositorio.SubmitChanges();
                // This audit entry carries no record id, only the area and the action.
                new TransacaoRealizadaService().Salva(sessionId, "COMPOSIÇÃO DE CONTA DE INSUMO", "ATUALIZAÇÃO");
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO() { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns every variety, with no filter.
        /// </summary>
        public ApiResponseDTO ListaVariedades(string sessionId)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                List<VariedadeDTO> variedades = new VariedadeReader().ListaVariedades();
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(variedades) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the varieties of one crop, using the id converted from the string.
        /// </summary>
        public ApiResponseDTO ListaVariedadesDaCultura(string sessionId, string idCultura)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                var idCulturaInt = idCultura.ToInt();
                List<VariedadeDTO> variedades = new VariedadeReader().ListaVariedades(idCulturaInt);
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(variedades) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Loads a single variety; the local variable named idCulturaInt holds the converted
        /// variety id.
        /// </summary>
        public ApiResponseDTO ConsultaVariedade(string sessionId, string idVariedade)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                var idCulturaInt = idVariedade.ToInt();
                VariedadeDTO variedade = new VariedadeReader().ConsultaVariedade(idCulturaInt);
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(variedade) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates the variety when Id is 0 and otherwise updates it, then returns its
        /// Identificador; it follows the same sequence as SalvaLavoura, but with a single submit
        /// and a single audit entry.
        /// </summary>
        public ApiResponseDTO SalvaVariedade(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                Repositorio repositorio = new Repositorio();

                string inputContent = new StreamReader(inputStream).ReadToEnd();
                VariedadeDTO dtoVariedade = JsonConvert.DeserializeObject<VariedadeDTO>(inputContent);
                
                // A non-zero Id that is not found throws "Variedade não encontrada!", which rolls
                // back the transaction.
                VariedadeBO variedade = dtoVariedade.Id == 0 ? new VariedadeBO() : repositorio.Variedades.ConsultaVariedade(dtoVariedade.Id);
                if (variedade == null)
                {
                    throw new Exception("Variedade não encontrada!");
                }
                variedade.Repositorio = repositorio;
                variedade.Atualiza(dtoVariedade);
                repositorio.Variedades.SalvaVariedade(variedade);
                repositorio.SubmitChanges();
                // The action label comes from the request Id, as in the other save methods.
                String descricaoAcao = dtoVariedade.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO";
                new TransacaoRealizadaService().Salva(sessionId, "VARIEDADES", descricaoAcao, variedade.Id);
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(variedade.Identificador) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The body is a bare JSON integer such as 42, deserialized straight to the id of the
        /// variety to delete.
        /// </summary>
        public ApiResponseDTO ExcluiVariedade(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                Repositorio repositorio = new Repositorio();

                string inputContent = new StreamReader(inputStream).ReadToEnd();
                int idVariedade = JsonConvert.DeserializeObject<int>(inputContent);
                repositorio.Variedades.ExcluiVariedade(idVariedade);
                repositorio.SubmitChanges();
                // The deletion is logged after SubmitChanges and committed together with it.
                new TransacaoRealizadaService().Salva(sessionId, "VARIEDADES", "EXCLUSÃO", idVariedade);
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO() { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the crop phases listed by FaseDeCulturaReader; the local is named operacoes but
        /// holds FaseDeCulturaDTO items.
        /// </summary>
        public ApiResponseDTO ListaFasesDasCulturas(string sessionId)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                List<FaseDeCulturaDTO> operacoes = new FaseDeCulturaReader().ListaFases();
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(operacoes) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// This method has no catch, so any exception reaches the caller instead of an IsSucesso =
        /// false response, although FinalizeWork still runs.
        /// </summary>
        public ApiResponseDTO ListaOperacoesAgricolas(string sessionId)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                List<OperacaoAgricolaDTO> operacoes = new OperacaoAgricolaReader().ListaOperacoes();
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(operacoes) };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Loads one agricultural operation by the id converted from the string.
        /// </summary>
        public ApiResponseDTO ConsultaOperacaoAgricola(string sessionId, string idOperacao)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                var idOp = idOperacao.ToInt();
                OperacaoAgricolaDTO operacao = new OperacaoAgricolaReader().ConsultaOperacao(idOp);
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(operacao) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates the operation when Id is 0 and updates it otherwise; a missing one throws
        /// "Operação não encontrada!" and rolls back the transaction.
        /// </summary>
        public ApiResponseDTO SalvaOperacaoAgricola(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                Repositorio repositorio = new Repositorio();

                string inputContent = new StreamReader(inputStream).ReadToEnd();
                OperacaoAgricolaDTO dtoOperacao = JsonConvert.DeserializeObject<OperacaoAgricolaDTO>(inputContent);

                // Same branching as the other save methods: 0 means a new BO, any other value must
                // already exist.
                OperacaoAgricolaBO operacao = dtoOperacao.Id == 0 ? new OperacaoAgricolaBO() : repositorio.OperacoesAgricolas.Consulta(dtoOperacao.Id);
                if (operacao == null)
                {
                    throw new Exception("Operação não encontrada!");
                }
                operacao.Repositorio = repositorio;
                operacao.Atualiza(dtoOperacao);
                repositorio.OperacoesAgricolas.SalvaOperacao(operacao);
                repositorio.SubmitChanges();
                String descricaoAcao = dtoOperacao.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO";
                new TransacaoRealizadaService().Salva(sessionId, "OPERAÇÕES AGRÍCOLAS", descricaoAcao, operacao.Id);
                WorkingUnit.CommitTransaction();

                // Returns the serialized Identificador of the saved operation.
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(operacao.Identificador) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Deletes the agricultural operation whose id arrives as a bare JSON integer in the body,
        /// and logs an "EXCLUSÃO" entry under "OPERAÇÕES AGRÍCOLAS".
        /// </summary>
        public ApiResponseDTO ExcluiOperacaoAgricola(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                Repositorio repositorio = new Repositorio();

                string inputContent = new StreamReader(inputStream).ReadToEnd();
                int idOperacao = JsonConvert.DeserializeObject<int>(inputContent);
                repositorio.OperacoesAgricolas.ExcluiOperacao(idOperacao);
                repositorio.SubmitChanges();
                new TransacaoRealizadaService().Salva(sessionId, "OPERAÇÕES AGRÍCOLAS", "EXCLUSÃO", idOperacao);
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO() { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the planted area per plot for an agricultural year, harvest and farm; the
        /// harvest string is passed as is and the two ids are converted with ToInt.
        /// </summary>
        public ApiResponseDTO ListaAreaPlantadaPorTalhao(string sessionId, string idAnoAgricola, string safra, string idFazenda)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                var idAno = idAnoAgricola.ToInt();
                var idFaz = idFazenda.ToInt();
                AreaPlantadaPorTalhaoDTO talhoes = new AreaPlantadaPorTalhaoReader().Lista(idAno, safra, idFaz);
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(talhoes) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns all production stages, with no filter or conversion.
        /// </summary>
        public ApiResponseDTO ListaEtapasDeProducao(string sessionId)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                List<EtapaDeProducaoDTO> etapas = new EtapaDeProducaoReader().ListaEtapas();
                return new ApiResponseDTO() { IsSucesso = true, Dados = JsonConvert.SerializeObject(etapas) };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO() { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

    }
}
