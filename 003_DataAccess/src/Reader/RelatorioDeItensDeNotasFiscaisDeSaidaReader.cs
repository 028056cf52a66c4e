/*
 * Builds a report of outgoing invoices and their items for an emission-date range. Item rows,
 * which repeat the invoice header on every line, are grouped by invoice id. Each group becomes one
 * invoice whose header fields are copied from its first item. Volume rows are loaded per invoice
 * and paired with the items by position. The report is a new object on every call, so calls do not
 * share results.
 */
using DataAccess.Entity;
using DataTransfer.DTO;
using System;
using System.Linq;

namespace DataAccess.Reader
{
    public partial class RelatorioDeItensDeNotasFiscaisDeSaidaReader : BasicReader
    {
        /// <summary>
        /// One flat row per invoice item. The invoice, company and customer fields are repeated on
        /// every row, which is why GeraRelatorio can rebuild the header from any one item of a
        /// group.
        /// </summary>
        private class Item
        {
            public int IdNota { get; set; }
            public int IdItem { get; set; }
            public DateTime DataDeEmissao { get; set; }
            public string NumeroNotaFiscal { get; set; }
            public string SerieNotaFiscal { get; set; }
            public string AnoFormatado { get; set; }
            public string RazaoSocialDaEmpresa { get; set; }
            public int IdEmpresa { get; set; }
            public string NomeDaEmpresa { get; set; }
            public string NumeroDaEmpresa { get; set; }
            public string NomeDaNatureza { get; set; }
            public string CnpjCliente { get; set; }
            public string CpfCliente { get; set; }
            public int IdCliente { get; set; }
            public string NomeDoCliente { get; set; }
            public string NomeFantasiaDoCliente { get; set; }
            public string PlacaDoVeiculo { get; set; }
            public string NomeDaUnidadeDeNegocio { get; set; }
            public string Observacoes { get; set; }
            public int? CfopSaida { get; set; }
            public string CodigoNcm { get; set; }
            public string NomeDoLocalDeArmazenagem { get; set; }
            public int IdGrupoDeEstoque { get; set; }
            public string NomeDoGrupoDeEstoque { get; set; }
            public int IdItemDeEstoque { get; set; }
            public string NomeDoItemDeEstoque { get; set; }
            public string DiscriminacaoDoItem { get; set; }
            public string UnidadeDeMedida { get; set; }
            public decimal Quantidade { get; set; }
            public decimal ValorUnitario { get; set; }
            public decimal ValorTotal { get; set; }
            public decimal ValorLiquido { get; set; }
        }

        /// <summary>
        /// One volume row tagged with its invoice id. Quantidade is nullable, and that null passes
        /// straight through to the report.
        /// </summary>
        private class Volume
        {
            public int Id { get; set; }
            public int IdNota { get; set; }
            public int? Quantidade { get; set; }
        }

        /// <summary>
        /// Created once per reader instance. GeraRelatorio does not use it; each call builds and
        /// returns its own report.
        /// </summary>
        private readonly RelatorioDeItensDeNotasFiscaisDeSaidaDTO relatorio = new RelatorioDeItensDeNotasFiscaisDeSaidaDTO
        {
            Notas = new System.Collections.Generic.List<RelatorioDeItensDeNotasFiscaisDeSaidaDTO.NotaDTO>()
        };

        /// <summary>
        /// This is an inner join, so volumes whose IdNota matches no invoice are dropped. No date
        /// filter is applied here, so the volumes of every invoice are loaded, whatever the report
        /// range.
        /// </summary>
        private IQueryable<Volume> QueryVolumes
        {
            get
            {
                var volumes = Db.GetTable<VolumeDeNotaFiscalDeSaidaEntity>();
                var notas = Db.GetTable<NotaFiscalDeSaidaEntity>();

                return volumes
                    .Join(
                        notas,
                        volume => volume.IdNota,
                        nota => nota.Id,
                        (volume, nota) => new Volume
                        {
                            Id = volume.Id,
                            IdNota = nota.Id,
                            Quantidade = volume.Quantidade
                        }
                    );
            }
        }

