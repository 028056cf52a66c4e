/*
 * Writes an invoice and its child collections into the data context's tables, and loads the IbsCbs
 * records for invoice items. carregaIbsCbs gathers item ids from many notes, fetches the matching
 * records in batches and attaches them to the items. Each save method loads the rows already
 * stored for the note into a dictionary keyed by id. BOs with Id 0 are queued as inserts, matched
 * rows are updated through adapta, and rows left unmatched are queued for deletion. salvaIbsCbs
 * relies on the items already having ids, so it must run after the items are saved.
 */
using Domain;
using System;
using Domain.interfaces;
using DataAccess.Entity;
using Domain.entity;
using System.Linq;
using Domain.Vendas;
using System.Collections.Generic;
using Domain.Compras;
using System.Linq.Expressions;

namespace DataAccess.Repository
{
    public partial class NotaFiscalDeSaidaRepository : RepositoryBase, INotaFiscalDeSaidaRepository
    {
        private void carregaIbsCbs(List<NotaFiscalDeSaidaBO> notas)
        {
            // Flattens every item of every note into one id list with duplicates removed. For
            // example, notes with items {5, 6} and {6} give [5, 6].
            var ids = notas.SelectMany(nota => nota.Itens, (nota, item) => item.Id).Distinct().ToList();

            var dict = new Dictionary<int, Domain.Vendas.IbsCbsBO>();

            // Fetches at most 2000 ids per call. For 4500 ids the loop runs for i = 0, 2000 and
            // 4000, sending 2000, 2000 and 500 ids.
            for (int i = 0; i < ids.Count; i += 2000)
            {
                var lista = ids.Skip(i).Take(2000).ToList();

                foreach (var ibscbs in repositorio.IbsCbs.ListaIbsCbs("Item de NFe", lista))
                {
                    // Records are keyed by IdOrigem. If two records share an IdOrigem, the one
                    // returned later overwrites the earlier.
                    dict[ibscbs.IdOrigem] = ibscbs;
                }
            }

            foreach (var nota in notas)
            {
                foreach (var item in nota.Itens)
                {
                    // Items with no fetched record get null, which replaces any IbsCbs the item
                    // held before.
                    item.IbsCbs = dict.ContainsKey(item.Id) ? dict[item.Id] : null;

                    if (item.IbsCbs != null)
                    {
                        // Only records that were found and attached receive the repository
                        // reference.
                        item.IbsCbs.Repositorio = repositorio;
                    }
                }
            }

        }
        private void salvaNota(NotaFiscalDeSaidaBO nota)
        {
            // An Id of 0 marks a note that has no row yet. Any other value must match an existing
            // row or the method throws.
            if (nota.Id == 0)
            {
                var entity = new NotaFiscalDeSaidaEntity();

                adapta(nota, entity);

                // The header links only entity changes back to the BO. The child collections below
                // also forward BO changes to the entity.
                entity.PropertyChanged += nota.EntityChanged;

                Db.GetTable<NotaFiscalDeSaidaEntity>().InsertOnSubmit(entity);
            }
            else
            {
                // Looks up the stored row by id. If nothing matches, FirstOrDefault yields null
                // and the next check throws.
                var entity = Db.GetTable<NotaFiscalDeSaidaEntity>().Cast<NotaFiscalDeSaidaEntity>().Where(n => n.Id == nota.Id).FirstOrDefault();

                if (entity == null)
                    throw new Exception("Nota fiscal não encontrada!");

                adapta(nota, entity);

                entity.PropertyChanged += nota.EntityChanged;
            }
        }
        private void salvaItens(NotaFiscalDeSaidaBO nota)
        {
            // Loads this note's existing item rows keyed by id. Each matched item is removed from
            // the dictionary, so only rows whose item is no longer in nota.Itens remain for
            // deletion at the end.
            var entidadesJaMapeadas = Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>().Where(i => i.IdNota == nota.Id).ToDictionary(i => i.Id);

            foreach (var item in nota.Itens)
            {
                if (item.Id == 0)
                {
                    var entity = new ItemDeNotaFiscalDeSaidaEntity();

                    adapta(item, entity);

                    entity.PropertyChanged += item.EntityChanged;
                    // Links both ways: BO changes reach the entity through BOChanged, and entity
                    // changes reach the BO through EntityChanged.
                    item.PropertyChanged += entity.BOChanged;

                    Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>().InsertOnSubmit(entity);
                }
                else
                {
                    ItemDeNotaFiscalDeSaidaEntity entity = entidadesJaMapeadas.ContainsKey(item.Id) ? entidadesJaMapeadas[item.Id] : null;

                    if (entity == null)
                        throw new Exception("Item de nota fiscal não encontrado!");

                    // Removing the matched row keeps it from being deleted at the end. It also
                    // means an item id that appears twice in nota.Itens is not found the second
                    // time, and the method throws.
                    entidadesJaMapeadas.Remove(item.Id);

                    adapta(item, entity);

                    entity.PropertyChanged += item.EntityChanged;
                    item.PropertyChanged += entity.BOChanged;
                }
            }

            // Rows still in the dictionary have no matching item in the note, so they are queued
            // for deletion.
            if (entidadesJaMapeadas.Values.Any())
            {
                Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>().DeleteAllOnSubmit(entidadesJaMapeadas.Values);
            }
        }
        private void salvaIbsCbs(NotaFiscalDeSaidaBO nota)
        {
            //os itens precisa ser salvos antes por causa do id
            foreach (var item in nota.Itens)
            {
                // A null IbsCbs removes the stored record for this item under the "Item de NFe"
                // origin. A non-null one is saved as it stands, so item.Id must already be set.
                if (item.IbsCbs == null)
                {
                    repositorio.IbsCbs.ExcluiIbsCbs("Item de NFe", item.Id);
                }
                else
                {
                    repositorio.IbsCbs.SalvaIbsCbs(item.IbsCbs);
                }
            }

        }
        private void salvaLavourasDeOrigem(NotaFiscalDeSaidaBO nota)
        {
            var itens = Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>();
            var lavouras = Db.GetTable<LavouraDeOrigemDeNotaFiscalDeSaidaEntity>();
            // Lavoura rows are not keyed by note directly. Joining them to the item table on
            // IdItemDeNota and filtering by the items' IdNota collects every lavoura under this
            // note's items.
            var entidadesJaMapeadas = itens.Join(lavouras, i => i.Id, l => l.IdItemDeNota, (i, l) => new { i, l }).Where(h => h.i.IdNota == nota.Id).Select(h => h.l).ToDictionary(e => e.Id);

            foreach (var item in nota.Itens)
            {
                foreach (var lavoura in item.LavourasDeOrigem)
                {
                    // New lavouras are inserted and existing ones are updated, with the same
                    // match-remove-delete rule used for items, applied across all items of the
                    // note.
                    if (lavoura.Id == 0)
                    {
                        var entity = new LavouraDeOrigemDeNotaFiscalDeSaidaEntity();

                        adapta(lavoura, entity);

                        entity.PropertyChanged += lavoura.EntityChanged;
                        lavoura.PropertyChanged += entity.BOChanged;

                        Db.GetTable<LavouraDeOrigemDeNotaFiscalDeSaidaEntity>().InsertOnSubmit(entity);
                    }
                    else
                    {
                        LavouraDeOrigemDeNotaFiscalDeSaidaEntity entity = entidadesJaMapeadas.ContainsKey(lavoura.Id) ? entidadesJaMapeadas[lavoura.Id] : null;

                        if (entity == null)
                            throw new Exception("Lavoura de origem não encontrada!");

                        // Taking the lavoura out of the dictionary keeps it from deletion. A
                        // repeated lavoura id in the note throws on its second lookup.
                        entidadesJaMapeadas.Remove(lavoura.Id);

                        adapta(lavoura, entity);

                        entity.PropertyChanged += lavoura.EntityChanged;
                        lavoura.PropertyChanged += entity.BOChanged;
                    }
                }
            }

            if (entidadesJaMapeadas.Values.Any())
            {
                Db.GetTable<LavouraDeOrigemDeNotaFiscalDeSaidaEntity>().DeleteAllOnSubmit(entidadesJaMapeadas.Values);
            }
        }
        private void salvaApropriacoesAContratos(NotaFiscalDeSaidaBO nota)
        {
            var itens = Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>();
            var apropriacoesAContratos = Db.GetTable<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>();
            // Uses the same join as for lavouras: appropriation rows reach the note only through
            // their item's IdNota.
            var entidadesJaMapeadas = itens.Join(apropriacoesAContratos, i => i.Id, a => a.IdItemDeNota, (i, a) => new { i, a }).Where(h => h.i.IdNota == nota.Id).Select(h => h.a).ToDictionary(e => e.Id);

            foreach (var item in nota.Itens)
            {
                foreach (var apropriacao in item.ApropriacoesAContratos)
                {
                    if (apropriacao.Id == 0)
                    {
                        var entity = new ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity();

                        adapta(apropriacao, entity);

                        entity.PropertyChanged += apropriacao.EntityChanged;
                        apropriacao.PropertyChanged += entity.BOChanged;

                        Db.GetTable<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>().InsertOnSubmit(entity);
                    }
                    else
                    {
                        ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity entity = entidadesJaMapeadas.ContainsKey(apropriacao.Id) ? entidadesJaMapeadas[apropriacao.Id] : null;

                        if (entity == null)
                            throw new Exception("Rateio do item de nota fiscal entre contratos de venda não encontrado!");

                        // The matched appropriation is taken out of the dictionary so only
                        // appropriations missing from the note are deleted.
                        entidadesJaMapeadas.Remove(apropriacao.Id);

                        adapta(apropriacao, entity);

                        entity.PropertyChanged += apropriacao.EntityChanged;
                        apropriacao.PropertyChanged += entity.BOChanged;
                    }
                }
            }

            if (entidadesJaMapeadas.Values.Any())
            {
                Db.GetTable<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>().DeleteAllOnSubmit(entidadesJaMapeadas.Values);
            }
        }
        private void salvaDuplicatas(NotaFiscalDeSaidaBO nota)
        {
            // Duplicatas are stored as ContaAReceber rows tagged with Origem "NF Saída" and
            // IdOrigem equal to the note id. Each duplicata is matched by IdContaAReceber rather
            // than by an Id of its own.
            var entidadesJaMapeadas = Db.GetTable<ContaAReceber>().Where(c => c.Origem == "NF Saída" && c.IdOrigem == nota.Id).ToDictionary(i => i.Id);

            foreach (var duplicata in nota.Duplicatas)
            {
                if (duplicata.IdContaAReceber == 0)
                {
                    var entity = new ContaAReceber();

                    // This adapta overload also receives the note, so the receivable is filled
                    // from both the note and the duplicata.
                    adapta(nota, duplicata, entity);

                    entity.PropertyChanged += duplicata.ContaAReceberChanged;
                    // New receivables subscribe to the note's PropertyChanged through
                    // OrigemChanged. Existing receivables in the update branch get no handler
                    // wiring here.
                    nota.PropertyChanged += entity.OrigemChanged;

                    Db.GetTable<ContaAReceber>().InsertOnSubmit(entity);
                }
                else
                {
                    ContaAReceber entity = entidadesJaMapeadas.ContainsKey(duplicata.IdContaAReceber) ? entidadesJaMapeadas[duplicata.IdContaAReceber] : null;

                    if (entity == null)
                        throw new Exception($"Conta a receber {duplicata.IdContaAReceber} não encontrada!");

                    entidadesJaMapeadas.Remove(duplicata.IdContaAReceber);

                    adapta(nota, duplicata, entity);
                }
            }

            if (entidadesJaMapeadas.Values.Any())
            {
                // Receivables with no matching duplicata are deleted. Before that, their ids are
                // passed to ExcluiDependenciasDeMoedaEstrangeira under the "Conta a Receber" and
                // "Variação cambial de conta a receber" labels.
                ExcluiDependenciasDeMoedaEstrangeira("Conta a Receber", "Variação cambial de conta a receber", entidadesJaMapeadas.Keys);
                Db.GetTable<ContaAReceber>().DeleteAllOnSubmit(entidadesJaMapeadas.Values);
            }
        }
        private void salvaVolumes(NotaFiscalDeSaidaBO nota)
        {
            // Volumes follow the item pattern: rows are keyed by id for this note's IdNota, BOs
            // with Id 0 are inserted, matched rows are updated and unmatched rows are deleted.
            var entidadesJaMapeadas = Db.GetTable<VolumeDeNotaFiscalDeSaidaEntity>().Where(v => v.IdNota == nota.Id).ToDictionary(i => i.Id);

            foreach (var item in nota.Volumes)
            {
                if (item.Id == 0)
                {
                    var entity = new VolumeDeNotaFiscalDeSaidaEntity();

                    adapta(item, entity);

                    entity.PropertyChanged += item.EntityChanged;
                    item.PropertyChanged += entity.BOChanged;

                    Db.GetTable<VolumeDeNotaFiscalDeSaidaEntity>().InsertOnSubmit(entity);
                }
                else
                {
                    VolumeDeNotaFiscalDeSaidaEntity entity = entidadesJaMapeadas.ContainsKey(item.Id) ? entidadesJaMapeadas[item.Id] : null;

                    if (entity == null)
                        throw new Exception("Volume de nota fiscal não encontrado!");

                    // Removing the matched volume keeps it out of the final deletion. A duplicated
                    // volume id throws on its second lookup.
                    entidadesJaMapeadas.Remove(item.Id);

                    adapta(item, entity);

                    entity.PropertyChanged += item.EntityChanged;
                    item.PropertyChanged += entity.BOChanged;
                }
            }

            if (entidadesJaMapeadas.Values.Any())
            {
                Db.GetTable<VolumeDeNotaFiscalDeSaidaEntity>().DeleteAllOnSubmit(entidadesJaMapeadas.Values);
            }
        }
    }
}
