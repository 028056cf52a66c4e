/*
 * Reads, saves and deletes rural properties. Salva inserts when the object has no Id and otherwise
 * updates the stored row; in both cases it subscribes the object to the entity's changes. Exclui
 * refuses to delete a property that accounting entries or invoice items still refer to. CriaPool
 * loads every property into a dictionary keyed by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.entity;
using Domain.Imobilizado;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class ImovelRuralRepository : RepositoryBase, IImovelRuralRepository
    {
        /// <summary>
        /// Every rural property by id, once CriaPool has run; kept for the life of the repository.
        /// </summary>
        private Dictionary<int, ImovelRuralBO> pool;

        public void CriaPool()
        {
            // All rows are read in one query and keyed by Id.
            pool = (from imovel in Db.GetTable<ImovelRuralEntity>()
                    select new ImovelRuralBO
                    {
                        Id = imovel.Id,
                        Nome = imovel.Nome,
                        IdEmpresa = imovel.IdEmpresa,
                        Ativo = imovel.Ativo,
                        TimeStamp = imovel.TimeStamp
                    }).ToDictionary(i => i.Id);
        }

        public ImovelRuralBO Consulta(int idImovel)
        {
            // Reads the database on each call; an unknown id gives null.
            return (from imovel in Db.GetTable<ImovelRuralEntity>().Cast<ImovelRuralEntity>()
                    where imovel.Id == idImovel
                    select new ImovelRuralBO
                    {
                        Id = imovel.Id,
                        Nome = imovel.Nome,
                        IdEmpresa = imovel.IdEmpresa,
                        Ativo = imovel.Ativo,
                        TimeStamp = imovel.TimeStamp
                    }).FirstOrDefault();
        }

        public void Salva(ImovelRuralBO imovel)
        {
            var tabela = Db.GetTable<ImovelRuralEntity>();
            ImovelRuralEntity entity;
            if (imovel.Id == 0)
            {
                entity = new ImovelRuralEntity();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                // A nonzero Id without a stored row stops the save with this error.
                entity = tabela.Cast<ImovelRuralEntity>().Where(i => i.Id == imovel.Id).FirstOrDefault()
                         ?? throw new Exception("Imóvel rural não encontrado!");
            }
            // The fields are set after InsertOnSubmit, but the queued entity is the same object,
            // so the insert carries them.
            entity.Nome = imovel.Nome;
            entity.IdEmpresa = imovel.IdEmpresa;
            entity.Ativo = imovel.Ativo;
            Copia(imovel.TimeStamp, entity.TimeStamp);
            entity.PropertyChanged += imovel.EntityChanged;
        }

        public void Exclui(int idImovel)
        {
            var entity = Db.GetTable<ImovelRuralEntity>().Cast<ImovelRuralEntity>().Where(i => i.Id == idImovel).FirstOrDefault()
                         ?? throw new Exception("Imóvel rural não encontrado!");
            // Accounting entries, IRPF entry items and outgoing invoice items are checked. Any
            // reference to the property blocks the deletion, and the message names the property.
            if (Db.GetTable<PartidaContabil>().Any(p => p.IdImovelRural == idImovel)
                || Db.GetTable<PartidaDeLancamentoIRPFEntity>().Any(p => p.IdImovelRural == idImovel)
                || Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>().Any(i => i.IdImovelRural == idImovel))
                throw new Exception(string.Format("O imóvel {0} possui lançamentos e não pode ser excluído!", entity.Nome));
            Db.GetTable<ImovelRuralEntity>().DeleteOnSubmit(entity);
        }
    }
}
