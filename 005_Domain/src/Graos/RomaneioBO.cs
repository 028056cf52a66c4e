using System;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;

namespace Domain.Graos
{
    /// <summary>
    /// A grain delivery slip as RomaneioValidator compares it: its agricultural year, harvest and
    /// product, and the numbers of its origin and destination slips and invoices. The year and
    /// the stock item are loaded through the repository on first use.
    /// </summary>
    public class RomaneioBO : BasicBO
    {
        private AnoAgricolaBO anoAgricola;
        private ItemDeEstoqueBO itemDeEstoque;

        public int IdAnoAgricola { get; set; }
        public string Safra { get; set; }
        public int IdItemDeEstoque { get; set; }
        public string InscricaoEstadual { get; set; }
        public int? NumeroRomaneioOrigem { get; set; }
        public string NumeroNotaFiscalOrigem { get; set; }
        public int? IdCliente { get; set; }
        public int? IdLocalDestino { get; set; }
        public int? NumeroRomaneioDestino { get; set; }
        public string NumeroNotaFiscalDestino { get; set; }

        /// <summary>
        /// Throws when the year is not registered.
        /// </summary>
        public AnoAgricolaBO AnoAgricola
        {
            get
            {
                if (anoAgricola == null || anoAgricola.Id != IdAnoAgricola)
                {
                    anoAgricola = this.repositorio.AnosAgricolas.ConsultaAno(IdAnoAgricola)
                                  ?? throw new Exception(string.Format("Ano agrícola {0} não encontrado!", IdAnoAgricola));
                }
                return anoAgricola;
            }
        }

        /// <summary>
        /// Throws when the stock item is not registered.
        /// </summary>
        public ItemDeEstoqueBO ItemDeEstoque
        {
            get
            {
                if (itemDeEstoque == null || itemDeEstoque.Id != IdItemDeEstoque)
                {
                    itemDeEstoque = this.repositorio.ItensDeEstoque.Consulta(IdItemDeEstoque)
                                    ?? throw new Exception(string.Format("Item de estoque {0} não encontrado!", IdItemDeEstoque));
                }
                return itemDeEstoque;
            }
        }
    }
}
