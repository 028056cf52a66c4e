/*
 * Reads and rewrites the variable crop costs of one accounting account and version. ListaCustos
 * maps every column of the matching rows into business objects in a single database query.
 * SalvaCustos reconciles the stored rows with a given list, queuing inserts, updates and deletes
 * that reach the database only on the context's next SubmitChanges. adapta copies the business
 * fields onto an entity for both the insert and the update path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.PlanejamentoAgricola;

namespace DataAccess.Repository
{
    public class CustoVariavelDeLavouraRepository : RepositoryBase, ICustoVariavelDeLavouraRepository
    {
        /// <summary>
        /// Both filters run in SQL; an account and version with no rows gives an empty list, not
        /// null.
        /// </summary>
        public List<CustoVariavelDeLavouraBO> ListaCustos(int idContaContabil, int idVersao)
        {
            return Db.GetTable<CustoVariavelDeLavouraEntity>()
                     .Where(c => c.IdContaContabil == idContaContabil && c.IdVersao == idVersao)
                     .Select(custo => new CustoVariavelDeLavouraBO()
                     {
                         AreaInformada = custo.AreaInformada,
                         CoeficienteDeUso = custo.CoeficienteDeUso,
                         CustoPorUnidadeDeArea = custo.CustoPorUnidadeDeArea,
                         CustoVariavelTotal = custo.CustoVariavelTotal,
                         Id = custo.Id,
                         IdContaContabil = custo.IdContaContabil,
                         IdItemDeEstoque = custo.IdItemDeEstoque,
                         IdLavoura = custo.IdLavoura,
                         IdServico = custo.IdServico,
                         IdVersao = custo.IdVersao,
                         NumeroDeAplicacoes = custo.NumeroDeAplicacoes,
                         PrecoDeCompra = custo.PrecoDeCompra,
                         TimeStamp = custo.TimeStamp
                     }).ToList();
        }

        /// <summary>
        /// The sheet of one account and version becomes the given rows: new rows are inserted,
        /// known rows updated, and the stored rows of that account and version left out of the
        /// list (cells cleared on the sheet) are deleted.
        /// </summary>
        public void SalvaCustos(int idContaContabil, int idVersao, List<CustoVariavelDeLavouraBO> custos)
        {
            var tabela = Db.GetTable<CustoVariavelDeLavouraEntity>();
            // Loaded once before the loop, so lookups and the final delete see only the rows
            // stored for this account and version; a non-zero Id from another account or version
            // is not found here and throws.
            var existentes = tabela.Cast<CustoVariavelDeLavouraEntity>().Where(c => c.IdContaContabil == idContaContabil && c.IdVersao == idVersao).ToList();
            // Ids of the rows the caller keeps. Example: stored ids 5, 6 and 7 with incoming ids
            // 0, 5 and 7 insert one row, update 5 and 7, and delete 6; an empty list deletes all
            // three.
            var idsMantidos = new HashSet<int>(custos.Where(c => c.Id != 0).Select(c => c.Id));
            foreach (var custo in custos)
            {
                if (custo.Id == 0)
                {
                    var novoCusto = new CustoVariavelDeLavouraEntity();
                    adapta(custo, novoCusto);
                    // After submit, the entity's changes, such as its generated Id, reach the
                    // business object through this handler.
                    novoCusto.PropertyChanged += custo.EntityChanged;
                    tabela.InsertOnSubmit(novoCusto);
                    continue;
                }
                var custoEntity = existentes.FirstOrDefault(c => c.Id == custo.Id);
                if (custoEntity == null)
                {
                    throw new Exception("Custo variável não encontrado!");
                }
                adapta(custo, custoEntity);
                custoEntity.PropertyChanged += custo.EntityChanged;
            }
            // New rows have Id 0 and were never in existentes, so only stored rows can be deleted
            // here.
            tabela.DeleteAllOnSubmit(existentes.Where(c => !idsMantidos.Contains(c.Id)).ToList());
        }

        /// <summary>
        /// Copies every field but Id, so the entity keeps its own key; the TimeStamps of both are
        /// passed to Copia.
        /// </summary>
        private void adapta(CustoVariavelDeLavouraBO bo, CustoVariavelDeLavouraEntity entity)
        {
            entity.AreaInformada = bo.AreaInformada;
            entity.CoeficienteDeUso = bo.CoeficienteDeUso;
            entity.CustoPorUnidadeDeArea = bo.CustoPorUnidadeDeArea;
            entity.CustoVariavelTotal = bo.CustoVariavelTotal;
            entity.IdContaContabil = bo.IdContaContabil;
            entity.IdItemDeEstoque = bo.IdItemDeEstoque;
            entity.IdLavoura = bo.IdLavoura;
            entity.IdServico = bo.IdServico;
            entity.IdVersao = bo.IdVersao;
            entity.NumeroDeAplicacoes = bo.NumeroDeAplicacoes;
            entity.PrecoDeCompra = bo.PrecoDeCompra;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
