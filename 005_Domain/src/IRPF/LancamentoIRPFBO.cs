using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Domain.interfaces;
using Infra.TypeExtension;

namespace Domain.IRPF
{
    /// <summary>
    /// An income-tax (IRPF) entry derived from an accounting entry (IdOrigem): its partidas post
    /// to IRPF accounts and name the accounting entry and partida they came from (the provision).
    /// The entry follows later changes of its accounting entry (OrigemChanged), and each partida
    /// those of its accounting partida.
    /// </summary>
    public class LancamentoIRPFBO : BasicBO
    {
        public LancamentoIRPFBO(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        public DateTime DataReferencia { get; set; }

        public string Historico { get; set; }

        public int IdEmpresa { get; set; }

        public int IdOrigem { get; set; }

        public string NumeroDocumento { get; set; }

        public decimal Valor { get; set; }

        public List<Partida> Partidas { get; } = new List<Partida>();

        public List<Partida> Debitos => Partidas.Where(p => p.ValorDebito.HasValue).ToList();

        public List<Partida> Creditos => Partidas.Where(p => p.ValorCredito.HasValue).ToList();

        /// <summary>
        /// Follows the accounting entry the IRPF entry came from: its Id (given at submit), date,
        /// history (up to 150 characters) and document number.
        /// </summary>
        public void OrigemChanged(object sender, PropertyChangedEventArgs e)
        {
            var origem = sender as ContabilidadeGerencial.LancamentoContabilBO;
            if (origem == null)
                return;

            switch (e.PropertyName)
            {
                case "Id":
                    IdOrigem = origem.Id;
                    break;
                case "DataReferencia":
                    if (origem.DataReferencia.HasValue)
                        DataReferencia = origem.DataReferencia.Value;
                    break;
                case "Historico":
                    Historico = origem.Historico.Truncate(150);
                    break;
                case "NumeroDocumento":
                    NumeroDocumento = origem.NumeroDocumento;
                    break;
            }
        }

        public void AdicionaPartida(Partida partida)
        {
            partida.Repositorio = partida.Repositorio ?? repositorio;
            Partidas.Add(partida);
        }

        /// <summary>
        /// Scales the debits so that they add up to valor, each rounded to two decimal places;
        /// the cents left by rounding go to the largest debit. Nothing changes when the debits
        /// add up to zero.
        /// </summary>
        public void AjustaDebitos(decimal valor)
        {
            ajusta(Debitos, p => p.ValorDebito.Value, (p, v) => p.ValorDebito = v, valor);
        }

        /// <summary>
        /// Same as AjustaDebitos for the credits.
        /// </summary>
        public void AjustaCreditos(decimal valor)
        {
            ajusta(Creditos, p => p.ValorCredito.Value, (p, v) => p.ValorCredito = v, valor);
        }

        private static void ajusta(List<Partida> partidas, Func<Partida, decimal> valor, Action<Partida, decimal?> atribui, decimal total)
        {
            decimal atual = partidas.Sum(valor);
            if (atual == 0m)
                return;

            foreach (Partida partida in partidas)
                atribui(partida, decimal.Round(valor(partida) * total / atual, 2));

            decimal diferenca = total - partidas.Sum(valor);
            if (diferenca != 0m)
            {
                Partida maior = partidas.OrderByDescending(p => Math.Abs(valor(p))).First();
                atribui(maior, valor(maior) + diferenca);
            }
        }

        /// <summary>
        /// Removes the partidas whose debit and credit are both empty or zero.
        /// </summary>
        public void RemovePartidasZeradas()
        {
            Partidas.RemoveAll(p => (p.ValorDebito ?? 0m) == 0m && (p.ValorCredito ?? 0m) == 0m);
        }

        /// <summary>
        /// Merges the partidas of the same side that post to the same IRPF account for the same
        /// client, rural property and history, summing their values; the first of each group
        /// keeps the sum.
        /// </summary>
        public void ConsolidaPartidas()
        {
            consolida(Debitos, p => p.ValorDebito, (p, v) => p.ValorDebito = v);
            consolida(Creditos, p => p.ValorCredito, (p, v) => p.ValorCredito = v);
        }

        private void consolida(List<Partida> partidas, Func<Partida, decimal?> valor, Action<Partida, decimal?> atribui)
        {
            var grupos = partidas.GroupBy(p => new { p.IdContaIRPF, p.IdClienteFornecedor, p.IdImovelRural, p.Historico, p.HistoricoComplementar })
                                 .Where(g => g.Count() > 1).ToList();

            foreach (var grupo in grupos)
            {
                Partida primeira = grupo.First();
                atribui(primeira, grupo.Sum(p => valor(p) ?? 0m));
                foreach (Partida outra in grupo.Skip(1).ToList())
                    Partidas.Remove(outra);
            }
        }

        public class Partida : BasicBO
        {
            public int IdContaIRPF { get; set; }

            public int? IdClienteFornecedor { get; set; }

            public int? IdImovelRural { get; set; }

            public string Historico { get; set; }

            public string HistoricoComplementar { get; set; }

            /// <summary>
            /// The accounting entry and partida this partida came from; 0 when it has none (a
            /// retention of the title).
            /// </summary>
            public int IdLancamentoProvisao { get; set; }

            public int IdPartidaProvisao { get; set; }

            public decimal? ValorDebito { get; set; }

            public decimal? ValorCredito { get; set; }

            /// <summary>
            /// Follows the accounting partida it came from: its Id and its entry's Id, both given
            /// at submit.
            /// </summary>
            public void OrigemChanged(object sender, PropertyChangedEventArgs e)
            {
                var origem = sender as ContabilidadeGerencial.LancamentoContabilBO.Partida;
                if (origem == null)
                    return;

                switch (e.PropertyName)
                {
                    case "Id":
                        IdPartidaProvisao = origem.Id;
                        break;
                    case "IdLancamento":
                        IdLancamentoProvisao = origem.IdLancamento;
                        break;
                }
            }
        }
    }
}
