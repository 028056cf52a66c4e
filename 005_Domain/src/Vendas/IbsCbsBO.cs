/*
 * Stores the IBS/CBS tax group of one document or item as a flat set of nullable rates and
 * amounts, plus four ids of tax situation and tax class. Each id setter drops the cached lookup
 * object tied to it, so the matching getter asks the repository again on its next read. Atualiza
 * copies a client DTO into every field through those setters. OrigemChanged is meant to be
 * subscribed to the owning item, so that IdOrigem follows the item's Id. The lookups throw when an
 * id is set but the repository finds nothing, so reading SituacaoTributaria or ClasseTributaria
 * can fail even though the setter accepted the id.
 */
using System;
using System.ComponentModel;
using DataTransfer.DTO.IbsCbsIsDTO;

namespace Domain.Vendas
{
    /// <summary>
    /// The IBS/CBS group of one document or item, tied to it by Origem ("Item de NFe", "NFSe",
    /// "CTe", ...) and IdOrigem. The situation and class are read through the repository on first
    /// use.
    /// </summary>
    public class IbsCbsBO : BasicBO
    {
        private string origem;
        private int idOrigem;
        /// <summary>
        /// The raw ids behind the four lookup properties. The "Reg" pair is a second, separate
        /// situation and class, read only by the *Regular properties.
        /// </summary>
        private int? idCST;
        private int? idCClassTrib;
        private int? idCSTReg;
        private int? idCClassTribReg;
        /// <summary>
        /// Cached lookups. Null means either not loaded yet or no id. Each is cleared by the setter
        /// of its own id, never by the other three.
        /// </summary>
        private SituacaoTributariaBO situacaoTributaria;
        private ClasseTributariaBO classeTributaria;
        private SituacaoTributariaBO situacaoTributariaRegular;
        private ClasseTributariaBO classeTributariaRegular;

        public string Origem
        {
            get => origem;
            set
            {
                // The comparison is ordinal, and an equal value, including null to null, returns
                // before any change is reported.
                if (string.Equals(origem, value, StringComparison.Ordinal)) return;
                origem = value;
                OnPropertyChanged(nameof(Origem));
            }
        }

        /// <summary>
        /// The key of the document or item; a change is reported, so the entity being inserted
        /// receives the key its origin got at submit.
        /// </summary>
        public int IdOrigem
        {
            get => idOrigem;
            set
            {
                // Assigning the key it already has is silent. So OrigemChanged repeating an
                // unchanged Id raises no further notification.
                if (idOrigem == value) return;
                idOrigem = value;
                OnPropertyChanged(nameof(IdOrigem));
            }
        }

        /// <summary>
        /// Only a different id clears the cached situation. For example, IdCST going from 1 to 2
        /// makes the next SituacaoTributaria read call consultaSituacao(2), while setting 1 again
        /// keeps the loaded object.
        /// </summary>
        public int? IdCST { get => idCST; set { if (idCST == value) return; idCST = value; situacaoTributaria = null; OnPropertyChanged(nameof(IdCST)); } }
        /// <summary>
        /// Same pattern as IdCST, for the class: a change empties classeTributaria and nothing
        /// else.
        /// </summary>
        public int? IdCClassTrib { get => idCClassTrib; set { if (idCClassTrib == value) return; idCClassTrib = value; classeTributaria = null; OnPropertyChanged(nameof(IdCClassTrib)); } }
        /// <summary>
        /// The regular pair has its own cache fields, so changing IdCSTReg never reloads the plain
        /// SituacaoTributaria.
        /// </summary>
        public int? IdCSTReg { get => idCSTReg; set { if (idCSTReg == value) return; idCSTReg = value; situacaoTributariaRegular = null; OnPropertyChanged(nameof(IdCSTReg)); } }
        public int? IdCClassTribReg { get => idCClassTribReg; set { if (idCClassTribReg == value) return; idCClassTribReg = value; classeTributariaRegular = null; OnPropertyChanged(nameof(IdCClassTribReg)); } }

