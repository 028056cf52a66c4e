/*
 * Defines the base query of the outgoing-invoice item report as a deferred IQueryable. Each item
 * row is joined to its invoice and, through it, to the operation nature, company and customer. It
 * is also joined to its stock item, stock group and unit of measure, with storage location,
 * business unit, agricultural year and company address joined optionally. The result is flattened
 * into Item rows. Because this is a query and not a list, nothing reaches the database until a
 * caller adds its own conditions and enumerates it.
 */
using System.Linq;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    public partial class RelatorioDeItensDeNotasFiscaisDeSaidaReader
    {
        /// <summary>
        /// One row per invoice item with a stock item, with its invoice's header. The storage
        /// location, business unit, agricultural year and company address are optional (left
        /// joins); the item's description is its specification text.
        /// </summary>
        private IQueryable<Item> QueryItens
        {
            // Each read builds a fresh query expression, so callers compose their filters on their
            // own copy.
            get
            {
                // The inner joins remove items whose IdItem or IdUnidadeDeMedida is null or
                // matches no row, and invoices whose nature, company or customer is missing. The
                // address is joined by company id alone, so a company with two address rows yields
                // each of its items twice.
                return from item in Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>()
                       join nota in Db.GetTable<NotaFiscalDeSaidaEntity>() on item.IdNota equals nota.Id
                       join natureza in Db.GetTable<NaturezaDeOperacaoEntity>() on nota.IdNaturezaDeOperacao equals natureza.Id
                       join empresa in Db.GetTable<EmpresaEntity>() on nota.IdEmpresa equals empresa.Id
                       join cliente in Db.GetTable<ClienteFornecedorEntity>() on nota.IdCliente equals cliente.Id
                       join itemDeEstoque in Db.GetTable<ItemDeEstoqueEntity>() on item.IdItem equals (int?)itemDeEstoque.Id
                       join grupo in Db.GetTable<GrupoDeEstoqueEntity>() on itemDeEstoque.IdGrupoDeEstoque equals grupo.Id
                       join unidade in Db.GetTable<UnidadeDeMedidaEntity>() on item.IdUnidadeDeMedida equals (int?)unidade.Id
                       join l in Db.GetTable<LocalDeArmazenagemEntity>() on item.IdLocalDeArmazenagem equals (int?)l.Id into locais
                       from local in locais.DefaultIfEmpty()
                       join u in Db.GetTable<UnidadeDeNegocioEntity>() on item.IdUnidadeDeNegocio equals (int?)u.Id into unidadesDeNegocio
                       from unidadeDeNegocio in unidadesDeNegocio.DefaultIfEmpty()
                       join a in Db.GetTable<AnoAgricolaEntity>() on nota.IdAnoAgricola equals (int?)a.Id into anos
                       from ano in anos.DefaultIfEmpty()
                       join e in Db.GetTable<EnderecoDeEmpresaEntity>() on nota.IdEmpresa equals e.IdEmpresa into enderecos
                       from endereco in enderecos.DefaultIfEmpty()
                       select new Item
                       {
                           // Fields from left-joined rows (year, address number, business unit,
                           // location) are empty when that row is absent. DiscriminacaoDoItem
                           // takes the invoice item's own specification text; the stock item's
                           // name travels separately in NomeDoItemDeEstoque.
                           IdNota = nota.Id,
                           IdItem = item.Id,
                           DataDeEmissao = nota.DataDeEmissao,
                           NumeroNotaFiscal = nota.NumeroNotaFiscal,
                           SerieNotaFiscal = nota.SerieNotaFiscal,
                           AnoFormatado = ano.AnoFormatado,
                           RazaoSocialDaEmpresa = empresa.RazaoSocial,
                           IdEmpresa = empresa.Id,
                           NomeDaEmpresa = empresa.Nome,
                           NumeroDaEmpresa = endereco.Numero,
                           NomeDaNatureza = natureza.Nome,
                           CnpjCliente = cliente.Cnpj,
                           CpfCliente = cliente.Cpf,
                           IdCliente = cliente.Id,
                           NomeDoCliente = cliente.Nome,
                           NomeFantasiaDoCliente = cliente.NomeFantasia,
                           PlacaDoVeiculo = nota.PlacaDoVeiculo,
                           NomeDaUnidadeDeNegocio = unidadeDeNegocio.Nome,
                           Observacoes = nota.Observacoes,
                           CfopSaida = item.CfopSaida,
                           CodigoNcm = itemDeEstoque.CodigoNcm,
                           NomeDoLocalDeArmazenagem = local.Nome,
                           IdGrupoDeEstoque = grupo.Id,
                           NomeDoGrupoDeEstoque = grupo.Nome,
                           IdItemDeEstoque = itemDeEstoque.Id,
                           NomeDoItemDeEstoque = itemDeEstoque.Nome,
                           DiscriminacaoDoItem = item.Especificacoes,
                           UnidadeDeMedida = unidade.Abreviatura,
                           Quantidade = item.Quantidade,
                           ValorUnitario = item.ValorUnitario,
                           ValorTotal = item.ValorTotal,
                           ValorLiquido = item.ValorLiquido
                       };
            }
        }
    }
}
