/*
 * Reads and queues saves of electronic invoice (NF-e) summaries, found by access key or by Id,
 * through the unit of work's context. Two adapta overloads carry every field between entity and
 * business object. One builds the business object and parses the stored Uid text; the other fills
 * an entity and leaves its Id alone. Saves only queue inserts or updates, which are written when
 * the shared context is submitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class ResumoNFeRepository : RepositoryBase, IResumoNFeRepository
    {
        public List<ResumoNFeBO> ListaResumosUsandoChaveDeAcesso(IEnumerable<string> chavesDeAcesso)
        {
            // The keys are read into a list once, so the query gets a fixed key list. Keys with no
            // row are simply absent from the result.
            List<string> chaves = chavesDeAcesso.ToList();
            // The first ToList runs the query and returns entities; adapta then builds the
            // business objects in memory.
            return Db.GetTable<ResumoNFeEntity>().Where(r => chaves.Contains(r.ChaveDeAcesso)).ToList().Select(adapta).ToList();
        }

        public ResumoNFeBO ConsultaResumo(int idResumo)
        {
            // Returns null when no row has that id.
            ResumoNFeEntity entity = Db.GetTable<ResumoNFeEntity>().Cast<ResumoNFeEntity>().Where(r => r.Id == idResumo).FirstOrDefault();
            return entity == null ? null : adapta(entity);
        }

        public void SalvaResumos(IEnumerable<ResumoNFeBO> resumos)
        {
            // Saved in order. An unknown Id throws and leaves the earlier summaries queued.
            foreach (ResumoNFeBO resumo in resumos)
            {
                SalvaResumo(resumo);
            }
        }

        public void SalvaResumo(ResumoNFeBO resumo)
        {
            ResumoNFeEntity entity;
            if (resumo.Id == 0)
            {
                // The entity is queued empty and filled by adapta below; the context reads its
                // values only on submit.
                entity = new ResumoNFeEntity();
                Db.GetTable<ResumoNFeEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<ResumoNFeEntity>().Cast<ResumoNFeEntity>().Where(r => r.Id == resumo.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception("Resumo da NFe não encontrado!");
                }
            }
            // Runs in both branches and overwrites every stored field of an existing summary with
            // the business object's values.
            adapta(resumo, entity);
            entity.PropertyChanged += resumo.EntityChanged;
        }

        /// <summary>
        /// Guid.Parse throws FormatException if the stored Uid is not GUID text.
        /// </summary>
        private static ResumoNFeBO adapta(ResumoNFeEntity r)
        {
            return new ResumoNFeBO
            {
                Id = r.Id,
                TimeStamp = r.TimeStamp,
                Uid = Guid.Parse(r.Uid),
                Nsu = r.Nsu,
                ChaveDeAcesso = r.ChaveDeAcesso,
                Cnpj = r.Cnpj,
                Cpf = r.Cpf,
                RazaoSocial = r.RazaoSocial,
                InscricaoEstadual = r.InscricaoEstadual,
                DataDeEmissao = r.DataDeEmissao,
                TipoDeOperacao = r.TipoDeOperacao,
                Valor = r.Valor,
                DigestValue = r.DigestValue,
                DataDoRecebimento = r.DataDoRecebimento,
                SituacaoNFe = r.SituacaoNFe,
                CodigoManifestacao = r.CodigoManifestacao,
                CnpjCpfDestinatario = r.CnpjCpfDestinatario,
                ArquivoXml = r.ArquivoXml,
                NumeroNotaFiscal = r.NumeroNotaFiscal,
                SerieNotaFiscal = r.SerieNotaFiscal,
                InscricaoEstadualDestinatario = r.InscricaoEstadualDestinatario,
                NaturezaDaOperacao = r.NaturezaDaOperacao,
            };
        }

        /// <summary>
        /// Uid is written in the GUID's default text form, which the reader parses back. On a new
        /// entity with no row version yet, Copia leaves the version unchanged.
        /// </summary>
        private void adapta(ResumoNFeBO bo, ResumoNFeEntity entity)
        {
            entity.Uid = bo.Uid.ToString();
            entity.Nsu = bo.Nsu;
            entity.ChaveDeAcesso = bo.ChaveDeAcesso;
            entity.Cnpj = bo.Cnpj;
            entity.Cpf = bo.Cpf;
            entity.RazaoSocial = bo.RazaoSocial;
            entity.InscricaoEstadual = bo.InscricaoEstadual;
            entity.DataDeEmissao = bo.DataDeEmissao;
            entity.TipoDeOperacao = bo.TipoDeOperacao;
            entity.Valor = bo.Valor;
            entity.DigestValue = bo.DigestValue;
            entity.DataDoRecebimento = bo.DataDoRecebimento;
            entity.SituacaoNFe = bo.SituacaoNFe;
            entity.CodigoManifestacao = bo.CodigoManifestacao;
            entity.CnpjCpfDestinatario = bo.CnpjCpfDestinatario;
            entity.ArquivoXml = bo.ArquivoXml;
            entity.NumeroNotaFiscal = bo.NumeroNotaFiscal;
            entity.SerieNotaFiscal = bo.SerieNotaFiscal;
            entity.InscricaoEstadualDestinatario = bo.InscricaoEstadualDestinatario;
            entity.NaturezaDaOperacao = bo.NaturezaDaOperacao;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
