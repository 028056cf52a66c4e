using DataTransfer.DTO;
using System;

namespace Domain.PlanejamentoAgricola
{
    /// <summary>
    /// Crop variety, shown next to the crop name in field descriptions.
    /// </summary>
    public class VariedadeBO : BasicBO
    {
        private string nome;

        /// <summary>
        /// Obtêm/Define Nome desta variedade. 
        /// </summary>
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

                    LogPropertyChanged(VariedadeBO.Mapping.Nome);
                }
            }
        }

        private int idCultura;

        /// <summary>
        /// Obtêm/Define Código da Cultura desta Variedade. 
        /// </summary>
        public int IdCultura
        {
            get
            {
                return idCultura;
            }
            set
            {
                if (idCultura != value)
                {
                    idCultura = value;

                    LogPropertyChanged(VariedadeBO.Mapping.IdCultura);
                }
            }
        }

        private bool ativo;

        /// <summary>
        /// Obtêm/Define Ativo (Condição que indica se a variedade foi descontinuada ou não) desta Variedade. 
        /// </summary>
        public bool Ativo
        {
            get
            {
                return ativo;
            }
            set
            {
                if (ativo != value)
                {
                    ativo = value;

                    LogPropertyChanged(VariedadeBO.Mapping.Ativo);
                }
            }
        }

        private int ciclo;

        /// <summary>
        /// Obtêm/Define Ciclo (Tempo em dias em aproximado para realizar colheita de uma semeadura) desta Variedade. 
        /// </summary>
        public int Ciclo
        {
            get
            {
                return ciclo;
            }
            set
            {
                if (ciclo != value)
                {
                    ciclo = value;

                    LogPropertyChanged(VariedadeBO.Mapping.Ciclo);
                }
            }
        }

        private string cor;

        /// <summary>
        /// Obtêm/Define Cor (Formato HTML, por exemplo: #FFFFFF (branco)) desta Variedade. 
        /// </summary>
        public string Cor
        {
            get
            {
                return cor;
            }
            set
            {
                if (!string.Equals(cor, value, StringComparison.Ordinal))
                {
                    cor = value;

                    LogPropertyChanged(VariedadeBO.Mapping.Cor);
                }
            }
        }

        /// <summary>
        /// Atualiza as informações(Relativas aos atributos editaveis).
        /// </summary>
        /// <param name="variedadeDTO">Informações para atualização.</param>
        public void Atualiza(VariedadeDTO variedadeDTO)
        {
            this.Ativo = variedadeDTO.Ativo;
            this.Ciclo = variedadeDTO.Ciclo;
            this.Cor = variedadeDTO.Cor;
            this.IdCultura = variedadeDTO.IdCultura;
            this.Nome = variedadeDTO.Nome;
            // The timestamp comes from the DTO so that the concurrency check on saving compares
            // against the version the client edited.
            this.TimeStamp = variedadeDTO.TimeStamp;
        }
    }
}