        /// <summary>
        /// Because of ??, a null result is not cached. With idCST null, every read calls
        /// consultaSituacao again, which returns null without touching the repository. With an id
        /// set, the first read needs repositorio to be available.
        /// </summary>
        public SituacaoTributariaBO SituacaoTributaria => situacaoTributaria ?? (situacaoTributaria = consultaSituacao(idCST));
        public ClasseTributariaBO ClasseTributaria => classeTributaria ?? (classeTributaria = consultaClasse(idCClassTrib));
        public SituacaoTributariaBO SituacaoTributariaRegular => situacaoTributariaRegular ?? (situacaoTributariaRegular = consultaSituacao(idCSTReg));
        public ClasseTributariaBO ClasseTributariaRegular => classeTributariaRegular ?? (classeTributariaRegular = consultaClasse(idCClassTribReg));

        /// <summary>
        /// The amounts and rates from here down are plain nullable stores. This class computes none
        /// of them, so any agreement between a base, its rate and its value is the caller's.
        /// </summary>
        public decimal? VBC { get; set; }
        public decimal? PIBSUF { get; set; }
        public decimal? PDifIBSUF { get; set; }
        public decimal? VDifIBSUF { get; set; }
        public decimal? VDevTribIBSUF { get; set; }
        public decimal? PRedAliqIBSUF { get; set; }
        public decimal? PAliqEfetIBSUF { get; set; }
        public decimal? VIBSUF { get; set; }
        public decimal? PIBSMun { get; set; }
        public decimal? PDifIBSMun { get; set; }
        public decimal? VDifIBSMun { get; set; }
        public decimal? VDevTribIBSMun { get; set; }
        public decimal? PRedAliqIBSMun { get; set; }
        public decimal? PAliqEfetIBSMun { get; set; }
        public decimal? VIBSMun { get; set; }
        public decimal? VIBS { get; set; }
        public decimal? PCBS { get; set; }
        public decimal? PDifCBS { get; set; }
        public decimal? VDifCBS { get; set; }
        public decimal? VDevTribCBS { get; set; }
        public decimal? PRedAliqCBS { get; set; }
        public decimal? PAliqEfetCBS { get; set; }
        public decimal? VCBS { get; set; }
        public decimal? VBCCredPres { get; set; }
        public string CCredPres { get; set; }
        public decimal? PCredPresIBS { get; set; }
        public decimal? VCredPresIBS { get; set; }
        public decimal? VCredPresCondSusIBS { get; set; }
        public decimal? PCredPresCBS { get; set; }
        public decimal? VCredPresCBS { get; set; }
        public decimal? VCredPresCondSusCBS { get; set; }
        public decimal? QBcMonofasia { get; set; }
        public decimal? AliquotaAdRemIbs { get; set; }
        public decimal? AliquotaAdRemCbs { get; set; }
        public decimal? ValorIbsMonofasico { get; set; }
        public decimal? ValorCbsMonofasica { get; set; }
        public decimal? QBcMonofasiaRetencao { get; set; }
        public decimal? AliquotaAdRemIbsRetencao { get; set; }
        public decimal? ValorIbsMonofasicoRetencao { get; set; }
        public decimal? AliquotaAdRemCbsRetencao { get; set; }
        public decimal? ValorCbsMonofasicaRetencao { get; set; }
        public decimal? QBcMonofasiaRetida { get; set; }
        public decimal? AliquotaAdRemIbsRetida { get; set; }
        public decimal? ValorIbsMonofasicoRetido { get; set; }
        public decimal? AliquotaAdRemCbsRetida { get; set; }
        public decimal? ValorCbsMonofasicaRetida { get; set; }
        public decimal? PercDiferimentoIbsMonofasia { get; set; }
        public decimal? ValorIbsMonofasicoDiferido { get; set; }
        public decimal? PercDiferimentoCbsMonofasia { get; set; }
        public decimal? ValorCbsMonofasicaDiferida { get; set; }
        public decimal? ValorTotalIbsMonofasicoItem { get; set; }
        public decimal? ValorTotalCbsMonofasicaItem { get; set; }
        public decimal? VIBSTransfCred { get; set; }
        public decimal? VCBSTransfCred { get; set; }
        public string CompetApurCredPresIBSZFM { get; set; }
        public string TpCredPresIBSZFM { get; set; }
        public decimal? VCredPresIBSZFM { get; set; }
        public decimal? PAliqEfetRegIBSUF { get; set; }
        public decimal? VTribRegIBSUF { get; set; }
        public decimal? PAliqEfetRegIBSMun { get; set; }
        public decimal? VTribRegIBSMun { get; set; }
        public decimal? PAliqEfetRegCBS { get; set; }
        public decimal? VTribRegCBS { get; set; }

