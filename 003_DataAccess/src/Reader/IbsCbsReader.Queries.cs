/*
 * Adds to the partial IbsCbsReader one reusable query that is not run here. Each IBS/CBS row is
 * joined to up to four lookup rows: its tax situation and class, and its regular situation and
 * class, each resolved through its own nullable id. Callers can add filters, ordering or paging,
 * because the query stays IQueryable until it is enumerated. All other columns are copied one to
 * one.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.DTO.IbsCbsIsDTO;

namespace DataAccess.Reader
{
    public partial class IbsCbsReader
    {
        /// <summary>
        /// The IBS/CBS groups with their situation and class, and the regular ones (left joins:
        /// each may be absent).
        /// </summary>
        public IQueryable<IbsCbsDTO> QueryIbsCbs
        {
            // Each access builds a new query expression. Nothing touches the database until the
            // caller enumerates it.
            get
            {
                // The four joins are left joins: the foreign ids are nullable, so each key is
                // compared against an (int?) cast. A null id or an absent row gives no match, and
                // DefaultIfEmpty keeps the IBS/CBS row with that slot null. The situation table
                // and the class table are each joined twice under different aliases, once through
                // IdCST and IdCClassTrib and once through the regular ids, IdCSTReg and
                // IdCClassTribReg. A mistake in one alias would silently put the wrong lookup row
                // in the wrong slot.
                return from i in Db.GetTable<IbsCbsEntity>()
                       join s in Db.GetTable<SituacaoTributariaEntity>() on i.IdCST equals (int?)s.Id into situacoes
                       from cst in situacoes.DefaultIfEmpty()
                       join c in Db.GetTable<ClasseTributariaEntity>() on i.IdCClassTrib equals (int?)c.Id into classes
                       from classe in classes.DefaultIfEmpty()
                       join sr in Db.GetTable<SituacaoTributariaEntity>() on i.IdCSTReg equals (int?)sr.Id into situacoesRegulares
                       from cstReg in situacoesRegulares.DefaultIfEmpty()
                       join cr in Db.GetTable<ClasseTributariaEntity>() on i.IdCClassTribReg equals (int?)cr.Id into classesRegulares
                       from classeReg in classesRegulares.DefaultIfEmpty()
                       select new IbsCbsDTO
                       {
                           // A nested DTO is built only when its joined row exists, so the caller
                           // gets null instead of an object with empty fields. ClasseTributariaDTO
                           // carries its own IdCST, which is copied as stored and not checked
                           // against the joined situation. The amounts, rates and quantities that
                           // follow are copied unchanged, with nothing computed here. A new column
                           // on IbsCbsEntity reaches the DTO only if a line for it is added in
                           // this projection.
                           Id = i.Id,
                           TimeStamp = i.TimeStamp,
                           Origem = i.Origem,
                           IdOrigem = i.IdOrigem,
                           SituacaoTributaria = cst == null ? null : new SituacaoTributariaDTO { Id = cst.Id, Cst = cst.Cst, Descricao = cst.Descricao },
                           ClasseTributaria = classe == null ? null : new ClasseTributariaDTO { Id = classe.Id, IdCST = classe.IdCST, Codigo = classe.Codigo, Nome = classe.Nome },
                           SituacaoTributariaRegular = cstReg == null ? null : new SituacaoTributariaDTO { Id = cstReg.Id, Cst = cstReg.Cst, Descricao = cstReg.Descricao },
                           ClasseTributariaRegular = classeReg == null ? null : new ClasseTributariaDTO { Id = classeReg.Id, IdCST = classeReg.IdCST, Codigo = classeReg.Codigo, Nome = classeReg.Nome },
                           VBC = i.VBC,
                           PIBSUF = i.PIBSUF,
                           PDifIBSUF = i.PDifIBSUF,
                           VDifIBSUF = i.VDifIBSUF,
                           VDevTribIBSUF = i.VDevTribIBSUF,
                           PRedAliqIBSUF = i.PRedAliqIBSUF,
                           PAliqEfetIBSUF = i.PAliqEfetIBSUF,
                           VIBSUF = i.VIBSUF,
                           PIBSMun = i.PIBSMun,
                           PDifIBSMun = i.PDifIBSMun,
                           VDifIBSMun = i.VDifIBSMun,
                           VDevTribIBSMun = i.VDevTribIBSMun,
                           PRedAliqIBSMun = i.PRedAliqIBSMun,
                           PAliqEfetIBSMun = i.PAliqEfetIBSMun,
                           VIBSMun = i.VIBSMun,
                           VIBS = i.VIBS,
                           PCBS = i.PCBS,
                           PDifCBS = i.PDifCBS,
                           VDifCBS = i.VDifCBS,
                           VDevTribCBS = i.VDevTribCBS,
                           PRedAliqCBS = i.PRedAliqCBS,
                           PAliqEfetCBS = i.PAliqEfetCBS,
                           VCBS = i.VCBS,
                           VBCCredPres = i.VBCCredPres,
                           CCredPres = i.CCredPres,
                           PCredPresIBS = i.PCredPresIBS,
                           VCredPresIBS = i.VCredPresIBS,
                           VCredPresCondSusIBS = i.VCredPresCondSusIBS,
                           PCredPresCBS = i.PCredPresCBS,
                           VCredPresCBS = i.VCredPresCBS,
                           VCredPresCondSusCBS = i.VCredPresCondSusCBS,
                           QBcMonofasia = i.QBcMonofasia,
                           AliquotaAdRemIbs = i.AliquotaAdRemIbs,
                           AliquotaAdRemCbs = i.AliquotaAdRemCbs,
                           ValorIbsMonofasico = i.ValorIbsMonofasico,
                           ValorCbsMonofasica = i.ValorCbsMonofasica,
                           QBcMonofasiaRetencao = i.QBcMonofasiaRetencao,
                           AliquotaAdRemIbsRetencao = i.AliquotaAdRemIbsRetencao,
                           ValorIbsMonofasicoRetencao = i.ValorIbsMonofasicoRetencao,
                           AliquotaAdRemCbsRetencao = i.AliquotaAdRemCbsRetencao,
                           ValorCbsMonofasicaRetencao = i.ValorCbsMonofasicaRetencao,
                           QBcMonofasiaRetida = i.QBcMonofasiaRetida,
                           AliquotaAdRemIbsRetida = i.AliquotaAdRemIbsRetida,
                           ValorIbsMonofasicoRetido = i.ValorIbsMonofasicoRetido,
                           AliquotaAdRemCbsRetida = i.AliquotaAdRemCbsRetida,
                           ValorCbsMonofasicaRetida = i.ValorCbsMonofasicaRetida,
                           PercDiferimentoIbsMonofasia = i.PercDiferimentoIbsMonofasia,
                           ValorIbsMonofasicoDiferido = i.ValorIbsMonofasicoDiferido,
                           PercDiferimentoCbsMonofasia = i.PercDiferimentoCbsMonofasia,
                           ValorCbsMonofasicaDiferida = i.ValorCbsMonofasicaDiferida,
                           ValorTotalIbsMonofasicoItem = i.ValorTotalIbsMonofasicoItem,
                           ValorTotalCbsMonofasicaItem = i.ValorTotalCbsMonofasicaItem,
                           VIBSTransfCred = i.VIBSTransfCred,
                           VCBSTransfCred = i.VCBSTransfCred,
                           CompetApurCredPresIBSZFM = i.CompetApurCredPresIBSZFM,
                           TpCredPresIBSZFM = i.TpCredPresIBSZFM,
                           VCredPresIBSZFM = i.VCredPresIBSZFM,
                           PAliqEfetRegIBSUF = i.PAliqEfetRegIBSUF,
                           VTribRegIBSUF = i.VTribRegIBSUF,
                           PAliqEfetRegIBSMun = i.PAliqEfetRegIBSMun,
                           VTribRegIBSMun = i.VTribRegIBSMun,
                           PAliqEfetRegCBS = i.PAliqEfetRegCBS,
                           VTribRegCBS = i.VTribRegCBS
                       };
            }
        }
    }
}
