/*
 * Requests the instalments of one purchase order, carrying the caller's name, password and
 * computer name, plus instalments whose due dates arrive as strings.
 */
using Infra.TypeExtension;
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class ParcelasDeOrdemDeCompraIntegracaoRequestDTO
    {
        public int IdOrdem { get; set; }
        public UsuarioDTO Usuario { get; set; }
        public List<ParcelaDTO> Parcelas { get; set; }

        public class ParcelaDTO
        {
            public int NumeroParcela { get; set; }
            public string DataVencimento { get; set; }
            /// <summary>
            /// Parsed from DataVencimento on every read through the ToDateTime extension. Whenever
            /// that returns null, the property yields DateTime.MinValue instead of failing.
            /// </summary>
            public DateTime DataVencimentoConvertida { get { return DataVencimento.ToDateTime() ?? DateTime.MinValue; } }
            public string MesDeReferencia { get; set; }
            public decimal Valor { get; set; }
        }

        public class UsuarioDTO
        {
            public string Nome { get; set; }
            public string Senha { get; set; }
            public string NomeDoComputador { get; set; }
        }
    }
}
