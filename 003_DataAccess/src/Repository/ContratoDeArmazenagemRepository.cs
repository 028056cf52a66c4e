/*
 * Reads and writes storage contracts and their products through the LINQ to SQL context `Db`,
 * projecting entity rows into business objects and mapping them back on save. `Salva` writes the
 * contract and submits it, then reconciles the stored product rows against the object's
 * `Produtos`. `Exclui` and the product changes from `Salva` are only queued, so they reach the
 * database on a later `SubmitChanges`. `ValidaLimitesDeQuantidade` checks stock movements against
 * active contracts. It computes net additions per location and item, then the contracted limits,
 * then the stored balances, and throws one exception listing every pair whose balance exceeds its
 * limit plus a system tolerance percentage.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using DataAccess.Entity;
using Domain.entity;
using Domain.Graos;
using Domain.interfaces;
using System.Text;
using DataAccess.Context;
using Domain.Estoques;

namespace DataAccess.Repository
{
    public class ContratoDeArmazenagemRepository : RepositoryBase , IContratoDeArmazenagemRepository
    {
        /// <summary>
        /// Used only to read the tolerance parameter. Item and location data come from `Db`
        /// instead.
        /// </summary>
        private readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// Returns an unexecuted query, so filters that callers add (as `Consulta` does) are folded
        /// into the SQL before any row is read.
        /// </summary>
        public IQueryable<ContratoDeArmazenagemBO> QueryContratos
        {
            get
            {
                return
                    from ContratoDeArmazenagemEntity contrato
                    in Db.GetTable<ContratoDeArmazenagemEntity>()
                    select new ContratoDeArmazenagemBO
                    {
                        Ativo = contrato.Ativo,
                        Data = contrato.Data,
                        Id = contrato.Id,
                        IdAnoAgricola = contrato.IdAnoAgricola,
                        IdCliente = contrato.IdCliente,
                        IdEmpresa = contrato.IdEmpresa,
                        IdLocalDeArmazenagem = contrato.IdLocalDeArmazenagem,
                        IdUnidadeDeNegocio = contrato.IdUnidadeDeNegocio,
                        Safra = contrato.Safra,
                        TimeStamp = contrato.TimeStamp
                    };
            }
        }

        /// <summary>
        /// Unexecuted like `QueryContratos`. Each row carries `IdContrato`, which `Consulta` and
        /// `calculaLimites` use to link products to their contract.
        /// </summary>
        public IQueryable<ContratoDeArmazenagemBO.ProdutoBO> QueryProdutos
        {
            get
            {
                return
                    from ProdutoDeContratoDeArmazenagemEntity produto
                    in Db.GetTable<ProdutoDeContratoDeArmazenagemEntity>()
                    select new ContratoDeArmazenagemBO.ProdutoBO
                    {
                        Id = produto.Id,
                        IdContrato = produto.IdContrato,
                        IdItemDeEstoque = produto.IdItemDeEstoque,
                        IdTabelaDeCustosDeRecepcao = produto.IdTabelaDeCustosDeRecepcao,
                        QuantidadeContratada = produto.QuantidadeContratada,
                        FormaDeCobrancaDosCustosDeRecepcao = produto.FormaDeCobrancaDosCustosDeRecepcao,
                        FormaDeCobrancaDosCustosDeArmazenagem = produto.FormaDeCobrancaDosCustosDeArmazenagem,
                        TaxaDeArmazenagem = produto.TaxaDeArmazenagem,
                        PercentagemDeQuebraTecnica = produto.PercentagemDeQuebraTecnica,
                        TimeStamp = produto.TimeStamp
                    };
            }
        }

        /// <summary>
        /// Returns null when no contract has this id. Otherwise it attaches the contract's
        /// products, ordered by `Id`, before returning it.
        /// </summary>
        public ContratoDeArmazenagemBO Consulta(int idContrato)
        {
            var contratoDeArmazenagem = QueryContratos
                .Where(c => c.Id == idContrato)
                .FirstOrDefault();

            if (contratoDeArmazenagem == null)
            {
                return null;
            }

            var produtos = QueryProdutos
                .Where(p => p.IdContrato == idContrato)
                .OrderBy(p => p.Id);

            contratoDeArmazenagem.AdicionaProdutos(produtos.ToList());

            return contratoDeArmazenagem;
        }

        /// <summary>
        /// Finds another contract on the same storage location, skipping `idContratoIgnorado`. The
        /// cast to `int?` makes `FirstOrDefault` return null rather than 0 when there is none. With
        /// several matches, no order is imposed, so which id comes back is not fixed.
        /// </summary>
        public int? ConsultaIdDoContratoDoLocal(int idLocalDeArmazenagem, int idContratoIgnorado)
        {
            var idsDosContratosConflitantes = Db.GetTable<ContratoDeArmazenagemEntity>()
                .Where(c => (c.IdLocalDeArmazenagem == idLocalDeArmazenagem) && (c.Id != idContratoIgnorado))
                .Select(c => (int?)c.Id);

            return idsDosContratosConflitantes.FirstOrDefault();
        }

        /// <summary>
        /// The contract is submitted before `salvaProdutos` runs, so the product query there by
        /// `contrato.Id` happens after the contract write. Product inserts, updates and deletes are
        /// queued but not submitted here.
        /// </summary>
        public void Salva(ContratoDeArmazenagemBO contrato)
        {
            salvaContrato(contrato);

            this.Db.SubmitChanges();

            salvaProdutos(contrato);
        }

        /// <summary>
        /// Throws when the id is missing. The delete is only queued, and nothing here touches
        /// product rows.
        /// </summary>
        public void Exclui(int idContrato)
        {
            var excluido = Db.GetTable<ContratoDeArmazenagemEntity>()
                .Cast<ContratoDeArmazenagemEntity>()
                .Where(c => c.Id == idContrato)
                .FirstOrDefault();

            if(excluido == null)
            {
                throw new Exception($"Contrato de armazenagem {idContrato} não encontrado!");
            }

            Db.GetTable<ContratoDeArmazenagemEntity>().DeleteOnSubmit(excluido);
        }

        /// <summary>
        /// True when any cost row exists for the contract's location and one of its product items.
        /// A contract with no products gives an empty item list, so no row can match.
        /// </summary>
        public bool ExistemCustosCalculados(ContratoDeArmazenagemBO contrato)
        {
            var idsItens = contrato.Produtos.Select(p => p.IdItemDeEstoque).ToList();

            return Db.GetTable<CustoDeArmazenagemEntity>()
                .Where(c => c.IdLocalDeArmazenagem == contrato.IdLocalDeArmazenagem && idsItens.Contains(c.IdItemDeEstoque))
                .Select(c => c.Id).Any();
        }

        /// <summary>
        /// Throws when movements would raise a location's balance of an item above the active
        /// contracts' total for that pair, plus tolerance. The local functions below read
        /// `acrescimos` and `limites` from this scope, so they must run in this order. Each early
        /// return means there is nothing to check: no net addition, or no active contract covering
        /// an added pair.
        /// </summary>
        public void ValidaLimitesDeQuantidade(IEnumerable<MovimentoDeEstoqueBO> novosMovimentos, IEnumerable<MovimentoDeEstoqueBO> movimentosOriginais = null)
        {
            var acrescimos = calculaAcrescimos();

            if (!acrescimos.Any()) return;

            var limites = calculaLimites();

            if (!limites.Any()) return;

            var tolerancia = repositorio.ParametrosDeSistema.ValorDeParametroAsDecimal("TOLERANCIA_LIMITE_CONTRATOS_DE_ARMAZENAGEM");

            var saldos = calculaSaldos();

            var errorBuilder = new StringBuilder();

            foreach (var limite in limites)
            {
                // With 1000 contracted and a tolerance of 5, this gives 1000 × 1.05 = 1050.000. A
                // balance of 1050.001 would then be reported.
                var limiteComTolerancia = decimal.Round(limite.QuantidadeContratada * (1 + (tolerancia / 100)), 3);

                // saldoNoLocal is the stored balance, which already holds these movements: the
                // callers submit them (and delete the originals) before this check.
                // The check is strict: a balance equal to the tolerant limit passes.
                var saldoNoLocal = saldos.TryGetValue((limite.IdLocal, limite.IdItem), out var saldo) ? saldo : 0;

                if (saldoNoLocal > limiteComTolerancia)
                {
                    errorBuilder.AppendLine($"O saldo de {limite.NomeDoItem} no local {limite.NomeDoLocal} passaria a {saldoNoLocal:#,##0.000} {limite.Unidade}, acima do limite do contrato de armazenagem: {limite.QuantidadeContratada:#,##0.000} {limite.Unidade} contratados + {tolerancia:#,##0.##}% de tolerância = {limiteComTolerancia:#,##0.000} {limite.Unidade}.");
                }
            }

            // All violations are gathered first, so one exception lists every offending location
            // and item, one per line.
            if (errorBuilder.Length > 0)
            {
                throw new Exception(errorBuilder.ToString());
            }

            // Nets the new movements against the originals per location and item. New entries
            // count positive and new exits negative, and the originals are reversed. Example: a
            // new entry of 10 replacing an original entry of 4 nets +6 and is kept. A pair netting
            // 0 or less is dropped, so changes that do not add stock are never checked.
            Dictionary<(int IdLocal, int IdItem), decimal> calculaAcrescimos()
            {
                //nas consultas de referência: sempre considerar origens: 'NotaFiscalDeFornecedor', 'Romaneio' e 'Ajuste'
                var origens = new[] { "NotaFiscalDeFornecedor", "Romaneio", "Ajuste" };

                return
                    (from elemento in
                        (novosMovimentos ?? Enumerable.Empty<MovimentoDeEstoqueBO>()).Where(m => origens.Contains(m.Origem))
                        .Select(m => new { m.IdLocal, m.IdItem, Quantidade = m.Natureza == "ENTRADA" ? m.Quantidade : -m.Quantidade })
                        .Concat
                        ((movimentosOriginais ?? Enumerable.Empty<MovimentoDeEstoqueBO>()).Where(m => origens.Contains(m.Origem))
                        .Select(m => new { m.IdLocal, m.IdItem, Quantidade = m.Natureza == "ENTRADA" ? -m.Quantidade : m.Quantidade }))
                     group elemento by (elemento.IdLocal, elemento.IdItem) into g
                     let acrescimo = g.Sum(e => e.Quantidade)
                     where acrescimo > 0
                     select new
                     {
                         g.Key,
                         Acrescimo = acrescimo
                     })
                     .ToDictionary(a => a.Key, a => a.Acrescimo);
            }

            // Sums `QuantidadeContratada` over the products of active contracts per location and
            // item, with display names and unit. Several active contracts on one pair add up to a
            // single limit. Filtering by separate location and item id lists lets in combinations
            // that had no addition, so the final in-memory filter keeps only pairs present in
            // `acrescimos`.
            List<Limite> calculaLimites()
            {
                var idsLocais = acrescimos.Keys.Select(k => k.Item1).Distinct().ToList();
                var idsItens = acrescimos.Keys.Select(k => k.Item2).Distinct().ToList();

                var produtos = this.QueryProdutos;

                var infos =
                    from produto in produtos
                    join contrato in this.QueryContratos on produto.IdContrato equals contrato.Id where contrato.Ativo == true
                    // The items (with their unit) and locations are read from this context: the
                    // repositories behind IRepositorio are not query sources.
                    join item in this.QueryItens on produto.IdItemDeEstoque equals item.Id
                    join local in this.QueryLocais on contrato.IdLocalDeArmazenagem equals local.Id
                    where idsLocais.Contains(contrato.IdLocalDeArmazenagem) && idsItens.Contains(item.Id)
                    select new
                    {
                        item.Id,
                        item.Nome,
                        item.UnidadeDeMedida,
                        IdLocal = local.Id,
                        NomeDoLocal = local.TipoLocal == "FORNECEDOR" ? "CLIENTE: " + local.Nome : local.Nome,
                        contrato.IdCliente,
                        produto.QuantidadeContratada
                    };

                // Rows come sorted by location name, then item name, which sets the order of the
                // lines in the exception.
                return (from i in infos
                        group i by new { i.IdLocal, i.NomeDoLocal, i.Id, i.Nome, i.UnidadeDeMedida } into g
                        orderby g.Key.NomeDoLocal, g.Key.Nome
                        select new Limite
                        {
                            IdLocal = g.Key.IdLocal,
                            IdItem = g.Key.Id,
                            QuantidadeContratada = g.Sum(i => i.QuantidadeContratada),
                            NomeDoLocal = g.Key.NomeDoLocal,
                            NomeDoItem = g.Key.Nome,
                            Unidade = g.Key.UnidadeDeMedida
                        })
                        .ToList()
                        .Where(l => acrescimos.ContainsKey((l.IdLocal, l.IdItem)))
                        .ToList();
            }

            // Sums every stored movement for the limited locations and items, whatever its origin,
            // counting ENTRADA as positive and anything else as negative. A pair with no movements
            // gets no key and is read as 0 by the caller.
            Dictionary<(int IdLocal, int IdItem), decimal> calculaSaldos()
            {
                var idsLocais = limites.Select(l => l.IdLocal).Distinct().ToList();
                var idsItens = limites.Select(l => l.IdItem).Distinct().ToList();

                var queryMovimentos = Db
                    .GetTable<MovimentoDeEstoque>()
                    .Where(m => idsLocais.Contains(m.IdLocal) && idsItens.Contains(m.IdItem));

                var saldos = queryMovimentos
                    .GroupBy(m => new { m.IdLocal, m.IdItem })
                    .Select(g => new
                    {
                        g.Key.IdLocal,
                        g.Key.IdItem,
                        Saldo = g.Sum(m => (m.Natureza == "ENTRADA") ? m.Quantidade : -m.Quantidade)
                    })
                    .ToList();

                return saldos.ToDictionary(s => (s.IdLocal, s.IdItem), s => s.Saldo);
            }
        }

        /// <summary>
        /// Joins each item to its unit of measure so `Limite.Unidade` can hold the unit's
        /// abbreviation. An item without a matching unit row drops out of the inner join.
        /// </summary>
        private IQueryable<ItemComUnidade> QueryItens
        {
            get
            {
                return
                    from ItemDeEstoqueEntity item in Db.GetTable<ItemDeEstoqueEntity>()
                    join UnidadeDeMedidaEntity unidade in Db.GetTable<UnidadeDeMedidaEntity>() on item.IdUnidade equals unidade.Id
                    select new ItemComUnidade { Id = item.Id, Nome = item.Nome, UnidadeDeMedida = unidade.Abreviatura };
            }
        }

        private IQueryable<LocalDeArmazenagemEntity> QueryLocais
        {
            get
            {
                return Db.GetTable<LocalDeArmazenagemEntity>();
            }
        }

        /// <summary>
        /// Projection target for `QueryItens`, holding an item's id, name and unit abbreviation.
        /// </summary>
        class ItemComUnidade
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public string UnidadeDeMedida { get; set; }
        }

        /// <summary>
        /// One checked pair, with the summed contracted quantity and the names used in the error
        /// text.
        /// </summary>
        class Limite
        {
            public int IdLocal { get; set; }
            public int IdItem { get; set; }
            public decimal QuantidadeContratada { get; set; }
            public string NomeDoLocal { get; set; }
            public string NomeDoItem { get; set; }
            public string Unidade { get; set; }
        }

        /// <summary>
        /// Id 0 marks a new contract, which is queued for insert. Any other id must match a stored
        /// row, or this throws. In both cases the entity's `PropertyChanged` is wired to the
        /// business object's `EntityChanged` before the submit in `Salva`.
        /// </summary>
        private void salvaContrato(ContratoDeArmazenagemBO contrato)
        {
            if (contrato.Id == 0)
            {
                var entity = new ContratoDeArmazenagemEntity();
                adapta(contrato, entity);
                entity.PropertyChanged += contrato.EntityChanged;
                Db.GetTable<ContratoDeArmazenagemEntity>().InsertOnSubmit(entity);
            }
            else
            {
                var entity = Db.GetTable<ContratoDeArmazenagemEntity>()
                    .Cast<ContratoDeArmazenagemEntity>()
                    .Where(c => c.Id == contrato.Id)
                    .FirstOrDefault();

                if(entity == null)
                {
                    throw new Exception($"Contrato de armazenagem {contrato.Id} não encontrado!");
                }
                
                adapta(contrato, entity);
                entity.PropertyChanged += contrato.EntityChanged;
            }
        }

        /// <summary>
        /// Starts with every stored product of the contract as a delete candidate. Each business
        /// product whose `Id` matches a candidate is taken out and updated in place. Any other is
        /// queued as a new row, and the remaining candidates are deleted. Example: stored ids 1, 2
        /// and 3 with business products 2 and 0 gives an update of 2, an insert, and deletes of 1
        /// and 3.
        /// </summary>
        private void salvaProdutos(ContratoDeArmazenagemBO contrato)
        {
            var produtos = this.Db.GetTable<ProdutoDeContratoDeArmazenagemEntity>();

            var paraExcluir = produtos
                .Where(p => p.IdContrato == contrato.Id)
                .ToDictionary(p => p.Id);

            foreach (var produto in contrato.Produtos)
            {
                // After a match the id is removed, so a second business product with the same id
                // is queued as a new row.
                if (paraExcluir.ContainsKey(produto.Id))
                {
                    var atualizado = paraExcluir[produto.Id];
                    paraExcluir.Remove(produto.Id);
                    adapta(produto, atualizado);
                    atualizado.PropertyChanged += produto.EntityChanged;
                }
                else
                {
                    var novo = new ProdutoDeContratoDeArmazenagemEntity();
                    adapta(produto, novo);
                    novo.PropertyChanged += produto.EntityChanged;
                    produtos.InsertOnSubmit(novo);
                }
            }

            if (paraExcluir.Any())
            {
                produtos.DeleteAllOnSubmit(paraExcluir.Values);
            }
        }

        /// <summary>
        /// Copies every scalar field, `Id` included, then hands both timestamps to `Copia`.
        /// </summary>
        private void adapta(ContratoDeArmazenagemBO bo, ContratoDeArmazenagemEntity entity)
        {
            entity.Ativo = bo.Ativo;
            entity.Data = bo.Data;
            entity.Id = bo.Id;
            entity.IdAnoAgricola = bo.IdAnoAgricola;
            entity.IdCliente = bo.IdCliente;
            entity.IdEmpresa = bo.IdEmpresa;
            entity.IdLocalDeArmazenagem = bo.IdLocalDeArmazenagem;
            entity.IdUnidadeDeNegocio = bo.IdUnidadeDeNegocio;
            entity.Safra = bo.Safra;

            Copia(bo.TimeStamp, entity.TimeStamp);
        }

        /// <summary>
        /// Copies every field except `Id` and `TimeStamp`. The entity's `Id` is left as loaded for
        /// updates and unset for inserts.
        /// </summary>
        private void adapta(ContratoDeArmazenagemBO.ProdutoBO bo, ProdutoDeContratoDeArmazenagemEntity entity)
        {
            entity.IdContrato = bo.IdContrato;
            entity.IdItemDeEstoque = bo.IdItemDeEstoque;
            entity.IdTabelaDeCustosDeRecepcao = bo.IdTabelaDeCustosDeRecepcao;
            entity.QuantidadeContratada = bo.QuantidadeContratada;
            entity.FormaDeCobrancaDosCustosDeRecepcao = bo.FormaDeCobrancaDosCustosDeRecepcao;
            entity.FormaDeCobrancaDosCustosDeArmazenagem = bo.FormaDeCobrancaDosCustosDeArmazenagem;
            entity.TaxaDeArmazenagem = bo.TaxaDeArmazenagem;
            entity.PercentagemDeQuebraTecnica = bo.PercentagemDeQuebraTecnica;
        }
    }
}
