/*
 * Holds one variable-cost row of a budget version, tied to a Lavoura and an accounting account,
 * with an optional stock item or service. Each setter stores a new value and calls Atualizou with
 * that field's ModuloCampoBusiness constant only when the value differs. Two methods fill the row
 * from the CustosVariaveisDTO types: Atualiza takes an item, a column and a usage coefficient, and
 * AtualizaSomenteArea keeps the area and keys while zeroing the costs. Because setters skip equal
 * values, repeating a call with the same input makes no Atualizou calls.
 */
using static DataTransfer.DTO.CustosVariaveisDTO;
using System;

namespace Domain.PlanejamentoAgricola
{
    public class CustoVariavelDeLavouraBO : BasicBO
    {
        /// <summary>
        /// Every property in this class follows one pattern: compare the incoming value with the
        /// backing field and, only if they differ, store it and then call Atualizou, so assigning
        /// the current value again leaves no trace.
        /// </summary>
        private Int32 _IdVersao;
        public Int32 IdVersao
        {
            get { return this._IdVersao; }
            set
            {
                if (this._IdVersao != value)
                {
                    this._IdVersao = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.IdVersao);
                }
            }
        }

        private Int32 _IdLavoura;
        public Int32 IdLavoura
        {
            get { return this._IdLavoura; }
            set
            {
                if (this._IdLavoura != value)
                {
                    this._IdLavoura = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.IdLavoura);
                }
            }
        }

        private Int32 _IdContaContabil;
        public Int32 IdContaContabil
        {
            get { return this._IdContaContabil; }
            set
            {
                if (this._IdContaContabil != value)
                {
                    this._IdContaContabil = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.IdContaContabil);
                }
            }
        }

        private Int32? _IdItemDeEstoque;
        public Int32? IdItemDeEstoque
        {
            get { return this._IdItemDeEstoque; }
            set
            {
                // The static Equals boxes both Int32? values and treats two nulls as equal. Null
                // to null or 5 to 5 therefore skips Atualizou, while null to 5 or 5 to null calls
                // it.
                if (!Int32.Equals(this._IdItemDeEstoque, value))
                {
                    this._IdItemDeEstoque = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.IdItemDeEstoque);
                }
            }
        }

        private Int32? _IdServico;
        public Int32? IdServico
        {
            get { return this._IdServico; }
            set
            {
                if (!Int32.Equals(this._IdServico, value))
                {
                    this._IdServico = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.IdServico);
                }
            }
        }

        private Decimal _CoeficienteDeUso;
        public Decimal CoeficienteDeUso
        {
            get { return this._CoeficienteDeUso; }
            set
            {
                // Decimal equality ignores scale: with 1.0 stored, assigning 1.00 counts as equal,
                // so the field keeps 1.0 and Atualizou is not called.
                if (!Decimal.Equals(this._CoeficienteDeUso, value))
                {
                    this._CoeficienteDeUso = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.CoeficienteDeUso);
                }
            }
        }

        private Int32 _NumeroDeAplicacoes;
        public Int32 NumeroDeAplicacoes
        {
            get { return this._NumeroDeAplicacoes; }
            set
            {
                if (this._NumeroDeAplicacoes != value)
                {
                    this._NumeroDeAplicacoes = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.NumeroDeAplicacoes);
                }
            }
        }

        private Decimal _PrecoDeCompra;
        public Decimal PrecoDeCompra
        {
            get { return this._PrecoDeCompra; }
            set
            {
                if (!Decimal.Equals(this._PrecoDeCompra, value))
                {
                    this._PrecoDeCompra = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.PrecoDeCompra);
                }
            }
        }

        private Decimal _CustoPorUnidadeDeArea;
        public Decimal CustoPorUnidadeDeArea
        {
            get { return this._CustoPorUnidadeDeArea; }
            set
            {
                if (!Decimal.Equals(this._CustoPorUnidadeDeArea, value))
                {
                    this._CustoPorUnidadeDeArea = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.CustoPorUnidadeDeArea);
                }
            }
        }

        private Decimal _CustoVariavelTotal;
        public Decimal CustoVariavelTotal
        {
            get { return this._CustoVariavelTotal; }
            set
            {
                if (!Decimal.Equals(this._CustoVariavelTotal, value))
                {
                    this._CustoVariavelTotal = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.CustoVariavelTotal);
                }
            }
        }

        private Decimal? _AreaInformada;
        public Decimal? AreaInformada
        {
            get { return this._AreaInformada; }
            set
            {
                // Nullable.Equals treats two nulls as equal and compares present values
                // numerically, so clearing the area to null counts as a change.
                if (!Nullable.Equals(this._AreaInformada, value))
                {
                    this._AreaInformada = value;
                    this.Atualizou(Constants.ModuloCampoBusiness.AreaInformada);
                }
            }
        }

        /// <summary>
        /// The cell total is computed once, unrounded, and then used for CustoVariavelTotal and as
        /// input to CustoPorUnidadeDeArea, so the per-area cost comes from the exact total.
        /// Decimal.Round with two places rounds halves to even: 2.345 becomes 2.34 and 2.355
        /// becomes 2.36. IdServico is not assigned here and keeps its previous value.
        /// </summary>
        public void Atualiza(ItemDTO itemDTO, ColunaDTO colunaDTO, Decimal coeficienteDeUso, Int32 idContaContabil, Int32 idVersao)
        {
            Decimal custoTotalDaCelula = itemDTO.CustoTotalDaCelula(coeficienteDeUso, colunaDTO.Preco);

            this.AreaInformada = Decimal.Round(itemDTO.AreaInformada, 2);
            this.CoeficienteDeUso = coeficienteDeUso;
            this.CustoVariavelTotal = Decimal.Round(custoTotalDaCelula, 2);
            this.CustoPorUnidadeDeArea = Decimal.Round(itemDTO.CustoPorUnidadeDeArea(custoTotalDaCelula), 2);
            this.IdContaContabil = idContaContabil;
            this.IdItemDeEstoque = colunaDTO.IdItemDeEstoque;
            this.IdLavoura = itemDTO.IdLavoura;
            this.IdVersao = idVersao;
            // Each call through this method sets one application, whatever the inputs.
            this.NumeroDeAplicacoes = 1;
            // The column price is stored unrounded, unlike the three rounded amounts above.
            this.PrecoDeCompra = colunaDTO.Preco;
        }

        /// <summary>
        /// Keeps the rounded area and the keys, zeroes the coefficient and every cost amount,
        /// clears both item and service ids and sets applications to zero. On a row already in that
        /// state, only the area or keys that changed reach Atualizou.
        /// </summary>
        public void AtualizaSomenteArea(ItemDTO itemDTO, Int32 idContaContabil, Int32 idVersao)
        {
            this.AreaInformada = Decimal.Round(itemDTO.AreaInformada, 2);
            this.CoeficienteDeUso = Decimal.Zero;
            this.CustoPorUnidadeDeArea = Decimal.Zero;
            this.CustoVariavelTotal = Decimal.Zero;
            this.IdContaContabil = idContaContabil;
            this.IdItemDeEstoque = null;
            this.IdServico = null;
            this.IdLavoura = itemDTO.IdLavoura;
            this.IdVersao = idVersao;
            this.NumeroDeAplicacoes = 0;
            this.PrecoDeCompra = Decimal.Zero;
        }
    }
}
