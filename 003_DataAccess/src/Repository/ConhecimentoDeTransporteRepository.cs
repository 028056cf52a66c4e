/*
 * Persists transport documents and the purchase deliveries recorded against purchase order items.
 * ConhecimentoDeTransporteRepository reads one document by id and saves it by queuing an insert or
 * updating the tracked row. EntregaDeCompraRepository inserts deliveries, deletes all deliveries
 * of a document, and totals the quantity delivered for a purchase order item by adding supplier
 * invoice quantities to delivery quantities. Nothing is written until the shared context is
 * submitted.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class ConhecimentoDeTransporteRepository : RepositoryBase, IConhecimentoDeTransporteRepository
    {
        public ConhecimentoDeTransporteBO ConsultaConhecimento(int idConhecimento)
        {
            // An unknown id gives null.
            return Db.GetTable<ConhecimentoDeTransporteEntity>().Cast<ConhecimentoDeTransporteEntity>().Where(c => c.Id == idConhecimento).Select(c => new ConhecimentoDeTransporteBO
            {
                Id = c.Id,
                IdEmpresa = c.IdEmpresa,
                IdAnoAgricola = c.IdAnoAgricola,
                IdTransportador = c.IdTransportador,
                Numero = c.Numero,
                DataDeEmissao = c.DataDeEmissao,
                Valor = c.Valor,
                Origem = c.Origem,
                IdOrigem = c.IdOrigem,
                IdItemDeOrdemDeCompra = c.IdItemDeOrdemDeCompra,
                Quantidade = c.Quantidade,
                DataDeLiquidacao = c.DataDeLiquidacao,
                TimeStamp = c.TimeStamp
            }).FirstOrDefault();
        }

        public void SalvaConhecimento(ConhecimentoDeTransporteBO conhecimento)
        {
            var tabela = Db.GetTable<ConhecimentoDeTransporteEntity>();
            ConhecimentoDeTransporteEntity entity;
            if (conhecimento.Id == 0)
            {
                entity = new ConhecimentoDeTransporteEntity();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<ConhecimentoDeTransporteEntity>().Where(c => c.Id == conhecimento.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception("Conhecimento de transporte não encontrado!");
                // Only the update path passes the stored TimeStamp along, and it does so before
                // the fields change.
                Copia(conhecimento.TimeStamp, entity.TimeStamp);
            }
            entity.IdEmpresa = conhecimento.IdEmpresa;
            entity.IdAnoAgricola = conhecimento.IdAnoAgricola;
            entity.IdTransportador = conhecimento.IdTransportador;
            entity.Numero = conhecimento.Numero;
            entity.DataDeEmissao = conhecimento.DataDeEmissao;
            entity.Valor = conhecimento.Valor;
            entity.Origem = conhecimento.Origem;
            entity.IdOrigem = conhecimento.IdOrigem;
            entity.IdItemDeOrdemDeCompra = conhecimento.IdItemDeOrdemDeCompra;
            entity.Quantidade = conhecimento.Quantidade;
            entity.DataDeLiquidacao = conhecimento.DataDeLiquidacao;
            // Lets the business object receive the changes the context makes to this row on
            // submit.
            entity.PropertyChanged += conhecimento.EntityChanged;
        }
    }

    public class EntregaDeCompraRepository : RepositoryBase, IEntregaDeCompraRepository
    {
        public void Salva(EntregaDeCompraBO entrega)
        {
            // This always adds a new row; deliveries have no update path here.
            var entity = new EntregaDeCompraEntity
            {
                IdItemDeOrdemDeCompra = entrega.IdItemDeOrdemDeCompra,
                IdConhecimentoDeTransporte = entrega.IdConhecimentoDeTransporte,
                Data = entrega.Data,
                Quantidade = entrega.Quantidade,
                Valor = entrega.Valor
            };
            entity.PropertyChanged += entrega.EntityChanged;
            Db.GetTable<EntregaDeCompraEntity>().InsertOnSubmit(entity);
        }

        public void ExcluiEntregasDoConhecimentoDeTransporte(int idConhecimento)
        {
            var tabela = Db.GetTable<EntregaDeCompraEntity>();
            // ToList loads the matching rows so they are tracked before being queued for deletion;
            // when nothing matches, nothing is queued.
            tabela.DeleteAllOnSubmit(tabela.Where(e => e.IdConhecimentoDeTransporte == idConhecimento).ToList());
        }

        public decimal ConsultaQuantidadeEntregue(int idItemDeOrdemDeCompra)
        {
            // Casting to decimal? makes Sum return null on an empty set instead of failing, and ??
            // turns that null into 0.
            var pelasNotas = Db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>().Where(i => i.IdItemDeOrdemDeCompra == idItemDeOrdemDeCompra).Select(i => (decimal?)i.Quantidade).Sum() ?? 0m;
            var pelosConhecimentos = Db.GetTable<EntregaDeCompraEntity>().Where(e => e.IdItemDeOrdemDeCompra == idItemDeOrdemDeCompra).Select(e => (decimal?)e.Quantidade).Sum() ?? 0m;
            // For example, 30 from invoices and 20 from deliveries gives 50.
            return pelasNotas + pelosConhecimentos;
        }
    }
}
