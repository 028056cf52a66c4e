using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Evento;

namespace Domain.Estoques
{
    /// <summary>
    /// Stock card of an item at a storage location and lot (a null lot is the stock kept without
    /// lot, so every movement belongs to exactly one card): the balance before DataInicial and the
    /// movements from that date on. New movements are added to Itens and Recalcula values them;
    /// the repository's SalvaFicha writes them back.
    /// </summary>
    public class FichaDeEstoqueBO : BasicBO
    {
        /// <summary>
        /// Identifies a card: location, item and lot (null for the stock kept without lot).
        /// </summary>
        public class Chave
        {
            public int IdLocalDeArmazenagem { get; set; }

            public int IdItemDeEstoque { get; set; }

            public int? IdLote { get; set; }
        }

        /// <summary>
        /// One movement of the card (a MovimentoDeEstoque row; Id is the movement's). Entries keep
        /// the value their document gave them; exits are valued by Recalcula at the average cost.
        /// </summary>
        public class Item : BasicBO
        {
            public DateTime DataEHora { get; set; }

            public DateTime DataReferencia { get; set; }

            public string Historico { get; set; }

            public int IdItemDeEstoque { get; set; }

            public int IdLocalDeArmazenagem { get; set; }

            public int? IdLote { get; set; }

            public string Origem { get; set; }

            public int IdOrigem { get; set; }

            public int IdUnidadeDeMedida { get; set; }

            public int IdUnidadeDeVolume { get; set; }

            public int IdUsuario { get; set; }

            public decimal Multiplo { get; set; }

            /// <summary>
            /// "ENTRADA" or "SAIDA", as in MovimentoDeEstoque.
            /// </summary>
            public string Natureza { get; set; }

            public decimal NumeroDeVolumes { get; set; }

            public string NumeroDocumento { get; set; }

            /// <summary>
            /// Quantity in the item's stock unit.
            /// </summary>
            public decimal QuantidadeMovimento { get; set; }

            public decimal ValorMovimento { get; set; }

            /// <summary>
            /// Average cost of the card right after this movement.
            /// </summary>
            public decimal CustoMedio { get; set; }

            public bool IsEntrada => Natureza == "ENTRADA";

            public bool IsSaida => Natureza == "SAIDA";
        }

        private ItemDeEstoqueBO itemDeEstoque;

        public int IdLocalDeArmazenagem { get; set; }

        public int IdItemDeEstoque { get; set; }

        public int? IdLote { get; set; }

        /// <summary>
        /// Movements dated before this day are summed into the opening balance.
        /// </summary>
        public DateTime DataInicial { get; set; }

        public decimal QuantidadeInicial { get; set; }

        public decimal ValorInicial { get; set; }

        /// <summary>
        /// ValorInicial over QuantidadeInicial, 4 places; 0 when the opening quantity is 0.
        /// </summary>
        public decimal CustoMedioInicial => QuantidadeInicial == 0M ? 0M : Math.Round(ValorInicial / QuantidadeInicial, 4);

        public List<Item> Itens { get; } = new List<Item>();

        /// <summary>
        /// Average cost of the last movement that has one, or the opening average cost.
        /// </summary>
        public decimal UltimoCustoMedioDiferenteDeZero
        {
            get
            {
                var ultimo = ordenados().LastOrDefault(i => i.CustoMedio != 0M);
                return ultimo != null ? ultimo.CustoMedio : CustoMedioInicial;
            }
        }

        public ItemDeEstoqueBO ItemDeEstoque
        {
            get
            {
                if (itemDeEstoque != null)
                {
                    return itemDeEstoque;
                }
                itemDeEstoque = repositorio.ItensDeEstoque.Consulta(IdItemDeEstoque);
                if (itemDeEstoque == null)
                {
                    throw new Exception($"Item de estoque {IdItemDeEstoque} não encontrado!");
                }
                itemDeEstoque.Repositorio = itemDeEstoque.Repositorio ?? repositorio;
                return itemDeEstoque;
            }
        }

        /// <summary>
        /// Movements in card order: by reference date, the day's entries before its exits, stored
        /// movements in the order they were made, then the new ones in the order they were added.
        /// </summary>
        private IEnumerable<Item> ordenados()
        {
            return Itens.OrderBy(i => i.DataReferencia.Date)
                        .ThenBy(i => i.IsEntrada ? 0 : 1)
                        .ThenBy(i => i.Id == 0 ? 1 : 0)
                        .ThenBy(i => i.Id);
        }

        private static decimal custoMedio(decimal quantidade, decimal valor)
        {
            return quantidade == 0M ? 0M : Math.Round(valor / quantidade, 4);
        }