        /// <summary>
        /// Copies the group edited by the client. Origem and IdOrigem are the caller's to set.
        /// </summary>
        public void Atualiza(IbsCbsDTO dto)
        {
            // Id and TimeStamp are overwritten from the DTO as well; the values the loaded entity
            // had are not kept.
            this.Id = dto.Id;
            this.TimeStamp = dto.TimeStamp;
            // Going through the setters means that an id which differs from the current one
            // invalidates the cached lookup. A missing object in the DTO gives a null id, so the
            // property then reads as null.
            this.IdCST = dto.SituacaoTributaria?.Id;
            this.IdCClassTrib = dto.ClasseTributaria?.Id;
            this.IdCSTReg = dto.SituacaoTributariaRegular?.Id;
            this.IdCClassTribReg = dto.ClasseTributariaRegular?.Id;
            // Straight copies, nulls included: a field the DTO leaves empty clears the stored
            // value here.
            this.VBC = dto.VBC;
            this.PIBSUF = dto.PIBSUF;
            this.PDifIBSUF = dto.PDifIBSUF;
            this.VDifIBSUF = dto.VDifIBSUF;
            this.VDevTribIBSUF = dto.VDevTribIBSUF;
            this.PRedAliqIBSUF = dto.PRedAliqIBSUF;
            this.PAliqEfetIBSUF = dto.PAliqEfetIBSUF;
            this.VIBSUF = dto.VIBSUF;
            this.PIBSMun = dto.PIBSMun;
            this.PDifIBSMun = dto.PDifIBSMun;
            this.VDifIBSMun = dto.VDifIBSMun;
            this.VDevTribIBSMun = dto.VDevTribIBSMun;
            this.PRedAliqIBSMun = dto.PRedAliqIBSMun;
            this.PAliqEfetIBSMun = dto.PAliqEfetIBSMun;
            this.VIBSMun = dto.VIBSMun;
            this.VIBS = dto.VIBS;
            this.PCBS = dto.PCBS;
            this.PDifCBS = dto.PDifCBS;
            this.VDifCBS = dto.VDifCBS;
            this.VDevTribCBS = dto.VDevTribCBS;
            this.PRedAliqCBS = dto.PRedAliqCBS;
            this.PAliqEfetCBS = dto.PAliqEfetCBS;
            this.VCBS = dto.VCBS;
            this.VBCCredPres = dto.VBCCredPres;
            this.CCredPres = dto.CCredPres;
            this.PCredPresIBS = dto.PCredPresIBS;
            this.VCredPresIBS = dto.VCredPresIBS;
            this.VCredPresCondSusIBS = dto.VCredPresCondSusIBS;
            this.PCredPresCBS = dto.PCredPresCBS;
            this.VCredPresCBS = dto.VCredPresCBS;
            this.VCredPresCondSusCBS = dto.VCredPresCondSusCBS;
            this.QBcMonofasia = dto.QBcMonofasia;
            this.AliquotaAdRemIbs = dto.AliquotaAdRemIbs;
            this.AliquotaAdRemCbs = dto.AliquotaAdRemCbs;
            this.ValorIbsMonofasico = dto.ValorIbsMonofasico;
            this.ValorCbsMonofasica = dto.ValorCbsMonofasica;
            this.QBcMonofasiaRetencao = dto.QBcMonofasiaRetencao;
            this.AliquotaAdRemIbsRetencao = dto.AliquotaAdRemIbsRetencao;
            this.ValorIbsMonofasicoRetencao = dto.ValorIbsMonofasicoRetencao;
            this.AliquotaAdRemCbsRetencao = dto.AliquotaAdRemCbsRetencao;
            this.ValorCbsMonofasicaRetencao = dto.ValorCbsMonofasicaRetencao;
            this.QBcMonofasiaRetida = dto.QBcMonofasiaRetida;
            this.AliquotaAdRemIbsRetida = dto.AliquotaAdRemIbsRetida;
            this.ValorIbsMonofasicoRetido = dto.ValorIbsMonofasicoRetido;
            this.AliquotaAdRemCbsRetida = dto.AliquotaAdRemCbsRetida;
            this.ValorCbsMonofasicaRetida = dto.ValorCbsMonofasicaRetida;
            this.PercDiferimentoIbsMonofasia = dto.PercDiferimentoIbsMonofasia;
            this.ValorIbsMonofasicoDiferido = dto.ValorIbsMonofasicoDiferido;
            this.PercDiferimentoCbsMonofasia = dto.PercDiferimentoCbsMonofasia;
            this.ValorCbsMonofasicaDiferida = dto.ValorCbsMonofasicaDiferida;
            this.ValorTotalIbsMonofasicoItem = dto.ValorTotalIbsMonofasicoItem;
            this.ValorTotalCbsMonofasicaItem = dto.ValorTotalCbsMonofasicaItem;
            this.VIBSTransfCred = dto.VIBSTransfCred;
            this.VCBSTransfCred = dto.VCBSTransfCred;
            this.CompetApurCredPresIBSZFM = dto.CompetApurCredPresIBSZFM;
            this.TpCredPresIBSZFM = dto.TpCredPresIBSZFM;
            this.VCredPresIBSZFM = dto.VCredPresIBSZFM;
            this.PAliqEfetRegIBSUF = dto.PAliqEfetRegIBSUF;
            this.VTribRegIBSUF = dto.VTribRegIBSUF;
            this.PAliqEfetRegIBSMun = dto.PAliqEfetRegIBSMun;
            this.VTribRegIBSMun = dto.VTribRegIBSMun;
            this.PAliqEfetRegCBS = dto.PAliqEfetRegCBS;
            this.VTribRegCBS = dto.VTribRegCBS;
        }

