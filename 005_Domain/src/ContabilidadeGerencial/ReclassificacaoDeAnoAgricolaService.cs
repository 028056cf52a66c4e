/*
 * Moves a set of accounting entries to a target agricultural year, pulling in every other entry
 * that belongs to the same source documents, and writes the change only when none of the affected
 * entries is blocked. Executa holds the order: validaComando sets the command, user and target
 * year; identificaDocumentos links each entry to a document, to nothing, or to a block reason;
 * consultaLancamentosAdicionais expands documents into their other entries; reclassifica validates
 * each one; grava persists. The links live in one dictionary keyed by entry id that each stage
 * extends. The public result lists accumulate across calls on the same instance.
 */
using Constants;
using DataTransfer.DTO;
using DataTransfer.extensoes;
using Domain.Administracao;
using Domain.interfaces;
using Domain.service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.ContabilidadeGerencial
{
    //*******************************************************************************************
    //* Reclassificação em massa de ano agrícola na contabilidade gerencial.
    //*
    //* Desenho da operação:
    //*  1 - Valida o comando (funcionalidade, usuário, seleção e ano de destino).
    //*  2 - Consulta os lançamentos já persistidos, em lotes de no máximo 2000 ids.
    //*  3 - Classifica cada origem de lançamento em um vínculo: a um documento (TipoDeDocumento +
    //*      IdDocumento), ao movimento de estoque, ou a nada (Manual e nota fiscal de fornecedor).
    //*      Origens não suportadas o bloqueiam.
    //*  4 - Expande cada documento selecionado para todos os seus lançamentos, mesmo os não marcados.
    //*      Os não marcados são carregados e reclassificados junto. Nenhum lançamento conta
    //*      duas vezes: quem já foi marcado não é repetido na expansão.
    //*  5 - Valida todos os lançamentos afetados. Se qualquer um falhar, na lista de bloqueados,
    //*      nada é gravado.
    //*******************************************************************************************
    public class ReclassificacaoDeAnoAgricolaService : BasicService
    {
        /// <summary>
        /// Upper bound checked twice: on the distinct ids the user selected, and on selected
        /// entries plus those pulled in through their documents.
        /// </summary>
        private const int LimiteDeLancamentos = 20000;
        /// <summary>
        /// Ids per repository query in consultaLancamentos.
        /// </summary>
        private const int TamanhoDoLote = 2000;

        /// <summary>
        /// Assigned from outside after construction; identificaDocumentos, the expansion and grava
        /// all call it, so it must be set before Executa reaches those steps.
        /// </summary>
        public IReclassificacaoDeAnoAgricolaRepository ReclassificacaoRepository { get; set; }

        /// <summary>
        /// Appended by each successful grava and never cleared, so a reused instance reports the
        /// ids of every run.
        /// </summary>
        public List<int> IdsLancamentosReclassificados { get; } = new List<int>();

        /// <summary>
        /// Documentos reclassificados, por tipo de documento.
        /// </summary>
        public Dictionary<string, List<int>> DocumentosReclassificados { get; } = new Dictionary<string, List<int>>();

        /// <summary>
        /// Null until validaComando has found the target year.
        /// </summary>
        public string AnoDeDestinoFormatado => anoDeDestino?.AnoFormatado;

        /// <summary>
        /// Cache for formataAno, kept for the life of the instance.
        /// </summary>
        private readonly Dictionary<int, string> anosFormatados = new Dictionary<int, string>();

        /// <summary>
        /// Set by Executa and validaComando; the private methods read these instead of taking them
        /// as parameters, so they only work after validaComando has run.
        /// </summary>
        private ReclassificacaoDeAnoAgricolaDTO comando;
        private AnoAgricolaBO anoDeDestino;
        private UsuarioBO usuarioDaSessao;

        /// <summary>
        /// Documento ao qual um lançamento pertence, ou o motivo do seu bloqueio.
        /// </summary>
        private class VinculoComDocumento
        {
            /// <summary>
            /// Null when the entry has no document, either because it stands alone or because its
            /// origin was rejected.
            /// </summary>
            public string TipoDeDocumento { get; private set; }
            public int IdDocumento { get; private set; }
            public string MotivoDoBloqueio { get; private set; }

            /// <summary>
            /// No type, id or reason: the entry is reclassified alone and grava updates no document
            /// for it.
            /// </summary>
            public static VinculoComDocumento SomenteLancamento()
            {
                return new VinculoComDocumento();
            }

            public static VinculoComDocumento Documento(string tipoDeDocumento, int idDocumento)
            {
                return new VinculoComDocumento { TipoDeDocumento = tipoDeDocumento, IdDocumento = idDocumento };
            }

            /// <summary>
            /// Leaves TipoDeDocumento null, so marcaDocumentosInexistentes and the expansion skip
            /// this link.
            /// </summary>
            public static VinculoComDocumento Bloqueado(string motivo)
            {
                return new VinculoComDocumento { MotivoDoBloqueio = motivo };
            }

            /// <summary>
            /// Adds a reason to a link that may already carry a document, so a blocked link can
            /// have both; the expansion ignores any link with a reason.
            /// </summary>
            public void Bloqueia(string motivo)
            {
                MotivoDoBloqueio = motivo;
            }
        }

        public ReclassificacaoDeAnoAgricolaService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// Returns without saving if any item is blocked or nothing needs to change; otherwise
        /// saves documents and entries and fills the counters.
        /// </summary>
        public ResultadoDaReclassificacaoDeAnoAgricolaDTO Executa(ReclassificacaoDeAnoAgricolaDTO comando)
        {
            this.comando = comando;
            validaComando();

            // Duplicates are removed so the lookup's found-count check compares against unique
            // ids.
            List<LancamentoContabilBO> selecionados = consultaLancamentos(comando.IdsLancamentos.Distinct().ToList());

            // Entries already in the target year are neither validated nor saved; they only feed
            // QuantidadeJaNoAnoDeDestino.
            List<LancamentoContabilBO> naMudanca = selecionados
                .Where(l => l.IdAnoAgricola != comando.IdAnoAgricolaDestino)
                .ToList();

            Dictionary<int, VinculoComDocumento> vinculos = identificaDocumentos(naMudanca);
            // Adds the links of the pulled-in entries to vinculos, which is why the second loop
            // below can index it by their ids.
            List<LancamentoContabilBO> adicionais = consultaLancamentosAdicionais(vinculos, naMudanca);

            // Runs after all loading and before the per-entry validation, so the pools it creates
            // are in place when Valida is called.
            preparaValidacao();

            List<ResultadoDaReclassificacaoDeAnoAgricolaDTO.Item> itens = new List<ResultadoDaReclassificacaoDeAnoAgricolaDTO.Item>();
            foreach (LancamentoContabilBO lancamento in naMudanca)
            {
                // Reclassifica changes the entry's year in memory; nothing is persisted until
                // grava.
                itens.Add(reclassifica(lancamento, vinculos[lancamento.Id], true));
            }

            foreach (LancamentoContabilBO lancamento in adicionais)
            {
                itens.Add(reclassifica(lancamento, vinculos[lancamento.Id], false));
            }

            // Selected entries come first (true sorts above false when descending), then by date,
            // then by id.
            List<ResultadoDaReclassificacaoDeAnoAgricolaDTO.Item> bloqueados = itens
                .Where(i => !string.IsNullOrEmpty(i.MotivoDoBloqueio))
                .OrderByDescending(i => i.IsSelecionado)
                .ThenBy(i => i.DataReferencia)
                .ThenBy(i => i.IdLancamento)
                .ToList();

            // For example, 10 selected with 3 already in the target year gives 3 here, and 7
            // entries go on to classification.
            ResultadoDaReclassificacaoDeAnoAgricolaDTO resultado = new ResultadoDaReclassificacaoDeAnoAgricolaDTO
            {
                QuantidadeJaNoAnoDeDestino = selecionados.Count - naMudanca.Count,
                Bloqueados = bloqueados
            };

            // No items happens when every selected entry was already in the target year; nothing
            // is written then.
            if (bloqueados.Any() || !itens.Any())
            {
                return resultado;
            }

            // Each entry in this list has a link in vinculos, which grava needs to group
            // documents.
            grava(naMudanca.Concat(adicionais).ToList(), vinculos);

            resultado.IsGravado = true;
            resultado.QuantidadeReclassificada = itens.Count;
            return resultado;
        }

        private void validaComando()
        {
            // The feature is off unless this system parameter is set.
            if (!repositorio.ParametrosDeSistema.ValorDeParametroAsBool("PERMITIR_RECLASSIFICACAO_DE_ANO_AGRICOLA"))
            {
                throw new Exception(@"Reclassificação de ano agrícola não habilitada!");
            }

            // The permission pool is created from the user's profile before ConsultaPermissao
            // reads it below.
            usuarioDaSessao = repositorio.Usuarios.ConsultaUsuarioDaSessao();
            if (usuarioDaSessao != null)
            {
                usuarioDaSessao.Repositorio = repositorio;
                repositorio.PermissoesPorFuncionalidade.CriaPool(usuarioDaSessao.IdPerfil);
            }

            // A session user whose profile lacks this permission entry is rejected; the permission
            // check depends on a user having been found.
            if (usuarioDaSessao != null && repositorio.PermissoesPorFuncionalidade.ConsultaPermissao(usuarioDaSessao.IdPerfil, 1356) == null)
            {
                throw new Exception(@"Sem permissão para reclassificar o ano agrícola!");
            }

            if (comando.IdsLancamentos == null || !comando.IdsLancamentos.Any())
            {
                throw new Exception(@"Nenhum lançamento selecionado!");
            }

            // Counted on distinct ids, matching the deduplication done in Executa.
            if (comando.IdsLancamentos.Distinct().Count() > LimiteDeLancamentos)
            {
                throw new Exception($@"Selecione no máximo {LimiteDeLancamentos} lançamentos!");
            }

            // Kept in a field so AnoDeDestinoFormatado can report it after the run.
            anoDeDestino = repositorio.AnosAgricolas.ConsultaAno(comando.IdAnoAgricolaDestino);
            if (anoDeDestino == null)
            {
                throw new Exception(@"Ano agrícola de destino não encontrado!");
            }
        }

        private void preparaValidacao()
        {
            // Reads Perfil and builds the out-of-period authorization pool once for the session
            // user, only when there is one.
            if (usuarioDaSessao != null)
            {
                _ = usuarioDaSessao.Perfil;
                repositorio.AutorizacoesDeLancamentoForaDoPrazo.CriaPool(usuarioDaSessao.Id);
            }

            // The rural property pool is created only when this parameter is on.
            if (repositorio.ParametrosDeSistema.ValorDeParametroAsBool("IRPF_ATIVADO"))
            {
                repositorio.ImoveisRurais.CriaPool();
            }
        }

        /// <summary>
        /// Classifica cada origem. Os que dependem do movimento de estoque vão em uma consulta só.
        /// </summary>
        private Dictionary<int, VinculoComDocumento> identificaDocumentos(List<LancamentoContabilBO> lancamentos)
        {
            Dictionary<int, VinculoComDocumento> vinculos = new Dictionary<int, VinculoComDocumento>();

            // Non-stock origins are classified one by one with no query.
            foreach (LancamentoContabilBO lancamento in lancamentos)
            {
                if (lancamento.Origem != "MovimentoDeEstoque")
                {
                    vinculos.Add(lancamento.Id, classificaPelaOrigem(lancamento));
                }
            }

            // Stock-movement entries are gathered so their movements are fetched in a single query
            // instead of one per entry.
            List<LancamentoContabilBO> doMovimento = lancamentos
                .Where(l => l.Origem == "MovimentoDeEstoque")
                .ToList();

            if (doMovimento.Any())
            {
                // Keyed by movement id; ToDictionary throws if the repository returns the same
                // movement twice.
                Dictionary<int, (int IdMovimento, string OrigemDoDocumento, int IdDocumento)> origensDosMovimentos =
                    ReclassificacaoRepository.ListaOrigensDosMovimentosDeEstoque(doMovimento.Select(l => l.IdOrigem).Distinct().ToList())
                        .ToDictionary(m => m.Item1, m => m);

                foreach (LancamentoContabilBO lancamento in doMovimento)
                {
                    vinculos.Add(lancamento.Id, classificaPeloMovimento(lancamento, origensDosMovimentos));
                }
            }

            // Runs after both passes so every document link, from either path, is checked against
            // the database.
            marcaDocumentosInexistentes(vinculos.Values);

            return vinculos;
        }

        private VinculoComDocumento classificaPelaOrigem(LancamentoContabilBO lancamento)
        {
            // Maps origin names to document types; the expansion uses the reverse mapping, so the
            // two switches must stay in step.
            switch (lancamento.Origem)
            {
                // These origins reclassify only the entry itself.
                case "Manual":
                case "NotaFiscalDeFornecedor":
                    return VinculoComDocumento.SomenteLancamento();
                case "ContasAPagar":
                    return VinculoComDocumento.Documento("ContaAPagar", lancamento.IdOrigem);
                case "ContasAReceber":
                    return VinculoComDocumento.Documento("ContaAReceber", lancamento.IdOrigem);
                case "Folha Pgto":
                    return VinculoComDocumento.Documento("FolhaDePagamento", lancamento.IdOrigem);
                case "MovimentacaoFinanceira":
                    return VinculoComDocumento.Documento("MovimentacaoFinanceira", lancamento.IdOrigem);
                case "Adiantamento":
                    return VinculoComDocumento.Documento("Adiantamento", lancamento.IdOrigem);
                case "Nota Fiscal de Saída":
                // All three outbound-invoice origins link to the same document type, and the
                // expansion searches all three back.
                case "Baixa de Estoque NF Saída":
                case "Embarque Direto NF Saída":
                    return VinculoComDocumento.Documento("NotaFiscalDeSaida", lancamento.IdOrigem);
                case "FreteDeCompra":
                    return VinculoComDocumento.Documento("ConhecimentoDeTransporte", lancamento.IdOrigem);
                case "Tributo Sobre Folha":
                    return VinculoComDocumento.Documento("TributoSobreFolha", lancamento.IdOrigem);
                // Any origin not listed here blocks the entry with its description.
                default:
                    return VinculoComDocumento.Bloqueado($@"Origem não suportada ({Constants.Constants.OrigensDeLancamentosContabeis.Descricao(lancamento.Origem)})");
            }
        }

        private VinculoComDocumento classificaPeloMovimento(LancamentoContabilBO lancamento, Dictionary<int, (int IdMovimento, string OrigemDoDocumento, int IdDocumento)> origensDosMovimentos)
        {
            // A stock entry whose movement the repository did not return is blocked.
            if (!origensDosMovimentos.TryGetValue(lancamento.IdOrigem, out var movimento))
            {
                return VinculoComDocumento.Bloqueado("Movimento de estoque não encontrado");
            }

            // Classifies by the origin of the movement's document, not by the entry's own origin.
            switch (movimento.OrigemDoDocumento)
            {
                // Adjustments have no document, so only the entry changes.
                case "Ajuste":
                    return VinculoComDocumento.SomenteLancamento();
                case "RequisicaoDeMateriais":
                    return VinculoComDocumento.Documento("RequisicaoDeMaterial", movimento.IdDocumento);
                case "AbastecimentoDeCombustivel":
                    return VinculoComDocumento.Documento("AbastecimentoDeCombustivel", movimento.IdDocumento);
                case "Ordem de serviço":
                    return VinculoComDocumento.Documento("OrdemDeServico", movimento.IdDocumento);
                default:
                    return VinculoComDocumento.Bloqueado($@"Movimento de estoque de origem não suportada ({movimento.OrigemDoDocumento})");
            }
        }

        private void marcaDocumentosInexistentes(IEnumerable<VinculoComDocumento> vinculos)
        {
            // Only links with a document type are checked, one repository call per type with
            // distinct ids.
            foreach (IGrouping<string, VinculoComDocumento> grupo in vinculos.Where(v => v.TipoDeDocumento != null).GroupBy(v => v.TipoDeDocumento).ToList())
            {
                List<int> encontrados = ReclassificacaoRepository.ListaDocumentosInexistentes(grupo.Key, grupo.Select(v => v.IdDocumento).Distinct().ToList());

                // Every link whose document id was returned for its type gets the not-found
                // reason, including links from different entries sharing that document.
                foreach (VinculoComDocumento vinculo in grupo.Where(v => encontrados.Contains(v.IdDocumento)))
                {
                    vinculo.Bloqueia($@"{Constants.Constants.DocumentosComAnoAgricola.Descricao(vinculo.TipoDeDocumento)} {vinculo.IdDocumento} não encontrado");
                }
            }
        }

        /// <summary>
        /// Um documento puxa todos os seus lançamentos, marcados ou não. Nenhum lançamento é
        /// reclassificado duas vezes: os que já estão marcados não entram de novo.
        /// </summary>
        private List<LancamentoContabilBO> consultaLancamentosAdicionais(Dictionary<int, VinculoComDocumento> vinculos, List<LancamentoContabilBO> selecionados)
        {
            // Documents already blocked are not expanded, so their other entries are never loaded.
            var documentos = vinculos.Values
                .Where(v => v.TipoDeDocumento != null && v.MotivoDoBloqueio == null)
                .GroupBy(v => v.TipoDeDocumento, v => v.IdDocumento)
                .ToList();

            // Maps each entry id found through a document to a new link for that document.
            Dictionary<int, VinculoComDocumento> doUsuario = new Dictionary<int, VinculoComDocumento>();
            foreach (var grupo in documentos)
            {
                foreach ((int idLancamento, int idDocumento) in listaLancamentosDosDocumentos(grupo.Key, grupo.Distinct().ToList()))
                {
                    // If one entry turns up under two documents, the first link found is kept.
                    if (!doUsuario.ContainsKey(idLancamento))
                    {
                        doUsuario.Add(idLancamento, VinculoComDocumento.Documento(grupo.Key, idDocumento));
                    }
                }
            }

            // Entries the user already selected are removed from the expansion so none is
            // processed twice.
            HashSet<int> idsSelecionados = new HashSet<int>(selecionados.Select(l => l.Id));
            List<int> adicionais = doUsuario.Keys.Where(id => !idsSelecionados.Contains(id)).ToList();

            // For example, 15000 selected entries plus 6000 pulled in gives 21000, above 20000,
            // and the whole operation stops.
            if (idsSelecionados.Count + adicionais.Count > LimiteDeLancamentos)
            {
                throw new Exception($@"Os documentos selecionados geram mais de {LimiteDeLancamentos} lançamentos. Reduza a seleção!");
            }

            // Returning early avoids a lookup with an empty id list.
            if (!adicionais.Any())
            {
                return new List<LancamentoContabilBO>();
            }

            // Pulled-in entries already in the target year are dropped after loading, and get no
            // link.
            List<LancamentoContabilBO> lancamentos = consultaLancamentos(adicionais)
                .Where(l => l.IdAnoAgricola != comando.IdAnoAgricolaDestino)
                .ToList();

            // Added links are fresh Documento links, without the block reason of the selected
            // entry.
            foreach (LancamentoContabilBO lancamento in lancamentos)
            {
                vinculos.Add(lancamento.Id, doUsuario[lancamento.Id]);
            }

            return lancamentos;
        }

        /// <summary>
        /// Lançamentos contábeis de um conjunto de documentos, pela origem.
        /// </summary>
        private List<(int IdLancamento, int IdDocumento)> listaLancamentosDosDocumentos(string tipoDeDocumento, List<int> idsDocumentos)
        {
            // Reverse of classificaPelaOrigem and classificaPeloMovimento: from document type back
            // to the entry origins to search.
            switch (tipoDeDocumento)
            {
                case "ContaAPagar":
                    return ReclassificacaoRepository.ListaLancamentos(new[] { "ContasAPagar" }, idsDocumentos);
                case "ContaAReceber":
                    return ReclassificacaoRepository.ListaLancamentos(new[] { "ContasAReceber" }, idsDocumentos);
                case "FolhaDePagamento":
                    return ReclassificacaoRepository.ListaLancamentos(new[] { "Folha Pgto" }, idsDocumentos);
                case "MovimentacaoFinanceira":
                    return ReclassificacaoRepository.ListaLancamentos(new[] { "MovimentacaoFinanceira" }, idsDocumentos);
                case "Adiantamento":
                    return ReclassificacaoRepository.ListaLancamentos(new[] { "Adiantamento" }, idsDocumentos);
                case "NotaFiscalDeSaida":
                    // Outbound invoices are searched under all three origins that
                    // classificaPelaOrigem maps to them.
                    return ReclassificacaoRepository.ListaLancamentos(new[] { "Nota Fiscal de Saída", "Baixa de Estoque NF Saída", "Embarque Direto NF Saída" }, idsDocumentos);
                case "ConhecimentoDeTransporte":
                    return ReclassificacaoRepository.ListaLancamentos(new[] { "FreteDeCompra" }, idsDocumentos);
                case "TributoSobreFolha":
                    return ReclassificacaoRepository.ListaLancamentos(new[] { "Tributo Sobre Folha" }, idsDocumentos);
                case "RequisicaoDeMaterial":
                    // Stock-linked documents go through their movements, because entries point to
                    // the movement, not the document.
                    return lancamentosDoMovimento("RequisicaoDeMateriais", idsDocumentos);
                case "AbastecimentoDeCombustivel":
                    return lancamentosDoMovimento("AbastecimentoDeCombustivel", idsDocumentos);
                case "OrdemDeServico":
                    return lancamentosDoMovimento("Ordem de serviço", idsDocumentos);
                default:
                    // Reached only for a type that no classification switch produces.
                    throw new Exception($@"Documento não suportado: {tipoDeDocumento}!");
            }
        }

        /// <summary>
        /// Lançamentos de movimento de estoque de um tipo de documento.
        /// </summary>
        private List<(int IdLancamento, int IdDocumento)> lancamentosDoMovimento(string origemDoMovimento, List<int> idsDocumentos)
        {
            // Movements of this origin that belong to the given documents.
            List<(int IdMovimento, int IdDocumento)> movimentos = ReclassificacaoRepository.ListaMovimentosDeEstoque(origemDoMovimento, idsDocumentos);
            if (!movimentos.Any())
            {
                // No movements means no entries, and the entry search is skipped.
                return new List<(int IdLancamento, int IdDocumento)>();
            }

            // ToDictionary throws if the same movement id is returned twice.
            Dictionary<int, int> documentoDoMovimento = movimentos.ToDictionary(m => m.IdMovimento, m => m.IdDocumento);

            // The second value of each returned pair is looked up as a movement id and replaced by
            // its document id, so results match the other document types.
            return ReclassificacaoRepository.ListaLancamentos(new[] { "MovimentoDeEstoque" }, documentoDoMovimento.Keys)
                .Select(l => (l.Item1, idDocumento: documentoDoMovimento[l.Item2]))
                .ToList();
        }

        private List<LancamentoContabilBO> consultaLancamentos(List<int> idsLancamentos)
        {
            List<LancamentoContabilBO> lancamentos = new List<LancamentoContabilBO>();

            // For example, 4500 ids run three queries of 2000, 2000 and 500; GetRange takes the
            // smaller of the batch size and what remains.
            for (int i = 0; i < idsLancamentos.Count; i += TamanhoDoLote)
            {
                List<int> lote = idsLancamentos.GetRange(i, Math.Min(TamanhoDoLote, idsLancamentos.Count - i));
                lancamentos.AddRange(repositorio.LancamentosContabeis.Lista(lote));
            }

            // Any id the repository did not return makes the counts differ and aborts the whole
            // operation.
            if (lancamentos.Count != idsLancamentos.Count)
            {
                throw new Exception(@"Operação não realizada porque um ou mais lançamentos não foram encontrados!");
            }

            // Runs once for all batches after the count check passes.
            repositorio.Associa(lancamentos);

            return lancamentos;
        }

        private ResultadoDaReclassificacaoDeAnoAgricolaDTO.Item reclassifica(LancamentoContabilBO lancamento, VinculoComDocumento vinculo, bool isSelecionado)
        {
            // DataReferencia falls back to DateTime.MinValue and Valor to TotalDebitos when the
            // entry has none.
            ResultadoDaReclassificacaoDeAnoAgricolaDTO.Item item = new ResultadoDaReclassificacaoDeAnoAgricolaDTO.Item
            {
                AnoAgricolaAtual = formataAno(lancamento.IdAnoAgricola),
                DataReferencia = lancamento.DataReferencia ?? DateTime.MinValue,
                Documento = vinculo.TipoDeDocumento == null ? @"Somente o lançamento" : $@"{Constants.Constants.DocumentosComAnoAgricola.Descricao(vinculo.TipoDeDocumento)} {vinculo.IdDocumento}",
                Historico = lancamento.Historico,
                IdLancamento = lancamento.Id,
                IsSelecionado = isSelecionado,
                MotivoDoBloqueio = vinculo.MotivoDoBloqueio,
                Origem = Constants.Constants.OrigensDeLancamentosContabeis.Descricao(lancamento.Origem),
                Valor = lancamento.Valor ?? lancamento.TotalDebitos
            };

            // Blocked links skip validation and leave the entry unchanged in memory.
            if (item.MotivoDoBloqueio != null)
            {
                return item;
            }

            // The user and target year are set before Valida, so validation judges the entry as it
            // would be saved.
            lancamento.AtribuiUsuarioDaSessao(usuarioDaSessao);
            lancamento.IdAnoAgricola = comando.IdAnoAgricolaDestino;

            // A validation exception becomes the item's block reason, so one failure does not hide
            // the rest; Executa then saves nothing.
            try
            {
                lancamento.Valida();
            }
            catch (Exception ex)
            {
                item.MotivoDoBloqueio = ex.Message.Trim();
            }

            return item;
        }

        /// <summary>
        /// Anos por identificador, com reuso entre as execuções do mesmo service.
        /// </summary>
        private string formataAno(int idAnoAgricola)
        {
            if (anosFormatados.TryGetValue(idAnoAgricola, out string formatado))
            {
                return formatado;
            }

            // When the year is not found, its id as text is shown and cached like any other
            // result.
            formatado = repositorio.AnosAgricolas.ConsultaAno(idAnoAgricola)?.AnoFormatado ?? idAnoAgricola.ToString();
            anosFormatados.Add(idAnoAgricola, formatado);
            return formatado;
        }

        private void grava(List<LancamentoContabilBO> lancamentos, Dictionary<int, VinculoComDocumento> vinculos)
        {
            // Entries without a document only take part in the entry update at the end.
            var porDocumento = lancamentos
                .Select(l => new { l, v = vinculos[l.Id] })
                .Where(x => x.v.TipoDeDocumento != null)
                .GroupBy(x => x.v.TipoDeDocumento, x => x.v.IdDocumento)
                .ToList();

            foreach (IGrouping<string, int> grupo in porDocumento)
            {
                // Several entries of one document yield one id per document.
                List<int> idsDocumentos = grupo.Distinct().ToList();

                // One update per document type, covering all its documents.
                ReclassificacaoRepository.AlteraAnoAgricola(grupo.Key, idsDocumentos, comando.IdAnoAgricolaDestino);
                // A second run on the same instance appends to the existing list instead of
                // replacing it.
                if (DocumentosReclassificados.TryGetValue(grupo.Key, out List<int> jaReclassificados))
                {
                    jaReclassificados.AddRange(idsDocumentos);
                }
                else
                {
                    DocumentosReclassificados.Add(grupo.Key, idsDocumentos);
                }
            }

            List<int> ids = lancamentos.Select(l => l.Id).ToList();
            // Every entry, with or without a document, is updated in one call.
            ReclassificacaoRepository.AlteraAnoAgricolaDosLancamentos(ids, comando.IdAnoAgricolaDestino);
            IdsLancamentosReclassificados.AddRange(ids);
        }
    }
}
