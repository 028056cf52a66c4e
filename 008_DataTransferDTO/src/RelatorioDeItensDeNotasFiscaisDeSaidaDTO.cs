/*
 * Carries the outgoing-invoice item report as a two-level tree. Notas holds one NotaDTO per
 * invoice, with its issuing company, nature, client, vehicle and business unit, and each NotaDTO
 * holds its ItemDTO lines. Neither list is initialised here, so a freshly built object has null
 * lists, and whoever fills the report must create them.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Report of the items of the outgoing invoices issued in a period, grouped by invoice.
    /// </summary>
    public class RelatorioDeItensDeNotasFiscaisDeSaidaDTO
    {
        public List<NotaDTO> Notas { get; set; }

        public class NotaDTO
        {
            public int Id { get; set; }
            public DateTime DataDeEmissao { get; set; }
            public string NumeroNotaFiscal { get; set; }
            public string SerieNotaFiscal { get; set; }
            public string AnoFormatado { get; set; }
            public int IdEmpresa { get; set; }
            public string RazaoSocialDaEmpresa { get; set; }
            public string NomeDaEmpresa { get; set; }
            public string NumeroDaEmpresa { get; set; }
            public string NomeDaNatureza { get; set; }
            public int IdCliente { get; set; }
            /// <summary>
            /// The client's CNPJ and CPF are separate strings, and either may be null.
            /// </summary>
            public string CnpjCliente { get; set; }
            public string CpfCliente { get; set; }
            public string NomeDoCliente { get; set; }
            public string NomeFantasiaDoCliente { get; set; }
            public string PlacaDoVeiculo { get; set; }
            public string NomeDaUnidadeDeNegocio { get; set; }
            public string Observacoes { get; set; }
            public List<ItemDTO> Itens { get; set; }
        }

        public class ItemDTO
        {
            public int Id { get; set; }
            /// <summary>
            /// CfopSaida and Volume are nullable, so an item may have no CFOP or no volume.
            /// </summary>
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
            public int? Volume { get; set; }
            /// <summary>
            /// Unit value, total and net value are separate fields, and nothing here derives one
            /// from another.
            /// </summary>
            public decimal ValorUnitario { get; set; }
            public decimal ValorTotal { get; set; }
            public decimal ValorLiquido { get; set; }
        }
    }
}
