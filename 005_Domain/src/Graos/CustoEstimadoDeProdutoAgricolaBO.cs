using System;
using DataTransfer.DTO;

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
