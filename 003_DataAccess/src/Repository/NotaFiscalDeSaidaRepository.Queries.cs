/*
 * Exposes outgoing invoice child records (crop origins, contract appropriations, installments,
 * volumes and events) as deferred queries projected from table rows into domain types. Each
 * property builds a new query over Db on every read and runs nothing until the caller enumerates
 * it, so callers can add filters such as IdNota before any data is fetched. Crop origins and
 * appropriations join the item table to learn their invoice id, while installments are read from
 * receivables tagged with the invoice origin.
 */
using DataAccess.Entity;
using DataTransfer;
using static Domain.Vendas.NotaFiscalDeSaidaBO;
using System.Linq;
using Constants;
using Domain.entity;
using System.Xml.Serialization;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public partial class NotaFiscalDeSaidaRepository : RepositoryBase, INotaFiscalDeSaidaRepository
    {
        /// <summary>
        /// Each read returns a fresh, unexecuted query, so filtering by IdNota happens on the
        /// database side.
        /// </summary>
        public IQueryable<LavouraDeOrigem> QueryLavourasDeOrigem
        {
            get
            {
                // Inner join: an origin row whose IdItemDeNota matches no item row is dropped, and
                // IdNota is taken from the joined item.
                return from lavoura in Db.GetTable<LavouraDeOrigemDeNotaFiscalDeSaidaEntity>()
                       join itemDeNota in Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>() on lavoura.IdItemDeNota equals itemDeNota.Id
                       select new LavouraDeOrigem
                       {
                           Id = lavoura.Id,
                           IdItemDeNota = lavoura.IdItemDeNota,
                           IdNota = itemDeNota.IdNota,
                           IdLavoura = lavoura.IdLavoura,
                           Percentagem = lavoura.Percentagem,
                           Quantidade = lavoura.Quantidade,
                           TimeStamp = lavoura.TimeStamp
                       };
            }
        }

        /// <summary>
        /// Same pattern as the crop origins: the invoice id comes from the item each appropriation
        /// points to.
        /// </summary>
        public IQueryable<ApropriacaoAContrato> QueryApropriacoesAContratos
        {
            get
            {
                // Inner join, so appropriations without a matching item row never appear.
                return from apropriacao in Db.GetTable<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>()
                       join itemDeNota in Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>() on apropriacao.IdItemDeNota equals itemDeNota.Id
                       select new ApropriacaoAContrato
                       {
                           Id = apropriacao.Id,
                           IdItemDeNota = apropriacao.IdItemDeNota,
                           IdNota = itemDeNota.IdNota,
                           IdContrato = apropriacao.IdContrato,
                           Quantidade = apropriacao.Quantidade,
                           ValorTotal = apropriacao.ValorTotal,
                           ValorLiquido = apropriacao.ValorLiquido,
                           TimeStamp = apropriacao.TimeStamp
                       };
            }
        }

        /// <summary>
        /// Installments have no table of their own here and are read from the shared receivables
        /// table.
        /// </summary>
        public IQueryable<Duplicata> QueryDuplicatas
        {
            get
            {
                // Only receivables whose Origem equals this exact text and that have an IdOrigem
                // count, so receivables from other origins are excluded.
                return from contaAReceber in Db.GetTable<ContaAReceber>()
                       where contaAReceber.Origem == "NF Saída" && contaAReceber.IdOrigem != null
                       select new Duplicata
                       {
                           DataVencimento = contaAReceber.DataVencimento,
                           IdContaAReceber = contaAReceber.Id,
                           IdNota = (int)contaAReceber.IdOrigem,
                           IdPrevisao = contaAReceber.IdPrevisao,
                           NumeroParcela = contaAReceber.NumeroParcela,
                           ValorDasRetencoes = contaAReceber.ValorDasRetencoes,
                           ValorPrincipal = contaAReceber.ValorPrincipal
                       };
            }
        }

        /// <summary>
        /// A plain one-to-one mapping with no join or filter, so volumes from every invoice are
        /// included until the caller filters by IdNota.
        /// </summary>
        public IQueryable<Volume> QueryVolumes
        {
            get
            {
                return from volume in Db.GetTable<VolumeDeNotaFiscalDeSaidaEntity>()
                       select new Volume()
                       {
                           Especie = volume.Especie,
                           Id = volume.Id,
                           IdNota = volume.IdNota,
                           PesoBruto = volume.PesoBruto,
                           PesoLiquido = volume.PesoLiquido,
                           Quantidade = volume.Quantidade
                       };
            }
        }

        /// <summary>
        /// ArquivoXml is projected too, so each event read carries its stored XML content along
        /// with its protocol and status fields.
        /// </summary>
        public IQueryable<Evento> QueryEventos
        {
            get
            {
                return from evento in Db.GetTable<EventoNotaFiscalDeSaidaEntity>()
                       select new Evento
                       {
                           ArquivoXml = evento.ArquivoXml,
                           CodigoSituacao = evento.CodigoSituacao,
                           DataEHora = evento.DataEHora,
                           Id = evento.Id,
                           IdNota = evento.IdNota,
                           NomeEvento = evento.NomeEvento,
                           NumeroProtocolo = evento.NumeroProtocolo,
                           TimeStamp = evento.TimeStamp,
                           TipoDeEvento = evento.TipoDeEvento
                       };
            }
        }
    }
}
