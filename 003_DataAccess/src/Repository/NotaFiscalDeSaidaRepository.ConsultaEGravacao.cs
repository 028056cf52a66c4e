/*
 * Loads outbound invoices with all their child rows and writes them back through LINQ to SQL
 * tables, and changes delivery-confirmation and invoicing flags on stored notes. Consulta rebuilds
 * a NotaFiscalDeSaidaBO from the note row plus items, duplicatas, volumes, events, referenced
 * notes, retentions, invoice ids and per-item data. Salva writes the note first and then each
 * child group. Inserts, deletes and field changes made here stay pending in the data context until
 * it submits. Most write methods look up their rows first and throw a plain Exception when one is
 * missing.
 */
using Domain.interfaces;
using Domain.Vendas;
using System.Linq;

namespace DataAccess.Repository {
    public partial class NotaFiscalDeSaidaRepository : RepositoryBase, INotaFiscalDeSaidaRepository {

        #region Consultas

        /// <summary>
        /// Returns null when no note has this id. Otherwise the children are attached in a fixed
        /// order: items, volumes, events, referenced notes and retentions by Id, and duplicatas by
        /// due date.
        /// </summary>
        public NotaFiscalDeSaidaBO Consulta(int idNota) {
            var nota = QueryNotas.FirstOrDefault(n => n.Id == idNota);
            if (nota == null) {
                return null;
            }

            var itens = QueryItens.Where(i => i.IdNota == nota.Id).OrderBy(i => i.Id);
            var duplicatas = QueryDuplicatas.Where(d => d.IdNota == nota.Id).OrderBy(d => d.DataVencimento);
            var volumes = QueryVolumes.Where(v => v.IdNota == nota.Id).OrderBy(v => v.Id);
            var eventos = QueryEventos.Where(e => e.IdNota == nota.Id).OrderBy(e => e.Id);
            var notasReferenciadas = QueryNotasReferenciadas.Where(n => n.IdNota == nota.Id).OrderBy(n => n.Id);
            var retencoes = QueryRetencoes.Where(r => r.IdNota == nota.Id).OrderBy(r => r.Id);
            var idsDeFaturas = QueryFaturas.Where(f => f.IdNota == nota.Id).Select(f => f.IdFatura);
            // ToLookup runs the query here and groups rows by item. idNota equals nota.Id at this
            // point, because the note matched it.
            var lavourasDeOrigem = QueryLavourasDeOrigem.Where(l => l.IdNota == idNota).OrderBy(l => l.Id).ToLookup(l => l.IdItemDeNota);
            var apropriacoesAContratos = QueryApropriacoesAContratos.Where(a => a.IdNota == idNota).OrderBy(a => a.Id).ToLookup(a => a.IdItemDeNota);

            nota.AdicionaItens(itens);
            nota.AdicionaDuplicatas(duplicatas);
            nota.AdicionaVolumes(volumes);
            nota.AdicionaEventos(eventos);
            nota.AdicionaNotasReferenciadas(notasReferenciadas);
            nota.AdicionaRetencoes(retencoes);
            nota.IdsFaturas.AddRange(idsDeFaturas);

            // The agricultural data is stored as a JSON string. A null column leaves
            // DadosAgropecuarios null instead of calling the deserializer.
            nota.DadosAgropecuarios = nota.DadosAgropecuariosSerializados == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<NotaFiscalDeSaidaBO.DadosAgropecuariosNFeBO>(nota.DadosAgropecuariosSerializados);

            foreach (var item in nota.Itens) {
                // IbsCbs is read one query per item, keyed by the literal "Item de NFe" and the
                // item id. The repository is handed to it only when a row exists.
                item.IbsCbs = repositorio.IbsCbs.ConsultaIbsCbs("Item de NFe", item.Id);
                if (item.IbsCbs != null) {
                    item.IbsCbs.Repositorio = repositorio;
                }
                // Indexing a lookup with a key it lacks returns an empty sequence, so items
                // without lavouras or apropriações get empty collections and no exception.
                item.AdicionaLavourasDeOrigem(lavourasDeOrigem[item.Id]);
                item.AdicionaApropriacoesAContratos(apropriacoesAContratos[item.Id]);
            }

            return nota;
        }

        public NotaFiscalDeSaidaBO ConsultaNotaRelacionadaAClassificacaoDeProduto(int idClassificacao) {
            var tabelaItens = Db.GetTable<Entity.ItemDeNotaFiscalDeSaidaEntity>();
            var tabelaNotas = Db.GetTable<Entity.NotaFiscalDeSaidaEntity>();
            // Finds notes whose items carry this classification id in IdRomaneio, leaving out
            // cancelled ones. The explicit null test keeps notes with no SituacaoNFe, since SQL
            // treats NULL != 'Cancelada' as unknown and would drop them.
            var idsNotas = (
                from i in tabelaItens
                join n in tabelaNotas on i.IdNota equals n.Id
                where i.IdRomaneio == idClassificacao
                    && (n.SituacaoNFe == null || n.SituacaoNFe != "Cancelada")
                select i.IdNota
            ).Distinct().ToList();
            // No ordering is applied, so when several notes match, this query does not fix which
            // one is loaded.
            return idsNotas.Any() ? Consulta(idsNotas.First()) : null;
        }
        #endregion Consultas

