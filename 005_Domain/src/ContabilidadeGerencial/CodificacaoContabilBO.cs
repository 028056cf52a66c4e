using DataTransfer.DTO;

namespace Domain.ContabilidadeGerencial
{
    /// <summary>
    /// Where an amount is posted: the account and, when the account asks for them, the cost
    /// centre or the business unit. The account and the unit are read through the repository
    /// the first time they are asked for.
    /// </summary>
    public class CodificacaoContabilBO : BasicBO
    {
        private ContaContabilBO contaContabil;
        private UnidadeDeNegocioBO unidadeDeNegocio;

        public CodificacaoContabilBO()
        {
        }

        public CodificacaoContabilBO(NotaFiscalDeSaidaDTO.CodificacaoContabilDTO dto)
        {
            IdContaContabil = dto.IdContaContabil;
            IdCentroDeCusto = dto.IdCentroDeCusto;
            IdUnidadeDeNegocio = dto.IdUnidadeDeNegocio;
        }

        public int IdContaContabil { get; set; }

        public int? IdCentroDeCusto { get; set; }

        public int? IdUnidadeDeNegocio { get; set; }

        /// <summary>
        /// Null when the account is not found; read again when the id changes.
        /// </summary>
        public ContaContabilBO ContaContabil
        {
            get
            {
                if (contaContabil == null || contaContabil.Id != IdContaContabil)
                    contaContabil = repositorio.ContasContabeis.ConsultaConta(IdContaContabil);
                return contaContabil;
            }
        }

        /// <summary>
        /// Null when no unit is set or it is not found; read again when the id changes.
        /// </summary>
        public UnidadeDeNegocioBO UnidadeDeNegocio
        {
            get
            {
                if (IdUnidadeDeNegocio == null)
                    return null;
                if (unidadeDeNegocio == null || unidadeDeNegocio.Id != IdUnidadeDeNegocio.Value)
                    unidadeDeNegocio = repositorio.UnidadesDeNegocio.ConsultaUnidade(IdUnidadeDeNegocio.Value);
                return unidadeDeNegocio;
            }
        }
    }
}
