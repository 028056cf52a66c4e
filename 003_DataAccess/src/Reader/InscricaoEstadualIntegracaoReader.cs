/*
 * Lists the active state registrations with their company id, number and name as integration
 * records. The query runs only when ListaInscricoesEstaduaisAtivas calls ToList.
 */
using System.Collections.Generic;
using System.Linq;
using Infra.TypeExtension;
using DataAccess.Context;
using Domain.entity;
using Domain.interfaces;
using DataTransfer.DTO;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    public class InscricaoEstadualIntegracaoReader : BasicReader
    {
        IQueryable<InscricaoEstadualIntegracaoDTO> QueryInscricoesEstaduais
        {
            get
            {
                return (from inscricao in Db.GetTable<InscricaoEstadualEntity>()
                        where inscricao.Ativa
                        select new InscricaoEstadualIntegracaoDTO()
                        {
                            IdInscricaoEstadual = inscricao.Id,
                            IdEmpresa = inscricao.IdEmpresa,
                            Numero = inscricao.Numero,
                            Descricao = inscricao.Nome,
                        });
            }
        }

        public List<InscricaoEstadualIntegracaoDTO> ListaInscricoesEstaduaisAtivas()
        {
            return QueryInscricoesEstaduais.ToList();
        }
    }
}
