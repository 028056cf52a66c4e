/*
 * Reads a planted field into a business object and saves one back. Reads go through a projection
 * that copies each mapped column. Saves follow the insert-or-update pattern: Id 0 queues a new row
 * and any other id loads the stored row. Both are filled by adapta and subscribed to the business
 * object.
 */
using System;
using System.Linq;
using Domain.entity;
using Domain.interfaces;
using Domain.PlanejamentoAgricola;

namespace DataAccess.Repository
{
    /// <summary>
    /// Reads and saves planted fields; a save is only queued and takes effect when the context
    /// submits.
    /// </summary>
    public class LavouraRepository : RepositoryBase, ILavouraRepository
    {
        /// <summary>
        /// Left as IQueryable so that filters added by callers are translated into the same
        /// database query instead of loading every field first.
        /// </summary>
        private IQueryable<LavouraBO> QueryLavouras
        {
            get
            {
                return Db.GetTable<Lavoura>().Select(lavoura => new LavouraBO()
                {
                    Id = lavoura.Id,
                    IdAnoAgricola = lavoura.IdAnoAgricola,
                    Safra = lavoura.Safra,
                    IdFazenda = lavoura.IdFazenda,
                    IdTalhao = lavoura.IdTalhao,
                    IdCentroDeCusto = lavoura.IdCentroDeCusto,
                    Area = lavoura.Area,
                    OrdemDePlantio = lavoura.OrdemDePlantio,
                    TipoDeCultura = lavoura.TipoDeCultura,
                    IdCultura = lavoura.IdCultura,
                    IdVariedade = lavoura.IdVariedade,
                    Populacao = lavoura.Populacao,
                    Pms = lavoura.Pms,
                    Germinacao = lavoura.Germinacao,
                    CoeficienteDeAjuste = lavoura.CoeficienteDeAjuste,
                    QuantidadeUnitariaDeSementes = lavoura.QuantidadeUnitariaDeSementes,
                    QuantidadeTotalDeSementes = lavoura.QuantidadeTotalDeSementes,
                    Produtividade = lavoura.Produtividade,
                    IdEmpresa = lavoura.IdEmpresa,
                    Situacao = lavoura.Situacao,
                    PercentagemColhida = lavoura.PercentagemColhida,
                    DataDePlantioInicial = lavoura.DataDePlantioInicial,
                    DataDePlantioFinal = lavoura.DataDePlantioFinal,
                    DataMedia = lavoura.DataMedia,
                    TimeStamp = lavoura.TimeStamp
                });
            }
        }

        /// <summary>
        /// Returns null when no field has this id.
        /// </summary>
        public LavouraBO Consulta(int idLavoura)
        {
            // The filter on the projected Id runs in the database as part of the projection query.
            return QueryLavouras.FirstOrDefault(l => l.Id == idLavoura);
        }

        public void Salva(LavouraBO lavoura)
        {
            var tabela = Db.GetTable<Lavoura>();
            // Id zero marks a new field; the generated Id reaches the business object through
            // EntityChanged at submit.
            if (lavoura.Id == 0)
            {
                var nova = new Lavoura();
                adapta(lavoura, nova);
                nova.PropertyChanged += lavoura.EntityChanged;
                tabela.InsertOnSubmit(nova);
                return;
            }
            // An update needs the row to exist; a missing id throws and nothing is queued.
            var entity = tabela.Cast<Lavoura>().Where(l => l.Id == lavoura.Id).FirstOrDefault();
            if (entity == null)
            {
                throw new Exception("Lavoura não encontrada!");
            }
            adapta(lavoura, entity);
            // As with new rows, later changes the context makes to the entity reach the business
            // object.
            entity.PropertyChanged += lavoura.EntityChanged;
        }

        /// <summary>
        /// Copies every field except Id, so an update never changes the row's key.
        /// </summary>
        private void adapta(LavouraBO bo, Lavoura entity)
        {
            entity.IdAnoAgricola = bo.IdAnoAgricola;
            entity.Safra = bo.Safra;
            entity.IdFazenda = bo.IdFazenda;
            entity.IdTalhao = bo.IdTalhao;
            entity.IdCentroDeCusto = bo.IdCentroDeCusto;
            entity.Area = bo.Area;
            entity.OrdemDePlantio = bo.OrdemDePlantio;
            entity.TipoDeCultura = bo.TipoDeCultura;
            entity.IdCultura = bo.IdCultura;
            entity.IdVariedade = bo.IdVariedade;
            entity.Populacao = bo.Populacao;
            entity.Pms = bo.Pms;
            entity.Germinacao = bo.Germinacao;
            entity.CoeficienteDeAjuste = bo.CoeficienteDeAjuste;
            entity.QuantidadeUnitariaDeSementes = bo.QuantidadeUnitariaDeSementes;
            entity.QuantidadeTotalDeSementes = bo.QuantidadeTotalDeSementes;
            entity.Produtividade = bo.Produtividade;
            entity.IdEmpresa = bo.IdEmpresa;
            entity.Situacao = bo.Situacao;
            entity.PercentagemColhida = bo.PercentagemColhida;
            entity.DataDePlantioInicial = bo.DataDePlantioInicial;
            entity.DataDePlantioFinal = bo.DataDePlantioFinal;
            entity.DataMedia = bo.DataMedia;
            // The version the business object was read with, for the concurrency check on submit.
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
