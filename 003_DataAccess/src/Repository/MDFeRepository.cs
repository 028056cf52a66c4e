/*
 * Loads, numbers, saves and deletes transport manifests together with their drivers and the CT-e
 * they carry. A manifest row is read first, and its two lists are then filled by separate queries.
 * Saving brings the driver rows and the CT-e links in line with the business object's lists. A new
 * manifest has no Id until submit, so handlers on the entity's PropertyChanged copy the generated
 * Id into the new driver rows and the linked CT-e. Deleting removes the drivers and unlinks the
 * CT-e before the manifest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    /// <summary>
    /// Transport manifests with their drivers; the CT-e a manifest carries point at it (CTe.IdMDFe).
    /// </summary>
    public class MDFeRepository : RepositoryBase, IMDFeRepository
    {
        public MDFeBO ConsultaMDFe(int idMDFe)
        {
            var mdfe = Db.GetTable<MDFeEntity>().Cast<MDFeEntity>().Where(m => m.Id == idMDFe).Select(m => new MDFeBO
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
            // No manifest gives null, and the list queries are skipped.
            if (mdfe == null)
                return null;
            // Both lists are ordered by row Id, so they keep insertion order.
            mdfe.Condutores = Db.GetTable<CondutorDeMDFeEntity>().Where(c => c.IdMDFe == idMDFe).OrderBy(c => c.Id).Select(c => c.IdCondutor).ToList();
            mdfe.CTes = Db.GetTable<CTeEntity>().Where(c => c.IdMDFe == idMDFe).OrderBy(c => c.Id).Select(c => c.Id).ToList();
            return mdfe;
        }

        public int ConsultaNumeroDoUltimoManifesto(int idInscricaoEstadual)
        {
            // Numbers are stored as text and parsed after loading, so the maximum is numeric: "12"
            // and "9" give 12, not 9. Text that does not parse counts as 0, and a registration
            // with no manifests gives 0.
            return Db.GetTable<MDFeEntity>().Where(m => m.IdInscricaoEstadual == idInscricaoEstadual).Select(m => m.NumeroDoManifesto).ToList()
                .Select(n => int.TryParse(n, out var numero) ? numero : 0).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// Id 0 inserts. The drivers and the CT-e carried are set to the manifest's lists; a CT-e
        /// already carried by another manifest is refused.
        /// </summary>
        public void SalvaMDFe(MDFeBO mdfe)
        {
            MDFeEntity entity;
            // Id 0 inserts; any other id must exist, or the save throws before anything changes.
            if (mdfe.Id == 0)
            {
                entity = new MDFeEntity();
                Db.GetTable<MDFeEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<MDFeEntity>().Cast<MDFeEntity>().Where(m => m.Id == mdfe.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception($"MDFe {mdfe.Id} não encontrado!");
            }
            entity.IdInscricaoEstadual = mdfe.IdInscricaoEstadual;
            entity.NumeroDoManifesto = mdfe.NumeroDoManifesto;
            entity.Serie = mdfe.Serie;
            entity.DataDeEmissao = mdfe.DataDeEmissao;
            entity.Ambiente = mdfe.Ambiente;
            entity.UFInicio = mdfe.UFInicio;
            entity.UFFim = mdfe.UFFim;
            entity.PlacaDoVeiculo = mdfe.PlacaDoVeiculo;
            entity.PesoBrutoDaCarga = mdfe.PesoBrutoDaCarga;
            entity.ValorDaCarga = mdfe.ValorDaCarga;
            entity.Situacao = mdfe.Situacao;
            entity.NumeroRecibo = mdfe.NumeroRecibo;
            entity.ChaveDeAcesso = mdfe.ChaveDeAcesso;
            entity.NumeroProtocolo = mdfe.NumeroProtocolo;
            entity.ArquivoXml = mdfe.ArquivoXml;
            Copia(mdfe.TimeStamp, entity.TimeStamp);
            entity.PropertyChanged += mdfe.EntityChanged;

            var condutores = Db.GetTable<CondutorDeMDFeEntity>();
            // A new manifest has no stored drivers. Stored drivers missing from the list are
            // deleted, listed drivers not yet stored are inserted, and those present in both are
            // left as they are.
            var atuais = mdfe.Id == 0 ? new List<CondutorDeMDFeEntity>() : condutores.Where(c => c.IdMDFe == mdfe.Id).ToList();
            condutores.DeleteAllOnSubmit(atuais.Where(c => !mdfe.Condutores.Contains(c.IdCondutor)));
            foreach (var idCondutor in mdfe.Condutores.Where(id => atuais.All(c => c.IdCondutor != id)))
            {
                // For a new manifest IdMDFe starts as 0; the handler replaces it when the context
                // sets the manifest's generated Id on submit.
                var condutor = new CondutorDeMDFeEntity { IdMDFe = mdfe.Id, IdCondutor = idCondutor };
                entity.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(MDFeEntity.Id)) condutor.IdMDFe = ((MDFeEntity)sender).Id; };
                condutores.InsertOnSubmit(condutor);
            }

            var ctes = Db.GetTable<CTeEntity>();
            var idsCTes = mdfe.CTes.ToList();
            // Every listed CT-e must exist. Because the query returns each row once, a repeated id
            // in the list also fails this count check.
            var carregados = ctes.Where(c => idsCTes.Contains(c.Id)).ToList();
            if (carregados.Count != idsCTes.Count)
                throw new Exception("CTe não encontrado!");
            // A CT-e linked to another manifest is refused. For a new manifest, whose Id is 0, any
            // CT-e that is already linked is refused.
            if (carregados.Any(c => c.IdMDFe != null && c.IdMDFe != mdfe.Id))
                throw new Exception("CTe vinculado a outro MDFe!");
            // Only a stored manifest can have CT-e to release: those it carried that are no longer
            // listed are unlinked.
            if (mdfe.Id != 0)
                foreach (var cte in ctes.Where(c => c.IdMDFe == mdfe.Id).ToList().Where(c => !idsCTes.Contains(c.Id)))
                    cte.IdMDFe = null;
            foreach (var cte in carregados)
            {
                // A new manifest leaves the link null until submit, when the handler fills in the
                // generated Id.
                cte.IdMDFe = mdfe.Id == 0 ? (int?)null : mdfe.Id;
                var carregado = cte;
                entity.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(MDFeEntity.Id)) carregado.IdMDFe = ((MDFeEntity)sender).Id; };
            }
        }

        public void ExcluiMDFe(int idMDFe)
        {
            var entity = Db.GetTable<MDFeEntity>().Cast<MDFeEntity>().Where(m => m.Id == idMDFe).FirstOrDefault();
            if (entity == null)
                throw new Exception($"MDFe {idMDFe} não encontrado!");
            // Drivers are deleted and CT-e unlinked before the manifest is queued for deletion, so
            // no rows are left pointing at it.
            Db.GetTable<CondutorDeMDFeEntity>().DeleteAllOnSubmit(Db.GetTable<CondutorDeMDFeEntity>().Where(c => c.IdMDFe == idMDFe).ToList());
            foreach (var cte in Db.GetTable<CTeEntity>().Where(c => c.IdMDFe == idMDFe).ToList())
                cte.IdMDFe = null;
            Db.GetTable<MDFeEntity>().DeleteOnSubmit(entity);
        }
    }
}
