using System;
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;

namespace Domain.Graos
{
    /// <summary>
    /// Estimated unit cost of a product for an agricultural year and a season. Only the unit cost
    /// is edited by the user; year, season and product identify the row.
    /// </summary>
    public class CustoEstimadoDeProdutoAgricolaBO : BasicBO
    {
        private int idAnoAgricola;

        public int IdAnoAgricola
        {
            get
            {
                return idAnoAgricola;
            }
            set
            {
                if (idAnoAgricola == value)
                    return;
                idAnoAgricola = value;
                NotifyPropertyChanged(nameof(IdAnoAgricola));
                anoAgricola = null;
            }
        }

        private AnoAgricolaBO anoAgricola;

        /// <summary>
        /// The agricultural year of the cost, loaded through the repository on first use.
        /// </summary>
        public AnoAgricolaBO AnoAgricola
        {
            get
            {
                if (this.anoAgricola != null)
                {
                    return this.anoAgricola;
                }

                this.anoAgricola = this.repositorio.AnosAgricolas.ConsultaAno(this.idAnoAgricola);

                if (this.anoAgricola == null)
                {
                    throw new Exception(string.Format("Ano agrícola {0} não encontrado!", this.idAnoAgricola));
                }

                this.anoAgricola.Repositorio = this.anoAgricola.Repositorio ?? this.repositorio;

                return this.anoAgricola;
            }
        }

        private int idProduto;

        public int IdProduto
        {
            get
            {
                return idProduto;
            }
            set
            {
                if (idProduto == value)
                    return;
                idProduto = value;
                NotifyPropertyChanged(nameof(IdProduto));
            }
        }

        private string safra;

        public string Safra
        {
            get
            {
                return safra;
            }
            set
            {
                if (String.Equals(safra, value, StringComparison.Ordinal))
                    return;
                safra = value;
                NotifyPropertyChanged(nameof(Safra));
            }
        }

        private decimal custoUnitario;

        public decimal CustoUnitario
        {
            get
            {
                return custoUnitario;
            }
            set
            {
                if (custoUnitario == value)
                    return;
                custoUnitario = value;
                NotifyPropertyChanged(nameof(CustoUnitario));
            }
        }

        /// <summary>
        /// Takes the unit cost edited by the user and the row version it was read with, so a row
        /// changed by someone else since then is refused at submit.
        /// </summary>
        public void Atualiza(CustoEstimadoDeProdutoAgricolaDTO dto)
        {
            this.CustoUnitario = dto.CustoUnitario;
            this.TimeStamp = dto.TimeStamp;
        }
    }
}