        /// <summary>
        /// Subscribed to the PropertyChanged of the item the group belongs to: a new item gets its
        /// Id at submit, and the group follows it.
        /// </summary>
        public void OrigemChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only an Id change coming from a BasicBO is followed. Other property names and
            // senders of any other type return at once.
            if (e.PropertyName != nameof(Id) || !(sender is BasicBO origem))
                return;
            // Goes through the IdOrigem setter, so the group itself reports the new key to whoever
            // listens to it.
            this.IdOrigem = origem.Id;
        }

        /// <summary>
        /// A null id gives null. Otherwise the repository is asked, and a miss throws with the id
        /// in the message. A stale id therefore surfaces when the property is first read, not when
        /// it is set.
        /// </summary>
        private SituacaoTributariaBO consultaSituacao(int? id)
        {
            if (!id.HasValue) return null;
            SituacaoTributariaBO situacao = repositorio.SituacoesTributarias.ConsultaSituacaoTributaria(id.Value);
            if (situacao == null)
                throw new Exception(string.Format("Situacao tributária {0} não encontrada!", id));
            return situacao;
        }

        /// <summary>
        /// Mirrors consultaSituacao for classes: null for no id, an exception when the repository
        /// has no class with that id.
        /// </summary>
        private ClasseTributariaBO consultaClasse(int? id)
        {
            if (!id.HasValue) return null;
            ClasseTributariaBO classe = repositorio.ClassesTributarias.ConsultaClasseTributaria(id.Value);
            if (classe == null)
                throw new Exception(string.Format("Classe tributária {0} não encontrada!", id));
            return classe;
        }
    }
}
