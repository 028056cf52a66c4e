using DataTransfer.DTO;
using System;

namespace Domain.ControleAgricola
{
    /// <summary>
    /// A field operation (sowing, spraying, harvest...): its name, unique among the operations,
    /// the unit its quantities are measured in and whether it is still in use.
    /// </summary>
    public class OperacaoAgricolaBO : BasicBO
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
                if (!string.Equals(nome, value, StringComparison.Ordinal))
                {
                    nome = value;

                    LogPropertyChanged(BasicBO.Mapping.Nome);
                }
            }
        }

        private int idUnidadeDeMedida;

        public int IdUnidadeDeMedida
        {
            get
            {
                return idUnidadeDeMedida;
            }
            set
            {
                if (idUnidadeDeMedida != value)
                {
                    idUnidadeDeMedida = value;

                    LogPropertyChanged(nameof(IdUnidadeDeMedida));
                }
            }
        }

        private bool ativa;

        public bool Ativa
        {
            get
            {
                return ativa;
            }
            set
            {
                if (ativa != value)
                {
                    ativa = value;

                    LogPropertyChanged(Constants.ModuloCampoBusiness.Ativa);
                }
            }
        }

        /// <summary>
        /// Copies the editable fields of the DTO. The timestamp comes from the DTO so that the
        /// save is checked against the version the client edited.
        /// </summary>
        public void Atualiza(OperacaoAgricolaDTO operacaoDTO)
        {
            this.Ativa = operacaoDTO.Ativa;
            this.IdUnidadeDeMedida = operacaoDTO.IdUnidadeDeMedida;
            this.Nome = operacaoDTO.Nome;
            this.TimeStamp = operacaoDTO.TimeStamp;
        }
    }
}