        public RelatorioDeItensDeNotasFiscaisDeSaidaDTO GeraRelatorio(DateTime dataInicial, DateTime dataFinal)
        {  
            var relatorio = new RelatorioDeItensDeNotasFiscaisDeSaidaDTO
            {
                Notas = new System.Collections.Generic.List<RelatorioDeItensDeNotasFiscaisDeSaidaDTO.NotaDTO>()
            };
            // Both bounds are inclusive. If dataFinal is a date at midnight, items emitted later
            // that same day fall outside the range. Invoices appear in the report in the order
            // their first item arrives from the query.
            var itensPorNota = QueryItens.Where(i => i.DataDeEmissao >= dataInicial && i.DataDeEmissao <= dataFinal).ToLookup(i => i.IdNota);
            // Indexing a lookup with a key it lacks yields an empty sequence. An invoice with no
            // volumes therefore gets an empty list rather than an error.
            var volumesPorNota = QueryVolumes.ToLookup(v => v.IdNota);

            foreach (var grupoDeItensDeUmaNota in itensPorNota)
            {
                // Sorting items by IdItem and volumes by Id gives both lists a stable order, which
                // the positional pairing below depends on.
                var itens = grupoDeItensDeUmaNota.OrderBy(i => i.IdItem).ToList();
                var volumes = volumesPorNota[grupoDeItensDeUmaNota.Key].OrderBy(v => v.Id).ToList();
                // Every lookup group has at least one element, so First cannot fail here.
                var primeiroItemDaNota = itens.First();
                var nota = new RelatorioDeItensDeNotasFiscaisDeSaidaDTO.NotaDTO
                {
                    AnoFormatado = primeiroItemDaNota.AnoFormatado,
                    CnpjCliente = primeiroItemDaNota.CnpjCliente,
                    CpfCliente = primeiroItemDaNota.CpfCliente,
                    DataDeEmissao = primeiroItemDaNota.DataDeEmissao,
                    Id = primeiroItemDaNota.IdNota,
                    IdCliente = primeiroItemDaNota.IdCliente,
                    IdEmpresa = primeiroItemDaNota.IdEmpresa,
                    NomeDaEmpresa = primeiroItemDaNota.NomeDaEmpresa,
                    NomeDaNatureza = primeiroItemDaNota.NomeDaNatureza,
                    NomeDaUnidadeDeNegocio = primeiroItemDaNota.NomeDaUnidadeDeNegocio,
                    NomeDoCliente = primeiroItemDaNota.NomeDoCliente,
                    NomeFantasiaDoCliente = primeiroItemDaNota.NomeFantasiaDoCliente,
                    NumeroDaEmpresa = primeiroItemDaNota.NumeroDaEmpresa,
                    NumeroNotaFiscal = primeiroItemDaNota.NumeroNotaFiscal,
                    Observacoes = primeiroItemDaNota.Observacoes,
                    PlacaDoVeiculo = primeiroItemDaNota.PlacaDoVeiculo,
                    RazaoSocialDaEmpresa = primeiroItemDaNota.RazaoSocialDaEmpresa,
                    SerieNotaFiscal = primeiroItemDaNota.SerieNotaFiscal,
                    Itens = new System.Collections.Generic.List<RelatorioDeItensDeNotasFiscaisDeSaidaDTO.ItemDTO>()
                };
                // The invoice is added before its items are filled in. Because it is the same
                // object, the items still show up in the report.
                relatorio.Notas.Add(nota);

                for (int i = 0; i < itens.Count; i++)
                {
                    var item = itens.ElementAt(i);
                    // Items and volumes are matched by index. With 3 items and 2 volumes, the
                    // third item gets a null Volume. With 2 items and 3 volumes, the third volume
                    // is not used.
                    var volume = volumes.ElementAtOrDefault(i);
                    var itemDaNota = new RelatorioDeItensDeNotasFiscaisDeSaidaDTO.ItemDTO
                    {
                        CfopSaida = item.CfopSaida,
                        CodigoNcm = item.CodigoNcm,
                        DiscriminacaoDoItem = item.DiscriminacaoDoItem,
                        Id = item.IdItem,
                        IdGrupoDeEstoque = item.IdGrupoDeEstoque,
                        IdItemDeEstoque = item.IdItemDeEstoque,
                        NomeDoGrupoDeEstoque = item.NomeDoGrupoDeEstoque,
                        NomeDoItemDeEstoque = item.NomeDoItemDeEstoque,
                        NomeDoLocalDeArmazenagem = item.NomeDoLocalDeArmazenagem,
                        Quantidade = item.Quantidade,
                        UnidadeDeMedida = item.UnidadeDeMedida,
                        Volume = volume?.Quantidade,
                        ValorLiquido = item.ValorLiquido,
                        ValorTotal = item.ValorTotal,
                        ValorUnitario = item.ValorUnitario
                    };
                    nota.Itens.Add(itemDaNota);
                }
            }

            return relatorio;
        }
    }
}
