/*
 * Reads one field by id into the DTO used by its edit form.
 */
using System.Linq;
using DataTransfer.DTO;
using Domain.entity;
using static DataTransfer.DTO.EditaLavouraDTO;

namespace DataAccess.Reader
{
    public class EditaLavouraReader : BasicReader
    {
        /// <summary>
        /// The field with every value its edit form shows, under the names LavouraBO.Atualiza
        /// reads back. An unknown id gives a DTO whose Lavoura is null.
        /// </summary>
        public EditaLavouraDTO Consulta(int idLavoura)
        {
            // The filter is on the primary key, so at most one row is expected. FirstOrDefault
            // gives null when none matches.
            var lavoura = (from l in Db.GetTable<Lavoura>()
                           where l.Id == idLavoura
                           select new LavouraDTO()
                           {
                               // Several DTO names differ from the entity: IdLavoura comes from
                               // Id, Ordem from OrdemDePlantio, and Sementes and SementesTotal
                               // from the quantity columns. A field without a variety gets
                               // IdVariedade 0.
                               Area = l.Area,
                               DataDePlantioFinal = l.DataDePlantioFinal,
                               DataDePlantioInicial = l.DataDePlantioInicial,
                               DataMedia = l.DataMedia,
                               Germinacao = l.Germinacao,
                               IdAnoAgricola = l.IdAnoAgricola,
                               IdCultura = l.IdCultura,
                               IdEmpresa = l.IdEmpresa,
                               IdFazenda = l.IdFazenda,
                               IdLavoura = l.Id,
                               IdTalhao = l.IdTalhao,
                               IdVariedade = l.IdVariedade ?? 0,
                               Ordem = l.OrdemDePlantio,
                               PercentagemColhida = l.PercentagemColhida,
                               Pms = l.Pms,
                               Populacao = l.Populacao,
                               Produtividade = l.Produtividade,
                               Safra = l.Safra,
                               Sementes = l.QuantidadeUnitariaDeSementes,
                               SementesTotal = l.QuantidadeTotalDeSementes,
                               Situacao = l.Situacao,
                               TipoDeCultura = l.TipoDeCultura
                           }).FirstOrDefault();
            // The wrapper is always returned, even when lavoura is null.
            return new EditaLavouraDTO() { Lavoura = lavoura };
        }
    }
}
