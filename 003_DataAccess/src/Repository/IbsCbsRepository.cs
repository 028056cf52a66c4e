/*
 * Reads and writes IbsCbsEntity rows for code that works with IbsCbsBO objects. Each record is
 * addressed either by its Id or by the pair of Origem text and IdOrigem number that ties it to an
 * owning record. Reads go through QueryIbsCbs, a projection from entity to BO that the lookup
 * methods filter further. Writes go the other way through adapta, which copies BO fields onto a
 * new or already loaded entity. Inserts and deletes are only queued on tables obtained from Db,
 * and no method here submits them. After each save, the BO and its entity are linked by
 * PropertyChanged handlers in both directions.
 */
using DataAccess.Entity;
using Domain;
using Domain.interfaces;
using Domain.Vendas;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Repository
{
    /// <summary>
    /// Gets its Db context from RepositoryBase and keeps no state of its own, so every pending
    /// insert and delete lives in that shared context.
    /// </summary>
    public class IbsCbsRepository : RepositoryBase, IIbsCbsRepository
    {
        /// <summary>
        /// The result stays IQueryable, so filters added by callers are composed into the same
        /// query over the table instead of running on objects already loaded.
        /// </summary>
        public IQueryable<IbsCbsBO> QueryIbsCbs
        {
            get
            {
                return Db.GetTable<IbsCbsEntity>().Select(ibsCbs => new IbsCbsBO
                {
                    Id = ibsCbs.Id,
                    TimeStamp = ibsCbs.TimeStamp,
                    Origem = ibsCbs.Origem,
                    IdOrigem = ibsCbs.IdOrigem,
                    IdCST = ibsCbs.IdCST,
                    IdCClassTrib = ibsCbs.IdCClassTrib,
                    VBC = ibsCbs.VBC,
                    PIBSUF = ibsCbs.PIBSUF,
                    PDifIBSUF = ibsCbs.PDifIBSUF,
                    VDifIBSUF = ibsCbs.VDifIBSUF,
                    VDevTribIBSUF = ibsCbs.VDevTribIBSUF,
                    PRedAliqIBSUF = ibsCbs.PRedAliqIBSUF,
                    PAliqEfetIBSUF = ibsCbs.PAliqEfetIBSUF,
                    VIBSUF = ibsCbs.VIBSUF,
                    PIBSMun = ibsCbs.PIBSMun,
                    PDifIBSMun = ibsCbs.PDifIBSMun,
                    VDifIBSMun = ibsCbs.VDifIBSMun,
                    VDevTribIBSMun = ibsCbs.VDevTribIBSMun,
                    PRedAliqIBSMun = ibsCbs.PRedAliqIBSMun,
                    PAliqEfetIBSMun = ibsCbs.PAliqEfetIBSMun,
                    VIBSMun = ibsCbs.VIBSMun,
                    VIBS = ibsCbs.VIBS,
                    PCBS = ibsCbs.PCBS,
                    PDifCBS = ibsCbs.PDifCBS,
                    VDifCBS = ibsCbs.VDifCBS,
                    VDevTribCBS = ibsCbs.VDevTribCBS,
                    PRedAliqCBS = ibsCbs.PRedAliqCBS,
                    PAliqEfetCBS = ibsCbs.PAliqEfetCBS,
                    VCBS = ibsCbs.VCBS,
                    VBCCredPres = ibsCbs.VBCCredPres,
                    CCredPres = ibsCbs.CCredPres,
                    PCredPresIBS = ibsCbs.PCredPresIBS,
                    VCredPresIBS = ibsCbs.VCredPresIBS,
                    VCredPresCondSusIBS = ibsCbs.VCredPresCondSusIBS,
                    PCredPresCBS = ibsCbs.PCredPresCBS,
                    VCredPresCBS = ibsCbs.VCredPresCBS,
                    VCredPresCondSusCBS = ibsCbs.VCredPresCondSusCBS,
                    QBcMonofasia = ibsCbs.QBcMonofasia,
                    AliquotaAdRemIbs = ibsCbs.AliquotaAdRemIbs,
                    AliquotaAdRemCbs = ibsCbs.AliquotaAdRemCbs,
                    ValorIbsMonofasico = ibsCbs.ValorIbsMonofasico,
                    ValorCbsMonofasica = ibsCbs.ValorCbsMonofasica,
                    QBcMonofasiaRetencao = ibsCbs.QBcMonofasiaRetencao,
                    AliquotaAdRemIbsRetencao = ibsCbs.AliquotaAdRemIbsRetencao,
                    ValorIbsMonofasicoRetencao = ibsCbs.ValorIbsMonofasicoRetencao,
                    AliquotaAdRemCbsRetencao = ibsCbs.AliquotaAdRemCbsRetencao,
                    ValorCbsMonofasicaRetencao = ibsCbs.ValorCbsMonofasicaRetencao,
                    QBcMonofasiaRetida = ibsCbs.QBcMonofasiaRetida,
                    AliquotaAdRemIbsRetida = ibsCbs.AliquotaAdRemIbsRetida,
                    ValorIbsMonofasicoRetido = ibsCbs.ValorIbsMonofasicoRetido,
                    AliquotaAdRemCbsRetida = ibsCbs.AliquotaAdRemCbsRetida,
                    ValorCbsMonofasicaRetida = ibsCbs.ValorCbsMonofasicaRetida,
                    PercDiferimentoIbsMonofasia = ibsCbs.PercDiferimentoIbsMonofasia,
                    ValorIbsMonofasicoDiferido = ibsCbs.ValorIbsMonofasicoDiferido,
                    PercDiferimentoCbsMonofasia = ibsCbs.PercDiferimentoCbsMonofasia,
                    ValorCbsMonofasicaDiferida = ibsCbs.ValorCbsMonofasicaDiferida,
                    ValorTotalIbsMonofasicoItem = ibsCbs.ValorTotalIbsMonofasicoItem,
                    ValorTotalCbsMonofasicaItem = ibsCbs.ValorTotalCbsMonofasicaItem,
                    VIBSTransfCred = ibsCbs.VIBSTransfCred,
                    VCBSTransfCred = ibsCbs.VCBSTransfCred,
                    CompetApurCredPresIBSZFM = ibsCbs.CompetApurCredPresIBSZFM,
                    TpCredPresIBSZFM = ibsCbs.TpCredPresIBSZFM,
                    VCredPresIBSZFM = ibsCbs.VCredPresIBSZFM,
                    IdCSTReg = ibsCbs.IdCSTReg,
                    IdCClassTribReg = ibsCbs.IdCClassTribReg,
                    PAliqEfetRegIBSUF = ibsCbs.PAliqEfetRegIBSUF,
                    VTribRegIBSUF = ibsCbs.VTribRegIBSUF,
                    PAliqEfetRegIBSMun = ibsCbs.PAliqEfetRegIBSMun,
                    VTribRegIBSMun = ibsCbs.VTribRegIBSMun,
                    PAliqEfetRegCBS = ibsCbs.PAliqEfetRegCBS,
                    VTribRegCBS = ibsCbs.VTribRegCBS
                });
            }
        }

        public IbsCbsBO ConsultaIbsCbs(int idIbsCbs)
        {
            // Looks up by the primary Id and returns null when no row has that Id.
            return QueryIbsCbs.FirstOrDefault(i => i.Id == idIbsCbs);
        }

        public IbsCbsBO ConsultaIbsCbs(string origem, int idOrigem)
        {
            // Returns the record for one owner, identified by Origem and IdOrigem together, or
            // null. If several rows share the pair, whichever the query yields first is returned.
            return QueryIbsCbs.Where(i => i.Origem == origem && i.IdOrigem == idOrigem).FirstOrDefault();
        }

        public List<IbsCbsBO> ListaIbsCbs(string origem, IEnumerable<int> idsOrigens)
        {
            // Both conditions must hold, so ids stored under a different Origem are ignored; an
            // empty idsOrigens matches nothing and yields an empty list.
            return QueryIbsCbs.Where(i => i.Origem == origem && idsOrigens.Contains(i.IdOrigem)).ToList();
        }

        public void SalvaIbsCbs(IbsCbsBO ibsCbs)
        {
            // The upsert matches on Origem and IdOrigem, not on Id, so a BO that carries an Id but
            // a pair with no stored row is inserted as a new row.
            var entity = Db.GetTable<IbsCbsEntity>().FirstOrDefault(e => e.Origem == ibsCbs.Origem && e.IdOrigem == ibsCbs.IdOrigem);
            if (entity == null)
            {
                entity = new IbsCbsEntity();
                // The new entity is filled before the handlers are attached, so the copying in
                // adapta makes no EntityChanged calls back into the BO.
                adapta(ibsCbs, entity);

                // From here on, changes on either object are pushed to the other: entity changes
                // reach the BO through EntityChanged, and BO changes reach the entity through
                // BOChanged.
                entity.PropertyChanged += ibsCbs.EntityChanged;
                ibsCbs.PropertyChanged += entity.BOChanged;
                // This only queues the row; it is written when the pending changes in Db are
                // submitted.
                Db.GetTable<IbsCbsEntity>().InsertOnSubmit(entity);
            }
            else
            {
                // For an existing row, its fields are overwritten in place and no insert is
                // queued.
                adapta(ibsCbs, entity);

                entity.PropertyChanged += ibsCbs.EntityChanged;
                ibsCbs.PropertyChanged += entity.BOChanged;
            }
        }

        public void SalvaIbsCbs(string origem, IEnumerable<IbsCbsBO> listaIbsCbs)
        {
            // The sequence is materialised once because it is read twice, by criaDicionario and by
            // the loop, and a lazy source could otherwise be re-run or yield different items.
            var lista = listaIbsCbs.ToList();

            // Loads all matching stored rows for this origem in one query before the loop, instead
            // of doing one lookup per item.
            var existentes = criaDicionario();

            foreach (IbsCbsBO ibsCbs in lista)
            {
                // Matching uses only IdOrigem because the dictionary was already filtered by the
                // origem argument; each BO's own Origem is then written by adapta. Example: for
                // items with IdOrigem 5, 0 and 5 where a row exists for 5, both items with 5 are
                // copied onto that one entity and the later one's values win, while the item with
                // 0 gets a new entity.
                var entity = existentes.ContainsKey(ibsCbs.IdOrigem) ? existentes[ibsCbs.IdOrigem] : null;
                if (entity == null)
                {
                    entity = new IbsCbsEntity();
                    // The entity is queued before adapta fills it, but the same object is filled
                    // before any submit, so the values written are the same.
                    Db.GetTable<IbsCbsEntity>().InsertOnSubmit(entity);
                }

                adapta(ibsCbs, entity);

                entity.PropertyChanged += ibsCbs.EntityChanged;
                ibsCbs.PropertyChanged += entity.BOChanged;
            }

            Dictionary<int, IbsCbsEntity> criaDicionario()
            {
                // Ids of zero or below are left out, so those items never match a stored row and
                // always get a new entity. When no id remains, the store is not queried at all.
                var idsOrigens = lista.Where(i => i.IdOrigem > 0).Select(i => i.IdOrigem).Distinct().ToList();
                if (!idsOrigens.Any())
                {
                    return new Dictionary<int, IbsCbsEntity>();
                }

                // ToDictionary throws ArgumentException if two stored rows share an IdOrigem under
                // this origem, so the code relies on that pair being unique.
                return Db.GetTable<IbsCbsEntity>().Where(e => e.Origem == origem && idsOrigens.Contains(e.IdOrigem)).ToDictionary(e => e.IdOrigem);
            }
        }

        public void ExcluiIbsCbs(int idIbsCbs)
        {
            // Unlike the overloads that take Origem and IdOrigem, a missing Id is an error here.
            var ibsCbs = Db.GetTable<IbsCbsEntity>().Cast<IbsCbsEntity>().Where(p => p.Id == idIbsCbs).FirstOrDefault();

            if (ibsCbs == null)
            {
                throw new Exception($"Ibs/Cbs {idIbsCbs} não encontrado!");
            }

            Db.GetTable<IbsCbsEntity>().DeleteOnSubmit(ibsCbs);
        }

        public void ExcluiIbsCbs(string origem, int idOrigem)
        {
            // A missing pair is ignored without error; if several rows share it, only the first
            // match is queued for deletion.
            var ibsCbs = Db.GetTable<IbsCbsEntity>().Where(i => i.Origem == origem && i.IdOrigem == idOrigem).FirstOrDefault();
            if (ibsCbs != null)
            {
                Db.GetTable<IbsCbsEntity>().DeleteOnSubmit(ibsCbs);
            }
        }

        public void ExcluiIbsCbs(string origem, IEnumerable<int> idsOrigens)
        {
            // Duplicates are dropped before querying, and an empty list returns early without
            // touching the store.
            var ids = idsOrigens.Distinct().ToList();
            if (!ids.Any())
            {
                return;
            }

            var query = Db.GetTable<IbsCbsEntity>().Where(i => i.Origem == origem && ids.Contains(i.IdOrigem));
            // Matching rows are loaded first because deletion is queued per loaded entity; they
            // are removed only when Db's pending changes are submitted.
            Db.GetTable<IbsCbsEntity>().DeleteAllOnSubmit(query.ToList());
        }

        /// <summary>
        /// Copies every BO value onto the entity except Id, which the entity keeps, so the same
        /// copy serves both new and loaded entities. TimeStamp goes through Copia from the base
        /// class rather than a plain assignment.
        /// </summary>
        private void adapta(IbsCbsBO bo, IbsCbsEntity entity)
        {
            Copia(bo.TimeStamp, entity.TimeStamp);
            entity.Origem = bo.Origem;
            entity.IdOrigem = bo.IdOrigem;
            entity.IdCST = bo.IdCST;
            entity.IdCClassTrib = bo.IdCClassTrib;
            entity.VBC = bo.VBC;
            entity.PIBSUF = bo.PIBSUF;
            entity.PDifIBSUF = bo.PDifIBSUF;
            entity.VDifIBSUF = bo.VDifIBSUF;
            entity.VDevTribIBSUF = bo.VDevTribIBSUF;
            entity.PRedAliqIBSUF = bo.PRedAliqIBSUF;
            entity.PAliqEfetIBSUF = bo.PAliqEfetIBSUF;
            entity.VIBSUF = bo.VIBSUF;
            entity.PIBSMun = bo.PIBSMun;
            entity.PDifIBSMun = bo.PDifIBSMun;
            entity.VDifIBSMun = bo.VDifIBSMun;
            entity.VDevTribIBSMun = bo.VDevTribIBSMun;
            entity.PRedAliqIBSMun = bo.PRedAliqIBSMun;
            entity.PAliqEfetIBSMun = bo.PAliqEfetIBSMun;
            entity.VIBSMun = bo.VIBSMun;
            entity.VIBS = bo.VIBS;
            entity.PCBS = bo.PCBS;
            entity.PDifCBS = bo.PDifCBS;
            entity.VDifCBS = bo.VDifCBS;
            entity.VDevTribCBS = bo.VDevTribCBS;
            entity.PRedAliqCBS = bo.PRedAliqCBS;
            entity.PAliqEfetCBS = bo.PAliqEfetCBS;
            entity.VCBS = bo.VCBS;
            entity.VBCCredPres = bo.VBCCredPres;
            entity.CCredPres = bo.CCredPres;
            entity.PCredPresIBS = bo.PCredPresIBS;
            entity.VCredPresIBS = bo.VCredPresIBS;
            entity.VCredPresCondSusIBS = bo.VCredPresCondSusIBS;
            entity.PCredPresCBS = bo.PCredPresCBS;
            entity.VCredPresCBS = bo.VCredPresCBS;
            entity.VCredPresCondSusCBS = bo.VCredPresCondSusCBS;
            entity.QBcMonofasia = bo.QBcMonofasia;
            entity.AliquotaAdRemIbs = bo.AliquotaAdRemIbs;
            entity.AliquotaAdRemCbs = bo.AliquotaAdRemCbs;
            entity.ValorIbsMonofasico = bo.ValorIbsMonofasico;
            entity.ValorCbsMonofasica = bo.ValorCbsMonofasica;
            entity.QBcMonofasiaRetencao = bo.QBcMonofasiaRetencao;
            entity.AliquotaAdRemIbsRetencao = bo.AliquotaAdRemIbsRetencao;
            entity.ValorIbsMonofasicoRetencao = bo.ValorIbsMonofasicoRetencao;
            entity.AliquotaAdRemCbsRetencao = bo.AliquotaAdRemCbsRetencao;
            entity.ValorCbsMonofasicaRetencao = bo.ValorCbsMonofasicaRetencao;
            entity.QBcMonofasiaRetida = bo.QBcMonofasiaRetida;
            entity.AliquotaAdRemIbsRetida = bo.AliquotaAdRemIbsRetida;
            entity.ValorIbsMonofasicoRetido = bo.ValorIbsMonofasicoRetido;
            entity.AliquotaAdRemCbsRetida = bo.AliquotaAdRemCbsRetida;
            entity.ValorCbsMonofasicaRetida = bo.ValorCbsMonofasicaRetida;
            entity.PercDiferimentoIbsMonofasia = bo.PercDiferimentoIbsMonofasia;
            entity.ValorIbsMonofasicoDiferido = bo.ValorIbsMonofasicoDiferido;
            entity.PercDiferimentoCbsMonofasia = bo.PercDiferimentoCbsMonofasia;
            entity.ValorCbsMonofasicaDiferida = bo.ValorCbsMonofasicaDiferida;
            entity.ValorTotalIbsMonofasicoItem = bo.ValorTotalIbsMonofasicoItem;
            entity.ValorTotalCbsMonofasicaItem = bo.ValorTotalCbsMonofasicaItem;
            entity.VIBSTransfCred = bo.VIBSTransfCred;
            entity.VCBSTransfCred = bo.VCBSTransfCred;
            entity.CompetApurCredPresIBSZFM = bo.CompetApurCredPresIBSZFM;
            entity.TpCredPresIBSZFM = bo.TpCredPresIBSZFM;
            entity.VCredPresIBSZFM = bo.VCredPresIBSZFM;
            entity.IdCSTReg = bo.IdCSTReg;
            entity.IdCClassTribReg = bo.IdCClassTribReg;
            entity.PAliqEfetRegIBSUF = bo.PAliqEfetRegIBSUF;
            entity.VTribRegIBSUF = bo.VTribRegIBSUF;
            entity.PAliqEfetRegIBSMun = bo.PAliqEfetRegIBSMun;
            entity.VTribRegIBSMun = bo.VTribRegIBSMun;
            entity.PAliqEfetRegCBS = bo.PAliqEfetRegCBS;
            entity.VTribRegCBS = bo.VTribRegCBS;
        }
    }
}