        /// <summary>
        /// Recomputes, movement by movement from the opening balance, the running balance and the
        /// weighted average cost: an entry adds its quantity and value and gives the new average;
        /// an exit is valued at the average of that moment (rounded to cents; the exit that empties
        /// the card takes the whole remaining value). Throws when an exit exceeds the balance or a
        /// movement is dated before DataInicial.
        /// Returns one event when the card's final balance or average cost changed, none otherwise.
        /// </summary>
        public List<EventoBO> Recalcula()
        {
            var eventos = new List<EventoBO>();

            // The state before: the opening balance plus the stored movements as they were saved.
            var quantidadeAnterior = QuantidadeInicial;
            var valorAnterior = ValorInicial;
            foreach (var item in Itens.Where(i => i.Id != 0))
            {
                quantidadeAnterior += item.IsSaida ? -item.QuantidadeMovimento : item.QuantidadeMovimento;
                valorAnterior += item.IsSaida ? -item.ValorMovimento : item.ValorMovimento;
            }
            // The average cost is the one the last movement carries (the opening one without any).
            var custoMedioAnterior = ordenados().LastOrDefault(i => i.Id != 0)?.CustoMedio ?? CustoMedioInicial;

            var quantidade = QuantidadeInicial;
            var valor = ValorInicial;
            var custo = CustoMedioInicial;
            DateTime? dataDaPrimeiraAlteracao = null;

            foreach (var item in ordenados().ToList())
            {
                var custoSalvo = item.CustoMedio;
                var valorSalvo = item.ValorMovimento;

                // The opening balance already holds everything before DataInicial, so a movement
                // dated earlier could not be valued in its place.
                if (item.DataReferencia.Date < DataInicial.Date)
                {
                    throw new Exception($"Movimento de {item.DataReferencia:dd/MM/yyyy} anterior ao início da ficha de estoque do item {descricaoDoItem()} ({DataInicial:dd/MM/yyyy})!");
                }

                item.IdLocalDeArmazenagem = IdLocalDeArmazenagem;
                item.IdItemDeEstoque = IdItemDeEstoque;
                item.IdLote = IdLote;

                if (item.IsEntrada)
                {
                    quantidade += item.QuantidadeMovimento;
                    valor += item.ValorMovimento;
                    // An entry of value only on an empty card keeps the cost it had.
                    if (quantidade != 0M)
                    {
                        custo = custoMedio(quantidade, valor);
                    }
                    item.CustoMedio = custo;
                }
                else if (item.IsSaida)
                {
                    if (item.QuantidadeMovimento > quantidade)
                    {
                        throw new Exception($"Saldo insuficiente do item {descricaoDoItem()} no local {IdLocalDeArmazenagem}{(IdLote == null ? "" : " lote " + IdLote)} em {item.DataReferencia:dd/MM/yyyy}! Saldo: {quantidade:0.####}, saída: {item.QuantidadeMovimento:0.####}");
                    }
                    item.CustoMedio = custo;
                    item.ValorMovimento = item.QuantidadeMovimento == quantidade ? valor : Math.Round(item.QuantidadeMovimento * custo, 2);
                    quantidade -= item.QuantidadeMovimento;
                    valor -= item.ValorMovimento;
                }
                else
                {
                    throw new Exception($"Natureza de movimento de estoque inválida: {item.Natureza}!");
                }

                if (item.Id == 0 || item.CustoMedio != custoSalvo || item.ValorMovimento != valorSalvo)
                {
                    if (dataDaPrimeiraAlteracao == null || item.DataReferencia.Date < dataDaPrimeiraAlteracao)
                    {
                        dataDaPrimeiraAlteracao = item.DataReferencia.Date;
                    }
                }
            }

            var custoMedioFinal = custo;
            if (quantidade != quantidadeAnterior || valor != valorAnterior || custoMedioFinal != custoMedioAnterior)
            {
                eventos.Add(new EventoBO
                {
                    Tipo = custoMedioFinal != custoMedioAnterior ? EventoBO.AlteracaoDeCustoMedio : EventoBO.AlteracaoDeSaldo,
                    DataEHora = DateTime.Now,
                    IdLocalDeArmazenagem = IdLocalDeArmazenagem,
                    IdItemDeEstoque = IdItemDeEstoque,
                    IdLote = IdLote,
                    DataReferencia = dataDaPrimeiraAlteracao ?? DataInicial.Date,
                    QuantidadeAnterior = quantidadeAnterior,
                    Quantidade = quantidade,
                    ValorAnterior = valorAnterior,
                    Valor = valor,
                    CustoMedioAnterior = custoMedioAnterior,
                    CustoMedio = custoMedioFinal,
                    Repositorio = repositorio
                });
            }

            return eventos;
        }

        private string descricaoDoItem()
        {
            return repositorio == null ? IdItemDeEstoque.ToString() : IdItemDeEstoque + " - " + ItemDeEstoque.Nome;
        }
    }
}
