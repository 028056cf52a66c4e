/*
 * Builds the certificate list a user sees: after the permission check it loads the permitted
 * companies, every company by Id, the undeleted certificates and their company links, then joins
 * them in memory. A certificate is kept only when one of its linked companies is permitted, and it
 * then lists all its linked companies, each flagged by permission. The permitted companies are
 * returned too, as the choices for new links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace BusinessObjects.service
{
    public partial class CertificadosDigitaisService
    {
        /// <summary>
        /// The certificates the user can see: those not deleted that are linked to at least one
        /// company he may access, each with all its linked companies (those outside his access
        /// marked as not permitted), and the companies he may link certificates to.
        /// </summary>
        public ListaDeCertificadosDigitaisDTO Lista()
        {
            VerificaPermissao(1352, "consultar certificados digitais");

            var permitidas = listaEmpresasPermitidas();
            var idsPermitidos = new HashSet<int>(permitidas.Select(e => e.Id));
            // Keyed by Id to name the linked companies; a repeated Id would make ToDictionary
            // throw.
            var todasAsEmpresas = listaTodasAsEmpresas().ToDictionary(e => e.Id);

            var certificados = Db.GetTable<CertificadoDigitalEntity>()
                .Where(c => c.DataDeExclusao == null)
                .ToList();
            var idsDosCertificados = certificados.Select(c => c.Id).ToList();
            // A lookup gives an empty sequence for a certificate without links, so such a
            // certificate is filtered out instead of failing.
            var empresasPorCertificado = Db.GetTable<CertificadoDigitalEmpresaEntity>()
                .Where(v => idsDosCertificados.Contains(v.IdCertificadoDigital))
                .ToList()
                .ToLookup(v => v.IdCertificadoDigital, v => v.IdEmpresa);

            // Read once, so every certificate is judged against the same instant; a ValidoAte
            // equal to it already counts as expired.
            var agora = DateTime.Now;
            // Holder name first, then newest expiry first; a linked Id missing from the companies
            // shows its number as name and no CnpjCpf.
            var visiveis = certificados
                .Where(c => empresasPorCertificado[c.Id].Any(idsPermitidos.Contains))
                .OrderBy(c => c.NomeDoTitular).ThenByDescending(c => c.ValidoAte)
                .Select(c => new CertificadoDigitalDTO
                {
                    Id = c.Id,
                    NomeDoTitular = c.NomeDoTitular,
                    CnpjCpfTitular = c.CnpjCpfTitular,
                    Emissor = c.Emissor,
                    NumeroDeSerie = c.NumeroDeSerie,
                    Thumbprint = c.Thumbprint,
                    ValidoDe = c.ValidoDe,
                    ValidoAte = c.ValidoAte,
                    IsVencido = c.ValidoAte <= agora,
                    DataDeInclusao = c.DataDeInclusao,
                    VersaoDoTermoDeCiencia = c.VersaoDoTermoDeCiencia,
                    Empresas = empresasPorCertificado[c.Id]
                        .Distinct()
                        .Select(id => todasAsEmpresas.TryGetValue(id, out var empresa)
                            ? new EmpresaDoCertificadoDigitalDTO { Id = id, Nome = empresa.Nome, CnpjCpf = empresa.CnpjCpf, IsPermitida = idsPermitidos.Contains(id) }
                            : new EmpresaDoCertificadoDigitalDTO { Id = id, Nome = id.ToString(), IsPermitida = idsPermitidos.Contains(id) })
                        .OrderBy(e => e.Nome)
                        .ToList()
                })
                .ToList();

            return new ListaDeCertificadosDigitaisDTO
            {
                Certificados = visiveis,
                Empresas = permitidas
            };
        }
    }
}
