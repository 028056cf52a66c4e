/*
 * Reads the active maintenance rules and the agenda generated from each rule, and saves agenda
 * entries in bulk. Each entry follows the insert-or-update pattern: Id 0 queues a new row and any
 * other id loads the stored row. Both are filled by adapta and subscribed to the business object's
 * change handler. Nothing is written until the context submits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Frota;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The fleet's maintenance agenda and the plan it is generated from.
    /// </summary>
    public class ManutencaoAgendadaRepository : RepositoryBase, IManutencaoAgendadaRepository
    {
        public int ConsultaUltimoId()
        {
            // Casting to int? lets Max return null on an empty table, which becomes 0.
            return Db.GetTable<ManutencaoAgendadaEntity>().Select(m => (int?)m.Id).Max() ?? 0;
        }

        public List<RegraDeManutencaoBO> ListaRegrasAtivas()
        {
            // Only active rules, ordered by Id.
            return Db.GetTable<RegraDeManutencaoEntity>()
                     .Where(r => r.Ativa)
                     .OrderBy(r => r.Id)
                     .Select(regra => new RegraDeManutencaoBO
                     {
                         Id = regra.Id,
                         TimeStamp = regra.TimeStamp,
                         IdItemDeImobilizado = regra.IdItemDeImobilizado,
                         Descricao = regra.Descricao,
                         IntervaloEmDias = regra.IntervaloEmDias,
                         DataInicial = regra.DataInicial,
                         Ativa = regra.Ativa
                     })
                     .ToList();
        }

        public List<ManutencaoAgendadaBO> ListaManutencoesDaRegra(int idRegraDeManutencao)
        {
            // Every entry of the rule, done or not, ordered by Id.
            return Db.GetTable<ManutencaoAgendadaEntity>()
                     .Where(m => m.IdRegraDeManutencao == idRegraDeManutencao)
                     .OrderBy(m => m.Id)
                     .Select(manutencao => new ManutencaoAgendadaBO
                     {
                         Id = manutencao.Id,
                         TimeStamp = manutencao.TimeStamp,
                         IdRegraDeManutencao = manutencao.IdRegraDeManutencao,
                         IdItemDeImobilizado = manutencao.IdItemDeImobilizado,
                         Descricao = manutencao.Descricao,
                         DataPrevista = manutencao.DataPrevista,
                         DataRealizada = manutencao.DataRealizada
                     })
                     .ToList();
        }

        public void SalvaManutencoes(IEnumerable<ManutencaoAgendadaBO> manutencoes)
        {
            var tabela = Db.GetTable<ManutencaoAgendadaEntity>();
            // Entries are handled in order; a missing id throws at that entry, after the earlier
            // entries have been queued.
            foreach (var manutencao in manutencoes)
            {
                if (manutencao.Id == 0)
                {
                    var nova = new ManutencaoAgendadaEntity();
                    adapta(manutencao, nova);
                    nova.PropertyChanged += manutencao.EntityChanged;
                    tabela.InsertOnSubmit(nova);
                    continue;
                }
                var entity = tabela.Cast<ManutencaoAgendadaEntity>().Where(m => m.Id == manutencao.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception("Manutenção agendada não encontrada!");
                }
                adapta(manutencao, entity);
                entity.PropertyChanged += manutencao.EntityChanged;
            }
        }

        /// <summary>
        /// Copies every field except Id, so the key of a stored entry never changes.
        /// </summary>
        private void adapta(ManutencaoAgendadaBO bo, ManutencaoAgendadaEntity entity)
        {
            entity.IdRegraDeManutencao = bo.IdRegraDeManutencao;
            entity.IdItemDeImobilizado = bo.IdItemDeImobilizado;
            entity.Descricao = bo.Descricao;
            entity.DataPrevista = bo.DataPrevista;
            entity.DataRealizada = bo.DataRealizada;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
