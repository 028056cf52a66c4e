/*
 * Reads NFe summaries. The list query filters and sorts in the database, then maps each row in
 * memory through adapta, which fills the DTO and decides whether the XML text is included.
 */
using System.Collections.Generic;
using System.Linq;
using Constants.VO;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ResumoNFeReader : BasicReader
    {
        /// <summary>
        /// The summaries of the filter by issue date, without their XML.
        /// </summary>
        public List<ResumoNFeConsultaDTO> ListaResumos(FiltroResumosNFesDTO filtro)
        {
            // Whole-day range, so summaries issued on DataFinal's day are included.
            var query = Db.GetTable<ResumoNFeEntity>().Where(r => r.DataDeEmissao >= filtro.DataInicial.Date && r.DataDeEmissao < filtro.DataFinal.Date.AddDays(1));
            // A blank or whitespace-only recipient document means no recipient filter.
            if (!string.IsNullOrWhiteSpace(filtro.CnpjCpfDestinatario))
                query = query.Where(r => r.CnpjCpfDestinatario == filtro.CnpjCpfDestinatario);
            // Keeps only summaries whose manifestation code is 0.
            if (filtro.SomenteSemManifestacao)
                query = query.Where(r => r.CodigoManifestacao == 0);
            // ToList comes before the adapta projection because that method runs in memory, not in
            // SQL.
            return query.OrderBy(r => r.DataDeEmissao).ThenBy(r => r.Id).ToList().Select(r => adapta(r, false)).ToList();
        }

        /// <summary>
        /// The summary with its XML, or null for an unknown id.
        /// </summary>
        public ResumoNFeConsultaDTO ConsultaResumo(int idResumo)
        {
            ResumoNFeEntity resumo = Db.GetTable<ResumoNFeEntity>().Cast<ResumoNFeEntity>().Where(r => r.Id == idResumo).FirstOrDefault();
            return resumo == null ? null : adapta(resumo, true);
        }

        /// <summary>
        /// The emitter document is the CNPJ, or the CPF when the CNPJ is null or empty. An
        /// unrecognised manifestation code gives a null Manifestacao. IsXmlArmazenado is computed
        /// from the XML even when comXml is false, so list rows report stored XML without carrying
        /// it.
        /// </summary>
        private static ResumoNFeConsultaDTO adapta(ResumoNFeEntity r, bool comXml)
        {
            return new ResumoNFeConsultaDTO
            {
                Id = r.Id,
                Nsu = r.Nsu,
                ChaveDeAcesso = r.ChaveDeAcesso,
                CnpjCpfEmitente = string.IsNullOrEmpty(r.Cnpj) ? r.Cpf : r.Cnpj,
                RazaoSocial = r.RazaoSocial,
                InscricaoEstadual = r.InscricaoEstadual,
                NumeroNotaFiscal = r.NumeroNotaFiscal,
                SerieNotaFiscal = r.SerieNotaFiscal,
                NaturezaDaOperacao = r.NaturezaDaOperacao,
                DataDeEmissao = r.DataDeEmissao,
                DataDoRecebimento = r.DataDoRecebimento,
                TipoDeOperacao = r.TipoDeOperacao,
                Valor = r.Valor,
                SituacaoNFe = r.SituacaoNFe,
                CodigoManifestacao = r.CodigoManifestacao,
                Manifestacao = TipoDeManifestacaoDoDestinatarioVO.Tipo(r.CodigoManifestacao)?.Nome,
                CnpjCpfDestinatario = r.CnpjCpfDestinatario,
                InscricaoEstadualDestinatario = r.InscricaoEstadualDestinatario,
                IsXmlArmazenado = !string.IsNullOrWhiteSpace(r.ArquivoXml),
                ArquivoXml = comXml ? r.ArquivoXml : null
            };
        }
    }
}
