/*
 * Saves and deletes a tag together with its values and screen associations. Salva writes the tag
 * first, then syncs each child list against the rows already stored, matching by Id, and submits
 * all child changes in one batch. Exclui queues the children and the tag and submits them
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.DAO
{
    /// <summary>
    /// Tags with their values and screen associations, written at once on the current unit of
    /// work: the values and associations a saved tag no longer lists are deleted with it.
    /// </summary>
    public class TagDAO : GenericDAO<TagEntity>
    {
        public TagEntity Salva(TagDTO dto)
        {
            if (string.IsNullOrWhiteSpace(dto.Nome))
                throw new Exception("Informe o nome da tag.");
            // Get yields a blank tag (Id 0) for an unknown id, so Id 0 creates a tag and an
            // unmatched nonzero Id is rejected next.
            var tag = Get(dto.Id);
            if (dto.Id != 0 && tag.Id == 0)
                throw new Exception("Tag não encontrada.");
            tag.Nome = dto.Nome.Trim();
            // Submitted before the children, so a new tag has its generated Id to put in their
            // IdTag.
            if (Save(tag).HasErrors)
                throw new Exception("Erro ao salvar a tag.");

            var db = WorkingUnit.GetDb();
            var valores = db.GetTable<ValorDeTagEntity>().Where(v => v.IdTag == tag.Id).ToList();
            // A null list counts as empty, so every stored value is deleted.
            var novosValores = dto.Valores ?? new List<TagDTO.ValorDeTag>();
            db.GetTable<ValorDeTagEntity>().DeleteAllOnSubmit(valores.Where(v => !novosValores.Any(n => n.Id == v.Id)));
            foreach (var novo in novosValores)
            {
                // An entry with Id 0, or with an Id not among this tag's values, gets a new row.
                // For example, DTO ids {5, 0} against stored {5, 7}: 7 is deleted, 5 is updated
                // and one row is inserted.
                var valor = valores.FirstOrDefault(v => v.Id == novo.Id && novo.Id != 0);
                if (valor == null)
                    db.GetTable<ValorDeTagEntity>().InsertOnSubmit(valor = new ValorDeTagEntity { IdTag = tag.Id });
                valor.Valor = novo.Valor;
            }

            var associacoes = db.GetTable<AssociacaoDeTagEntity>().Where(a => a.IdTag == tag.Id).ToList();
            var novasAssociacoes = dto.Associacoes ?? new List<TagDTO.Associacao>();
            db.GetTable<AssociacaoDeTagEntity>().DeleteAllOnSubmit(associacoes.Where(a => !novasAssociacoes.Any(n => n.Id == a.Id)));
            foreach (var nova in novasAssociacoes)
            {
                var associacao = associacoes.FirstOrDefault(a => a.Id == nova.Id && nova.Id != 0);
                if (associacao == null)
                    db.GetTable<AssociacaoDeTagEntity>().InsertOnSubmit(associacao = new AssociacaoDeTagEntity { IdTag = tag.Id });
                associacao.Tela = nova.Tela;
                associacao.Rotulo = nova.Rotulo;
                associacao.Obrigatorio = nova.Obrigatorio;
            }
            // Deletes, inserts and updates of both lists go out in this one submit.
            db.SubmitChanges();
            return tag;
        }

        /// <summary>
        /// Deletes the tag with its values and associations.
        /// </summary>
        public void Exclui(int id)
        {
            var db = WorkingUnit.GetDb();
            var tag = Get(id);
            if (tag.Id == 0)
                throw new Exception("Tag não encontrada.");
            // Queued with the tag and sent in the single submit below.
            db.GetTable<ValorDeTagEntity>().DeleteAllOnSubmit(db.GetTable<ValorDeTagEntity>().Where(v => v.IdTag == id));
            db.GetTable<AssociacaoDeTagEntity>().DeleteAllOnSubmit(db.GetTable<AssociacaoDeTagEntity>().Where(a => a.IdTag == id));
            db.GetTable<TagEntity>().DeleteOnSubmit(tag);
            db.SubmitChanges();
        }
    }
}