        #region Persistência da NF Saída

        /// <summary>
        /// The note row is written before its children. Items come before IbsCbs, lavouras and
        /// apropriações, which Consulta reads by item id.
        /// </summary>
        public void Salva(NotaFiscalDeSaidaBO nota) {
            salvaNota(nota);
            salvaItens(nota);
            salvaIbsCbs(nota);
            salvaLavourasDeOrigem(nota);
            salvaApropriacoesAContratos(nota);
            salvaDuplicatas(nota);
            salvaVolumes(nota);
            salvaEventos(nota);
            salvaNotasReferenciadas(nota);
            salvaRetencoes(nota);
        }

        /// <summary>
        /// Id 0 marks a new event, which gets a fresh entity queued for insert. Any other id must
        /// already exist, or the method throws. In both cases the entity and the BO subscribe to
        /// each other's PropertyChanged, so later edits on either side reach the other.
        /// </summary>
        public void SalvaEvento(NotaFiscalDeSaidaBO.Evento evento) {
            var tabelaEventos = Db.GetTable<Entity.EventoNotaFiscalDeSaidaEntity>();
            if (evento.Id == 0) {
                var entidade = new Entity.EventoNotaFiscalDeSaidaEntity();
                adapta(evento, entidade);

                entidade.PropertyChanged += evento.EntityChanged;
                evento.PropertyChanged += entidade.BOChanged;

                Db.GetTable<Entity.EventoNotaFiscalDeSaidaEntity>().InsertOnSubmit(entidade);

            } else {
                var entidade = tabelaEventos.Cast<Entity.EventoNotaFiscalDeSaidaEntity>().Where(e => e.Id == evento.Id)
                    .FirstOrDefault() ?? throw new System.Exception("Evento de nota fiscal não encontrado!");
                adapta(evento, entidade);

                entidade.PropertyChanged += evento.EntityChanged;
                evento.PropertyChanged += entidade.BOChanged;
            }
        }

        /// <summary>
        /// Only the Sefaz receipt number changes. It is stored when the context submits.
        /// </summary>
        public void SalvaReciboNFe(int idNota, string numeroReciboSefaz) {
            var tabelaNotas = Db.GetTable<Entity.NotaFiscalDeSaidaEntity>();
            var entidade = tabelaNotas.Cast<Entity.NotaFiscalDeSaidaEntity>().Where(nota => nota.Id == idNota)
                .FirstOrDefault() ?? throw new System.Exception("Nota fiscal não encontrada!");

            entidade.NumeroReciboSefaz = numeroReciboSefaz;
        }

        /// <summary>
        /// Queues the note row for deletion and throws if the id is absent.
        /// </summary>
        public void Exclui(int idNota) {
            var tabelaNotas = Db.GetTable<Entity.NotaFiscalDeSaidaEntity>();
            var entidade = tabelaNotas.Cast<Entity.NotaFiscalDeSaidaEntity>().Where(n => n.Id == idNota)
                .FirstOrDefault() ?? throw new System.Exception("Nota fiscal não encontrada!");

            Db.GetTable<Entity.NotaFiscalDeSaidaEntity>().DeleteOnSubmit(entidade);
        }

        /// <summary>
        /// Every id must match a row. Duplicate ids in the input make the counts differ, so the
        /// call throws even when all notes exist.
        /// </summary>
        public void DispensaConfirmacaoDeEntrega(System.Collections.Generic.IEnumerable<int> ids) {
            var notas = Db.GetTable<Entity.NotaFiscalDeSaidaEntity>().Where(f => ids.Contains(f.Id)).ToList();
            if (notas.Count != ids.Count()) {
                throw new System.Exception("Uma ou mais notas não foram encontradas!");
            }
            foreach (var nota in notas) {
                nota.DispensaConfirmacao = true;
            }
        }
        public void RemoveDispensaDeConfirmacaoDeEntrega(System.Collections.Generic.IEnumerable<int> ids) {
            var notas = Db.GetTable<Entity.NotaFiscalDeSaidaEntity>().Where(f => ids.Contains(f.Id)).ToList();
            if (notas.Count != ids.Count()) {
                throw new System.Exception("Uma ou mais notas não foram encontradas!");
            }
            // All checks run before any flag changes, so a failure leaves every note as it was.
            if (notas.Any(e => !e.DispensaConfirmacao)) {
                throw new System.Exception("Uma ou mais notas não estão dispensadas de confirmação!");
            }
            // A note counts as invoiced when an invoice item has origin type "NF DE SAÍDA" and
            // IdOrigem equal to its id.
            if (Db.GetTable<Entity.ItemDeFaturaEntity>().Any(i => i.TipoDeOrigem == "NF DE SAÍDA" && ids.Contains(i.IdOrigem))) {
                throw new System.Exception("Uma ou mais notas já foram faturadas!");
            }
            foreach (var nota in notas) {
                nota.DispensaConfirmacao = false;
            }
        }

