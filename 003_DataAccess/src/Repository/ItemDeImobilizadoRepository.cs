/*
 * Maps fixed-asset items between their table rows and business objects, and manages the rows tied
 * to an item: meter resets, depreciations and maintenance records. Reads project rows straight
 * into business objects. Saves and deletions only queue inserts, updates and deletes on the shared
 * context, which writes them when it submits. Saves of items and maintenances treat Id 0 as a new
 * row; any other id loads the stored row. Every field except Id is copied onto it, and the
 * business object is subscribed to the entity's property changes. Deleting an item is refused
 * while it has components, maintenances or depreciations, and its meter resets are removed with
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Financeiro;
using Domain.Imobilizado;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The items of the fixed assets, their meter resets and their depreciations.
    /// </summary>
    public class ItemDeImobilizadoRepository : RepositoryBase, IItemDeImobilizadoRepository
    {
        public ItemDeImobilizadoBO Consulta(int idItemDeImobilizado)
        {
            // Reuses Lista with a one-element id list, so the item comes with its owner; returns
            // null when no item has this id.
            return Lista(new[] { idItemDeImobilizado }).FirstOrDefault();
        }

        public ItemDeImobilizadoBO ConsultaPorCodigoDeFrota(string codigoDeFrota)
        {
            // Projects to int? so that no match yields null instead of 0; the item is then loaded
            // through Consulta in a second query. When several items share the fleet code, the
            // query has no ordering to decide which one is taken.
            var id = Db.GetTable<ItemDeImobilizadoEntity>().Where(i => i.CodigoDeFrota == codigoDeFrota).Select(i => (int?)i.Id).FirstOrDefault();
            return id == null ? null : Consulta(id.Value);
        }

        public List<ItemDeImobilizadoBO> Lista(IEnumerable<int> idsItens)
        {
            // Materialised once so Contains works on a plain list inside the query; an empty list
            // gives an empty result, and a repeated id still returns its item once.
            var ids = idsItens.ToList();
            // Left outer join through DefaultIfEmpty: an item without a matching owner row is
            // still returned, with Proprietario null, rather than dropped.
            return (from item in Db.GetTable<ItemDeImobilizadoEntity>().Cast<ItemDeImobilizadoEntity>()
                    join proprietario in Db.GetTable<ClienteFornecedorEntity>() on item.IdProprietario equals proprietario.Id into proprietarios
                    from proprietario in proprietarios.DefaultIfEmpty()
                    where ids.Contains(item.Id)
                    select new ItemDeImobilizadoBO
                    {
                        Id = item.Id,
                        TimeStamp = item.TimeStamp,
                        Descricao = item.Descricao,
                        CodigoDeFrota = item.CodigoDeFrota,
                        IdCategoria = item.IdCategoria,
                        IdEmpresa = item.IdEmpresa,
                        IdUnidadeDeNegocio = item.IdUnidadeDeNegocio,
                        IdCentroDeCusto = item.IdCentroDeCusto,
                        IdProprietario = item.IdProprietario,
                        Proprietario = proprietario == null ? null : new ClienteFornecedorBO { Id = proprietario.Id, Nome = proprietario.Nome },
                        IdItemPai = item.IdItemPai,
                        Ativo = item.Ativo,
                        DataDeAquisicao = item.DataDeAquisicao,
                        ValorDeAquisicao = item.ValorDeAquisicao,
                        TaxaDeValorResidual = item.TaxaDeValorResidual,
                        VidaUtil = item.VidaUtil,
                        FrequenciaDeDepreciacao = item.FrequenciaDeDepreciacao,
                        IdCentroDeCustoDepreciacao = item.IdCentroDeCustoDepreciacao,
                        IdContaDebitoDepreciacao = item.IdContaDebitoDepreciacao,
                        IdContaCreditoDepreciacao = item.IdContaCreditoDepreciacao
                    }).ToList();
        }

        public void Salva(ItemDeImobilizadoBO item)
        {
            var tabela = Db.GetTable<ItemDeImobilizadoEntity>();
            ItemDeImobilizadoEntity entity;
            // Id 0 marks a new item: the empty entity is queued for insert and then filled by
            // adapta, both before any submit.
            if (item.Id == 0)
            {
                entity = new ItemDeImobilizadoEntity();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                // An existing id must still be stored; otherwise the save throws before anything
                // is copied or queued.
                entity = tabela.Cast<ItemDeImobilizadoEntity>().Where(i => i.Id == item.Id).FirstOrDefault()
                         ?? throw new Exception("Item do imobilizado não encontrado!");
            }
            adapta(item, entity);
            // Property changes on the entity, including values the context sets when it submits,
            // are passed on to the business object.
            entity.PropertyChanged += item.EntityChanged;
        }

        public void Exclui(int idItemDeImobilizado)
        {
            // The row is loaded first so that a missing item throws and so that its description
            // can go into the refusal messages below.
            var entity = Db.GetTable<ItemDeImobilizadoEntity>().Cast<ItemDeImobilizadoEntity>().Where(i => i.Id == idItemDeImobilizado).FirstOrDefault()
                         ?? throw new Exception("Item do imobilizado não encontrado!");
            // The checks run in this order and stop at the first hit: components (items whose
            // parent is this one), then maintenances, then booked depreciations.
            if (Db.GetTable<ItemDeImobilizadoEntity>().Any(i => i.IdItemPai == idItemDeImobilizado))
                throw new Exception(string.Format("O item {0} possui componentes e não pode ser excluído!", entity.Descricao));
            if (Db.GetTable<ManutencaoDeAtivoFixoEntity>().Any(m => m.IdItemDeImobilizado == idItemDeImobilizado))
                throw new Exception(string.Format("O item {0} possui manutenções e não pode ser excluído!", entity.Descricao));
            if (Db.GetTable<DepreciacaoDeItemDeImobilizadoEntity>().Any(d => d.IdItemDeImobilizado == idItemDeImobilizado))
                throw new Exception(string.Format("O item {0} possui depreciações contabilizadas e não pode ser excluído!", entity.Descricao));
            // Meter resets are the only dependent rows removed with the item; they are queued for
            // deletion before the item itself.
            Db.GetTable<ZeramentoDeHorimetroOdometroEntity>().DeleteAllOnSubmit(Db.GetTable<ZeramentoDeHorimetroOdometroEntity>().Where(z => z.IdItemDeImobilizado == idItemDeImobilizado));
            Db.GetTable<ItemDeImobilizadoEntity>().DeleteOnSubmit(entity);
        }

        public void SalvaZeramentoDeHorimetroOdometro(int idItemDeImobilizado, DateTime dataDeReferencia)
        {
            // Always queues a new reset row for the item and date; nothing is read or checked
            // here.
            Db.GetTable<ZeramentoDeHorimetroOdometroEntity>().InsertOnSubmit(new ZeramentoDeHorimetroOdometroEntity
            {
                IdItemDeImobilizado = idItemDeImobilizado,
                DataDeReferencia = dataDeReferencia
            });
        }

        public List<DepreciacaoDeItemDeImobilizadoBO> ListaDepreciacoes(IEnumerable<int> idsItens, int? idAnoAgricola, DateTime? dataDeReferencia)
        {
            // Both filters are optional and null skips them, so passing only ids lists every
            // depreciation of those items.
            var ids = idsItens.ToList();
            var consulta = Db.GetTable<DepreciacaoDeItemDeImobilizadoEntity>().Where(d => ids.Contains(d.IdItemDeImobilizado));
            if (idAnoAgricola != null)
                consulta = consulta.Where(d => d.IdAnoAgricola == idAnoAgricola);
            if (dataDeReferencia != null)
                consulta = consulta.Where(d => d.DataDeReferencia == dataDeReferencia.Value.Date);
            // Ordered by reference date, oldest first.
            return consulta.OrderBy(d => d.DataDeReferencia)
                           .Select(d => new DepreciacaoDeItemDeImobilizadoBO
                           {
                               Id = d.Id,
                               TimeStamp = d.TimeStamp,
                               IdItemDeImobilizado = d.IdItemDeImobilizado,
                               IdAnoAgricola = d.IdAnoAgricola,
                               DataDeReferencia = d.DataDeReferencia,
                               Valor = d.Valor
                           }).ToList();
        }

        public void SalvaDepreciacao(DepreciacaoDeItemDeImobilizadoBO depreciacao)
        {
            // Always a new row: the business object's Id and TimeStamp are not used.
            var entity = new DepreciacaoDeItemDeImobilizadoEntity
            {
                IdItemDeImobilizado = depreciacao.IdItemDeImobilizado,
                IdAnoAgricola = depreciacao.IdAnoAgricola,
                DataDeReferencia = depreciacao.DataDeReferencia,
                Valor = depreciacao.Valor
            };
            entity.PropertyChanged += depreciacao.EntityChanged;
            Db.GetTable<DepreciacaoDeItemDeImobilizadoEntity>().InsertOnSubmit(entity);
        }

        public void ExcluiDepreciacoes(IEnumerable<int> idsDepreciacoes)
        {
            var ids = idsDepreciacoes.ToList();
            var tabela = Db.GetTable<DepreciacaoDeItemDeImobilizadoEntity>();
            // Ids with no row are ignored and an empty list deletes nothing; the deletes wait for
            // submit.
            tabela.DeleteAllOnSubmit(tabela.Where(d => ids.Contains(d.Id)));
        }

        public ManutencaoDeAtivoFixoBO ConsultaManutencao(int idManutencao)
        {
            // Returns null when no maintenance has this id.
            return Db.GetTable<ManutencaoDeAtivoFixoEntity>().Cast<ManutencaoDeAtivoFixoEntity>()
                     .Where(m => m.Id == idManutencao)
                     .Select(m => new ManutencaoDeAtivoFixoBO
                     {
                         Id = m.Id,
                         TimeStamp = m.TimeStamp,
                         IdItemDeImobilizado = m.IdItemDeImobilizado,
                         Data = m.Data,
                         IdAnoAgricola = m.IdAnoAgricola,
                         IdFazenda = m.IdFazenda,
                         TipoDeManutencao = m.TipoDeManutencao,
                         Especificacoes = m.Especificacoes,
                         Especialidade = m.Especialidade,
                         LeituraHorimetro = m.LeituraHorimetro,
                         IdItemDeEstoque = m.IdItemDeEstoque,
                         Quantidade = m.Quantidade,
                         IdUnidadeDeMedida = m.IdUnidadeDeMedida,
                         ValorLiquido = m.ValorLiquido,
                         IdFornecedor = m.IdFornecedor,
                         Documento = m.Documento,
                         NumeroDoDocumento = m.NumeroDoDocumento,
                         NumeroOS = m.NumeroOS
                     }).FirstOrDefault();
        }

        public void SalvaManutencao(ManutencaoDeAtivoFixoBO manutencao)
        {
            var tabela = Db.GetTable<ManutencaoDeAtivoFixoEntity>();
            ManutencaoDeAtivoFixoEntity entity;
            // Same insert-or-update rule as Salva: Id 0 queues a new row, and any other id must
            // exist or the call throws.
            if (manutencao.Id == 0)
            {
                entity = new ManutencaoDeAtivoFixoEntity();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<ManutencaoDeAtivoFixoEntity>().Where(m => m.Id == manutencao.Id).FirstOrDefault()
                         ?? throw new Exception("Manutenção do ativo fixo não encontrada!");
            }
            // Every field but Id is overwritten, so the business object must carry the full
            // record, not only the changed fields.
            entity.IdItemDeImobilizado = manutencao.IdItemDeImobilizado;
            entity.Data = manutencao.Data;
            entity.IdAnoAgricola = manutencao.IdAnoAgricola;
            entity.IdFazenda = manutencao.IdFazenda;
            entity.TipoDeManutencao = manutencao.TipoDeManutencao;
            entity.Especificacoes = manutencao.Especificacoes;
            entity.Especialidade = manutencao.Especialidade;
            entity.LeituraHorimetro = manutencao.LeituraHorimetro;
            entity.IdItemDeEstoque = manutencao.IdItemDeEstoque;
            entity.Quantidade = manutencao.Quantidade;
            entity.IdUnidadeDeMedida = manutencao.IdUnidadeDeMedida;
            entity.ValorLiquido = manutencao.ValorLiquido;
            entity.IdFornecedor = manutencao.IdFornecedor;
            entity.Documento = manutencao.Documento;
            entity.NumeroDoDocumento = manutencao.NumeroDoDocumento;
            entity.NumeroOS = manutencao.NumeroOS;
            Copia(manutencao.TimeStamp, entity.TimeStamp);
            entity.PropertyChanged += manutencao.EntityChanged;
        }

        public void ExcluiManutencao(int idManutencao)
        {
            var tabela = Db.GetTable<ManutencaoDeAtivoFixoEntity>();
            // Throws when the maintenance does not exist; otherwise the delete is only queued.
            tabela.DeleteOnSubmit(tabela.Cast<ManutencaoDeAtivoFixoEntity>().Where(m => m.Id == idManutencao).FirstOrDefault()
                                  ?? throw new Exception("Manutenção do ativo fixo não encontrada!"));
        }

        /// <summary>
        /// Copies every mapped field except Id, so an existing row keeps its key and a new row
        /// keeps its default Id until submit.
        /// </summary>
        private void adapta(ItemDeImobilizadoBO bo, ItemDeImobilizadoEntity entity)
        {
            entity.Descricao = bo.Descricao;
            entity.CodigoDeFrota = bo.CodigoDeFrota;
            entity.IdCategoria = bo.IdCategoria;
            entity.IdEmpresa = bo.IdEmpresa;
            entity.IdUnidadeDeNegocio = bo.IdUnidadeDeNegocio;
            entity.IdCentroDeCusto = bo.IdCentroDeCusto;
            entity.IdProprietario = bo.IdProprietario;
            entity.IdItemPai = bo.IdItemPai;
            entity.Ativo = bo.Ativo;
            entity.DataDeAquisicao = bo.DataDeAquisicao;
            entity.ValorDeAquisicao = bo.ValorDeAquisicao;
            entity.TaxaDeValorResidual = bo.TaxaDeValorResidual;
            entity.VidaUtil = bo.VidaUtil;
            entity.FrequenciaDeDepreciacao = bo.FrequenciaDeDepreciacao;
            entity.IdCentroDeCustoDepreciacao = bo.IdCentroDeCustoDepreciacao;
            entity.IdContaDebitoDepreciacao = bo.IdContaDebitoDepreciacao;
            entity.IdContaCreditoDepreciacao = bo.IdContaCreditoDepreciacao;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
