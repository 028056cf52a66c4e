/*
 * Updates fleet service orders and records integration events about them. ListaOrdensIdentificadas
 * loads orders by id. For each order that has a client, it adds an email taken from that client's
 * lowest-id address row. SalvaOrdem only updates existing orders, and
 * EventoDeIntegracaoFrotasRepository only inserts events. Every write is queued on the Db context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Frotas;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class OrdemDeServicoFrotasRepository : RepositoryBase, IOrdemDeServicoFrotasRepository
    {
        public List<OrdemDeServicoFrotasBO> ListaOrdensIdentificadas(List<int> idsOrdens)
        {
            var ordens = Db.GetTable<OrdemDeServicoFrotasEntity>().Cast<OrdemDeServicoFrotasEntity>().Where(o => idsOrdens.Contains(o.Id)).OrderBy(o => o.Id).Select(o => new OrdemDeServicoFrotasBO
            {
                Id = o.Id,
                IdEmpresa = o.IdEmpresa,
                Numero = o.Numero,
                DataDeAbertura = o.DataDeAbertura,
                DataDeEncerramento = o.DataDeEncerramento,
                Descricao = o.Descricao,
                Situacao = o.Situacao,
                IdCliente = o.IdCliente,
                IdFornecedor = o.IdFornecedor,
                Valor = o.Valor,
                PercentualDeRebate = o.PercentualDeRebate,
                TimeStamp = o.TimeStamp
            }).ToList();
            // Runs one address query per order that has a client. Orders without a client keep
            // EmailDoCliente unset, and a client without address rows gets null.
            foreach (var ordem in ordens.Where(o => o.IdCliente.HasValue))
                ordem.EmailDoCliente = Db.GetTable<EnderecoDeClienteFornecedorEntity>().Where(e => e.IdClienteFornecedor == ordem.IdCliente.Value)
                                         .OrderBy(e => e.Id).Select(e => e.EmailNFe).FirstOrDefault();
            return ordens;
        }

        public void SalvaOrdem(OrdemDeServicoFrotasBO ordem)
        {
            // There is no insert path: the order must already exist, and the error message gives
            // its Numero.
            var entity = Db.GetTable<OrdemDeServicoFrotasEntity>().Cast<OrdemDeServicoFrotasEntity>().Where(o => o.Id == ordem.Id).FirstOrDefault();
            if (entity == null)
                throw new Exception($"Ordem de serviço {ordem.Numero} não encontrada!");
            Copia(ordem.TimeStamp, entity.TimeStamp);
            // Only situation, client, supplier, value and rebate percentage are written back. The
            // other loaded fields are not copied.
            entity.Situacao = ordem.Situacao;
            entity.IdCliente = ordem.IdCliente;
            entity.IdFornecedor = ordem.IdFornecedor;
            entity.Valor = ordem.Valor;
            entity.PercentualDeRebate = ordem.PercentualDeRebate;
            entity.PropertyChanged += ordem.EntityChanged;
        }
    }

    public class EventoDeIntegracaoFrotasRepository : RepositoryBase, IEventoDeIntegracaoFrotasRepository
    {
        public void SalvaEvento(EventoDeIntegracaoFrotasBO evento)
        {
            // Each call queues a new event row. Events are never updated here.
            var entity = new EventoDeIntegracaoFrotasEntity
            {
                IdOrdemDeServico = evento.IdOrdemDeServico,
                DataEHora = evento.DataEHora,
                IdUsuario = evento.IdUsuario,
                Situacao = evento.Situacao
            };
            entity.PropertyChanged += evento.EntityChanged;
            Db.GetTable<EventoDeIntegracaoFrotasEntity>().InsertOnSubmit(entity);
        }
    }
}
