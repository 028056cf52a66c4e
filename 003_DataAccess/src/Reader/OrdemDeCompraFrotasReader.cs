using System;
using System.Collections.Generic;
using System.Linq;
using Constants.Constants;
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.DTO.IntegracaoFrotas;

namespace DataAccess.Reader
{
    public class OrdemDeCompraFrotasReader : BasicReader
    {
        private readonly DataAccess.Context.Repositorio repositorio = new DataAccess.Context.Repositorio();

        /// <summary>
        /// The fleet service orders of the companies the user may access that are not invoiced
        /// yet, to link to a purchase: by number ("NUMERO", the exact number) or by description
        /// ("DESCRICAO", containing the argument); by opening date and number.
        /// </summary>
        public List<OrdemDeServicoDTO> ListaOrdensAVincular(string opcaoDeBusca, string argumentoBusca)
        {
            var idsEmpresas = repositorio.Empresas.ListaIdsDasEmpresasPermitidas();
            var argumento = (argumentoBusca ?? string.Empty).Trim();
            var ordens = Db.GetTable<OrdemDeServicoFrotasEntity>()
                           .Where(o => idsEmpresas.Contains(o.IdEmpresa) && (o.Situacao == null || o.Situacao != SituacaoDeOrdemDeServicoFrotas.Faturada));
            switch ((opcaoDeBusca ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "NUMERO":
                    ordens = ordens.Where(o => o.Numero.Trim() == argumento);
                    break;
                case "DESCRICAO":
                    ordens = ordens.Where(o => o.Descricao.Contains(argumento));
                    break;
                default:
                    throw new Exception($"Opção de busca {opcaoDeBusca} inválida!");
            }
            return ordens.OrderBy(o => o.DataDeAbertura).ThenBy(o => o.Numero).Select(o => new OrdemDeServicoDTO
            {
                Id = o.Id,
                IdEmpresa = o.IdEmpresa,
                Numero = o.Numero,
                DataDeAbertura = o.DataDeAbertura,
                DataDeEncerramento = o.DataDeEncerramento,
                Descricao = o.Descricao,
                Situacao = o.Situacao
            }).ToList();
        }
    }
}
