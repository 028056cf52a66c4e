/*
 * Records which interface elements each profile may use. Lookups read an in-memory pool per
 * profile when CriaPool has filled one, and otherwise read the table. IncluiPermissoes replaces
 * the whole table and also stores a versioned copy of each row that carries a version;
 * RevertePermissoes drops the newest version's copies and restores the version before it. Both
 * writes empty the pool, so later lookups read the table until CriaPool runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class PermissaoPorFuncionalidadeRepository : RepositoryBase, IPermissaoPorFuncionalidadeRepository
    {
        /// <summary>
        /// Permissions of the profiles CriaPool has run for, by profile; once a profile is in the
        /// pool it is the only source for that profile.
        /// </summary>
        private readonly Dictionary<int, List<PermissaoPorFuncionalidadeBO>> pool = new Dictionary<int, List<PermissaoPorFuncionalidadeBO>>();

        private IQueryable<PermissaoPorFuncionalidadeBO> QueryPermissoes
        {
            get
            {
                return from permissao in Db.GetTable<PermissaoPorFuncionalidadeEntity>()
                       select new PermissaoPorFuncionalidadeBO
                       {
                           Id = permissao.Id,
                           IdPerfil = permissao.IdPerfil,
                           IdElementoDeInterface = permissao.IdElementoDeInterface,
                           TimeStamp = permissao.TimeStamp
                       };
            }
        }

        public void CriaPool(int idPerfil)
        {
            // This replaces any earlier pool entry for the profile. A profile with no permissions
            // gets an empty list, so lookups for it return null or an empty list without touching
            // the table.
            pool[idPerfil] = QueryPermissoes.Where(p => p.IdPerfil == idPerfil).ToList();
        }

        public PermissaoPorFuncionalidadeBO ConsultaPermissao(int idPerfil, int idElementoDeInterface)
        {
            if (pool.TryGetValue(idPerfil, out var permissoes))
                return permissoes.FirstOrDefault(p => p.IdElementoDeInterface == idElementoDeInterface);
            return QueryPermissoes.Where(p => p.IdPerfil == idPerfil && p.IdElementoDeInterface == idElementoDeInterface).FirstOrDefault();
        }

        public List<PermissaoPorFuncionalidadeBO> ListaPermissoes(int idPerfil, List<int> idsElementosDeInterface)
        {
            if (pool.TryGetValue(idPerfil, out var permissoes))
                return permissoes.Where(p => idsElementosDeInterface.Contains(p.IdElementoDeInterface)).ToList();
            return QueryPermissoes.Where(p => p.IdPerfil == idPerfil && idsElementosDeInterface.Contains(p.IdElementoDeInterface)).ToList();
        }

        public void IncluiPermissoes(List<PermissaoPorFuncionalidadeBO> permissoes)
        {
            var tabela = Db.GetTable<PermissaoPorFuncionalidadeEntity>();
            // Every profile's rows are deleted, not only those of the profiles in the list, so
            // after submission the table holds exactly the given list.
            tabela.DeleteAllOnSubmit(tabela.Cast<PermissaoPorFuncionalidadeEntity>().ToList());
            foreach (var permissao in permissoes)
            {
                var entity = new PermissaoPorFuncionalidadeEntity { IdPerfil = permissao.IdPerfil, IdElementoDeInterface = permissao.IdElementoDeInterface, IdVersao = permissao.IdVersao };
                entity.PropertyChanged += permissao.EntityChanged;
                tabela.InsertOnSubmit(entity);
                // Only permissions with a version number also get a copy in the version table, and
                // RevertePermissoes restores from those copies.
                if (permissao.IdVersao.HasValue)
                    Db.GetTable<PermissaoPorFuncionalidadeDeVersaoEntity>().InsertOnSubmit(new PermissaoPorFuncionalidadeDeVersaoEntity { IdVersao = permissao.IdVersao.Value, IdPerfil = permissao.IdPerfil, IdElementoDeInterface = permissao.IdElementoDeInterface });
            }
            pool.Clear();
        }

        public List<PermissaoPorFuncionalidadeBO> RevertePermissoes()
        {
            var copias = Db.GetTable<PermissaoPorFuncionalidadeDeVersaoEntity>();
            // These are the two highest distinct version numbers, and fewer than two throws. With
            // versions 1, 2 and 3 stored, versoes is [3, 2], the copies of version 3 are deleted
            // and those of version 2 are restored.
            var versoes = copias.Select(c => c.IdVersao).Distinct().OrderByDescending(v => v).Take(2).ToList();
            if (versoes.Count < 2)
                throw new Exception("Não há versão anterior das permissões por funcionalidade!");
            copias.DeleteAllOnSubmit(copias.Where(c => c.IdVersao == versoes[0]).ToList());
            // The deletions are only queued, so this still reads the previous version's stored
            // copies; the restored BOs carry no Id.
            var anteriores = copias.Where(c => c.IdVersao == versoes[1]).ToList()
                .Select(c => new PermissaoPorFuncionalidadeBO { IdPerfil = c.IdPerfil, IdElementoDeInterface = c.IdElementoDeInterface, IdVersao = c.IdVersao }).ToList();
            var tabela = Db.GetTable<PermissaoPorFuncionalidadeEntity>();
            tabela.DeleteAllOnSubmit(tabela.Cast<PermissaoPorFuncionalidadeEntity>().ToList());
            // The restored rows keep their IdVersao, so the main table again matches the previous
            // version's copies.
            tabela.InsertAllOnSubmit(anteriores.Select(p => new PermissaoPorFuncionalidadeEntity { IdPerfil = p.IdPerfil, IdElementoDeInterface = p.IdElementoDeInterface, IdVersao = p.IdVersao }));
            pool.Clear();
            return anteriores;
        }
    }
}
