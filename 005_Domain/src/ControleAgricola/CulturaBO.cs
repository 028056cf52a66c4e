using System;

namespace Domain.ControleAgricola
{
    /// <summary>
    /// A crop (soybean, corn, wheat...), named next to the variety in field descriptions.
    /// </summary>
    public class CulturaBO : BasicBO
    {
        private string nome;

        public string Nome
        {
            get
            {
                return nome;
            }
            set
            {
                if (String.Equals(nome, value, StringComparison.Ordinal))
                    return;
                nome = value;
                NotifyPropertyChanged(nameof(Nome));
            }
        }

        public int? IdContaCmv { get; set; }

        public int? IdContaCulturasEmFormacao { get; set; }

        /// <summary>
        /// The account debited with the cost of the crop's products when they are sold; null
        /// when the crop has none (the general CMV account applies).
        /// </summary>
        public ContabilidadeGerencial.ContaContabilBO ContaCmv
        {
            get
            {
                if (IdContaCmv == null)
                    return null;
                if (contaCmv == null || contaCmv.Id != IdContaCmv.Value)
                    contaCmv = repositorio.ContasContabeis.ConsultaConta(IdContaCmv.Value);
                return contaCmv;
            }
        }

        /// <summary>
        /// The account of the crop's fields being formed; null when the crop has none.
        /// </summary>
        public ContabilidadeGerencial.ContaContabilBO ContaCulturasEmFormacao
        {
            get
            {
                if (IdContaCulturasEmFormacao == null)
                    return null;
                if (contaCulturasEmFormacao == null || contaCulturasEmFormacao.Id != IdContaCulturasEmFormacao.Value)
                    contaCulturasEmFormacao = repositorio.ContasContabeis.ConsultaConta(IdContaCulturasEmFormacao.Value);
                return contaCulturasEmFormacao;
            }
        }

        private ContabilidadeGerencial.ContaContabilBO contaCmv;
        private ContabilidadeGerencial.ContaContabilBO contaCulturasEmFormacao;
    }
}
