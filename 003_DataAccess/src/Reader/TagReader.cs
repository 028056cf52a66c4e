/*
 * Exposes tags, tag values and tag associations as queries projected into DTOs. The read methods
 * build on these queries. ListaTagsProxy returns only id and name, sorted by name. ListaTags loads
 * every tag and attaches its values and associations, using three queries in all. ConsultaTag does
 * the same for one tag, with per-tag filtered queries.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.Proxy;

namespace DataAccess.Reader
{
    public class TagReader : BasicReader
    {
        /// <summary>
        /// This query has no ordering, so callers that need an order must apply one.
        /// </summary>
        public IQueryable<TagDTO> QueryTags
        {
            get
            {
                return this.Db.GetTable<TagEntity>()
                    .Select(t => new TagDTO { Id = t.Id, Nome = t.Nome, TimeStamp = t.TimeStamp });
            }
        }

        public IQueryable<TagDTO.ValorDeTag> QueryValoresDeTags
        {
            get
            {
                return this.Db.GetTable<ValorDeTagEntity>()
                    .Select(v => new TagDTO.ValorDeTag { Id = v.Id, IdTag = v.IdTag, Valor = v.Valor });
            }
        }

        /// <summary>
        /// Sorted by tag and then by screen, an order that the read methods apply again.
        /// </summary>
        public IQueryable<TagDTO.Associacao> QueryAssociacoesDeTags
        {
            get
            {
                return this.Db.GetTable<AssociacaoDeTagEntity>()
                    .OrderBy(v => v.IdTag)
                    .ThenBy(v => v.Tela)
                    .Select(v => new TagDTO.Associacao
                    {
                        Id = v.Id,
                        IdTag = v.IdTag,
                        Obrigatorio = v.Obrigatorio,
                        Rotulo = v.Rotulo,
                        Tela = v.Tela
                    });
            }
        }

        public List<TagProxy> ListaTagsProxy()
        {
            return this.QueryTags.OrderBy(tag => tag.Nome)
                .Select(tag => new TagProxy
                {
                    Id = tag.Id,
                    Nome = tag.Nome
                }).ToList();
        }

        public List<TagDTO> ListaTags()
        {
            var listaTags = this.QueryTags.ToList();
            // Values are grouped by tag id in memory, keeping the value order within each group,
            // so each tag needs no query of its own.
            var listaValoresDeTags = this.QueryValoresDeTags.OrderBy(v => v.IdTag).ThenBy(v => v.Valor)
                .Select(v => new TagDTO.ValorDeTag { Id = v.Id, IdTag = v.IdTag, Valor = v.Valor }).ToLookup(v => v.IdTag);

            var listaAssociacoesDeTags = this.QueryAssociacoesDeTags.OrderBy(v => v.IdTag).ThenBy(v => v.Tela)
                .Select(v => new TagDTO.Associacao
                {
                    Id = v.Id,
                    IdTag = v.IdTag,
                    Obrigatorio = v.Obrigatorio,
                    Rotulo = v.Rotulo,
                    Tela = v.Tela
                }).ToLookup(v => v.IdTag);

            // A lookup returns an empty sequence for a missing key, so a tag with no values or
            // associations gets empty lists, not null.
            foreach (var tag in listaTags)
            {
                tag.Valores = listaValoresDeTags[tag.Id].ToList();
                tag.Associacoes = listaAssociacoesDeTags[tag.Id].ToList();
            }

            return listaTags;
        }

        public TagDTO ConsultaTag(int idTag)
        {
            // Returns null when no tag has this id, and then the values and associations are not
            // queried.
            var tag = this.QueryTags.FirstOrDefault(t => t.Id == idTag);

            if (tag == null)
            {
                return null;
            }

            // The filter limits this query to the one tag, and its values come back sorted by
            // Valor.
            var valoresDeTag = this.QueryValoresDeTags.Where(v => v.IdTag == idTag)
                .OrderBy(v => v.IdTag).ThenBy(v => v.Valor);
            tag.Valores = valoresDeTag.ToList();

            var associacoesDeTag = this.QueryAssociacoesDeTags.Where(a => a.IdTag == idTag).OrderBy(a => a.IdTag)
                .ThenBy(a => a.Tela);
            tag.Associacoes = associacoesDeTag.ToList();

            return tag;
        }
    }
}
