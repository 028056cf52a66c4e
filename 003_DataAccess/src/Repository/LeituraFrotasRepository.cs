/*
 * Records each read run with its counts, and stores the purchases a run could not handle as
 * exceptions. These can later be listed and marked resolved. Inserts and the resolve flag are only
 * queued on the context and take effect when it submits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Integracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The read runs of the DORNEVO purchases and the purchases they could not account.
    /// </summary>
    public class LeituraFrotasRepository : RepositoryBase, ILeituraFrotasRepository
    {
        public DateTime? DataDaUltimaLeitura()
        {
            // Casting to DateTime? makes Max return null on an empty table instead of throwing, so
            // before the first run the result is null.
            return Db.GetTable<LeituraFrotasEntity>().Max(l => (DateTime?)l.DataEHora);
        }

        public void SalvaLeitura(LeituraFrotasBO leitura)
        {
            var entity = new LeituraFrotasEntity
            {
                DataEHora = leitura.DataEHora,
                QuantidadeDeCompras = leitura.QuantidadeDeCompras,
                QuantidadeDeFalhas = leitura.QuantidadeDeFalhas
            };
            entity.PropertyChanged += leitura.EntityChanged;
            Db.GetTable<LeituraFrotasEntity>().InsertOnSubmit(entity);
        }

        public void SalvaExcecao(ExcecaoFrotasBO excecao)
        {
            // Resolvida is taken from the business object, so an exception may be stored already
            // resolved.
            var entity = new ExcecaoFrotasEntity
            {
                IdCompra = excecao.IdCompra,
                Data = excecao.Data,
                Documento = excecao.Documento,
                Fornecedor = excecao.Fornecedor,
                Categoria = excecao.Categoria,
                Valor = excecao.Valor,
                Motivo = excecao.Motivo,
                Resolvida = excecao.Resolvida
            };
            entity.PropertyChanged += excecao.EntityChanged;
            Db.GetTable<ExcecaoFrotasEntity>().InsertOnSubmit(entity);
        }

        public List<ExcecaoFrotasBO> ListaExcecoes(IEnumerable<int> idsExcecoes)
        {
            // Only unresolved exceptions among the given ids come back, ordered by Id; resolved or
            // absent ids are dropped without error. Resolvida is not filled in on the results,
            // which are all unresolved.
            var ids = idsExcecoes.ToList();
            return Db.GetTable<ExcecaoFrotasEntity>().Cast<ExcecaoFrotasEntity>()
                     .Where(e => ids.Contains(e.Id) && !e.Resolvida)
                     .OrderBy(e => e.Id)
                     .Select(e => new ExcecaoFrotasBO
                     {
                         Id = e.Id,
                         TimeStamp = e.TimeStamp,
                         IdCompra = e.IdCompra,
                         Data = e.Data,
                         Documento = e.Documento,
                         Fornecedor = e.Fornecedor,
                         Categoria = e.Categoria,
                         Valor = e.Valor,
                         Motivo = e.Motivo
                     }).ToList();
        }

        public void ResolveExcecao(int idExcecao)
        {
            // First throws when no exception has this id; the flag change is tracked by the
            // context and written at submit.
            Db.GetTable<ExcecaoFrotasEntity>().Cast<ExcecaoFrotasEntity>().Where(e => e.Id == idExcecao).First().Resolvida = true;
        }
    }
}