        /// <summary>
        /// Turns notes of the invoice-including type into plain notes after checking them in order:
        /// type, existing invoice, approval rule when required, receivables already received, then
        /// boletos issued. Each failed check stops the whole call. Only after all checks pass are
        /// the receivables generated by the notes deleted.
        /// </summary>
        public void AlteraParaNaoIncluirFatura(System.Collections.Generic.IEnumerable<int> ids, bool isAprovacaoExigida) {
            //Verifica as notas
            var idsNotas = ids.Distinct().ToList();
            var notas = Db.GetTable<Entity.NotaFiscalDeSaidaEntity>().Where(n => idsNotas.Contains(n.Id)).ToList();
            if (notas.Count != idsNotas.Count) {
                throw new System.Exception("Uma ou mais notas não foram encontradas!");
            }
            var notasDic = notas.ToDictionary(n => n.Id);

            //Verifica quais notas não podem ser alteradas
            var contas = Db.GetTable<Domain.entity.ContaAReceber>().Where(c => c.Origem == "NF Saída" && c.IdOrigem != null && idsNotas.Contains(c.IdOrigem.Value)).ToList();
            var idsContas = contas.Select(c => c.Id).ToList();
            // Throws on the earliest refused note by emission date, then number, with a message
            // such as "Nota 15/1: já foi faturada!". An empty set passes silently.
            void recusa(System.Collections.Generic.IEnumerable<Entity.NotaFiscalDeSaidaEntity> notasRecusadas, string motivo) {
                var primeira = notasRecusadas.OrderBy(n => n.DataDeEmissao).ThenBy(n => n.NumeroNotaFiscal).FirstOrDefault();
                if (primeira != null) {
                    throw new System.Exception("Nota " + primeira.NumeroNotaFiscal + "/" + primeira.SerieNotaFiscal + ": " + motivo + "!");
                }
            }

            recusa(notas.Where(n => n.IdTipo != Constants.VO.TipoDeNotaFiscalDeSaidaVO.NotaFiscalFatura.Id), "não inclui fatura");
            // notasDic always holds these ids, because QueryFaturas is filtered to the validated
            // idsNotas.
            recusa(QueryFaturas.Where(f => idsNotas.Contains(f.IdNota)).Select(f => notasDic[f.IdNota]), "já foi faturada");
            if (isAprovacaoExigida) {
                // Each note is fully loaded again and given to RegraAlterarDuploNfsaida. This runs
                // only when approval is required.
                recusa(idsNotas.Select(id => new NotaFiscalDeSaidaConsulta(repositorio).Consulta(id)).Where(n => new RegraAlterarDuploNfsaida(Db, repositorio, n).RequerAprovacao()).Select(n => notasDic[n.Id]), "a alteração das duplicatas requer aprovação superior");
            }
            recusa(filtraNotasQueGeraramParcelas(contas.Where(c => c.Situacao == Domain.Faturamento.ContaSituacao.Recebida.Codigo)), "há parcelas já recebidas");
            recusa(filtraNotasQueGeraramParcelas(contas.Where(c => c.IdBoleto != null)), "há boletos emitidos para as parcelas");
            // Foreign-currency records tied to the receivables are removed before the receivables
            // themselves are queued for deletion.
            if (contas.Any()) {
                ExcluiDependenciasDeMoedaEstrangeira("Conta a Receber", "Variação cambial de conta a receber", idsContas);
                Db.GetTable<Domain.entity.ContaAReceber>().DeleteAllOnSubmit(contas);
            }

            //Converte as notas para "Nota Fiscal"
            foreach (var nota in notas) {
                // The type switch comes last, so it applies only when no check threw.
                nota.IdTipo = Constants.VO.TipoDeNotaFiscalDeSaidaVO.NotaFiscal.Id;
            }
        }
        #endregion

        #region Versionamento

        public void CancelaDispensaDeConfirmacaoDeEntrega(int id) {
            var notasNfe = Db.GetTable<Entity.NotaFiscalDeSaidaEntity>();
            var notaNfe = notasNfe.Cast<Entity.NotaFiscalDeSaidaEntity>().Where(n => n.Id == id).FirstOrDefault();
            // A missing id leaves notaNfe null, and this assignment then throws
            // NullReferenceException.
            notaNfe.DispensaConfirmacao = false;
        }

        /// <summary>
        /// Numbers are converted to int before Max, so notes "7" and "15" give 15. Compared as
        /// strings, "7" would win.
        /// </summary>
        public int ConsultaNumeroDaUltimaNota(int idInscricaoEstadual) {
            // The nullable Max is null over an empty set, so an inscription with no notes yet
            // returns 0. A database error, or a number the database cannot convert, is passed on,
            // so numbering never restarts over existing notes.
            return Db.GetTable<Entity.NotaFiscalDeSaidaEntity>()
                .Where(n => n.IdInscricaoEstadual == idInscricaoEstadual)
                .Select(n => (int?)System.Convert.ToInt32(n.NumeroNotaFiscal))
                .Max() ?? 0;
        }
        #endregion
    }
}
