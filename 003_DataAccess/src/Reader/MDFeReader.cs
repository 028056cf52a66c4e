/*
 * Loads one manifest in up to three queries. The header row is projected first, and only when it
 * exists are the ids of its drivers and of its linked CT-e read and attached to it. MDFesReader
 * calls this once for each manifest it lists.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class MDFeReader : BasicReader
    {
        /// <summary>The manifest with its drivers and CT-e; null for an unknown id.</summary>
        public MDFeDTO ConsultaMDFe(int idMDFe)
        {
            var mdfe = Db.GetTable<MDFeEntity>().Cast<MDFeEntity>().Where(m => m.Id == idMDFe).Select(m => new MDFeDTO
            {
                Id = m.Id,
                TimeStamp = m.TimeStamp,
                IdInscricaoEstadual = m.IdInscricaoEstadual,
                NumeroDoManifesto = m.NumeroDoManifesto,
                Serie = m.Serie,
                DataDeEmissao = m.DataDeEmissao,
                Ambiente = m.Ambiente,
                UFInicio = m.UFInicio,
                UFFim = m.UFFim,
                PlacaDoVeiculo = m.PlacaDoVeiculo,
                PesoBrutoDaCarga = m.PesoBrutoDaCarga,
                ValorDaCarga = m.ValorDaCarga,
                Situacao = m.Situacao,
                NumeroRecibo = m.NumeroRecibo,
                ChaveDeAcesso = m.ChaveDeAcesso,
                NumeroProtocolo = m.NumeroProtocolo,
                ArquivoXml = m.ArquivoXml
            }).FirstOrDefault();
            if (mdfe == null)
                return null;
            // Both id lists are ordered by row id so their order stays stable between calls. The
            // drivers come from the link table, and the CT-e ids come from CTeEntity rows that
            // point at this manifest.
            mdfe.IdsCondutores = Db.GetTable<CondutorDeMDFeEntity>().Where(c => c.IdMDFe == idMDFe).OrderBy(c => c.Id).Select(c => c.IdCondutor).ToList();
            mdfe.IdsCTes = Db.GetTable<CTeEntity>().Where(c => c.IdMDFe == idMDFe).OrderBy(c => c.Id).Select(c => c.Id).ToList();
            return mdfe;
        }
    }
}
