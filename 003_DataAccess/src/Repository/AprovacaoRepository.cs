/*
 * Reads and writes approval requests, each tied to an operation code and to the id of the record
 * it concerns. Reads go through one query that left-joins the requesting user to fill
 * UsuarioSolicitante; ListaAprovacoesPendentes narrows it to the pending requests of one record.
 * IncluiAprovacao accepts only new requests and hands them to SalvaAprovacao. SalvaAprovacao
 * stages the insert or update for the caller's SubmitChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Constants.VO;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class AprovacaoRepository : RepositoryBase, IAprovacaoRepository
    {
        private IQueryable<AprovacaoBO> QueryAprovacoes
        {
            get
            {
                // This is a left join, so an approval whose requesting user has no row is still
                // returned, with a null Nome, instead of being dropped.
                return from aprovacao in Db.GetTable<AprovacaoEntity>().Cast<AprovacaoEntity>()
                       join solicitante in Db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>() on aprovacao.IdUsuarioSolicitante equals solicitante.Id into solicitantes
                       from solicitante in solicitantes.DefaultIfEmpty()
                       select new AprovacaoBO
                       {
                           Id = aprovacao.Id,
                           CodigoDaOperacao = aprovacao.CodigoDaOperacao,
                           IdOrigem = aprovacao.IdOrigem,
                           IdEmpresa = aprovacao.IdEmpresa,
                           IdUsuarioSolicitante = aprovacao.IdUsuarioSolicitante,
                           DataDaSolicitacao = aprovacao.DataDaSolicitacao,
                           IdUsuarioAvaliador = aprovacao.IdUsuarioAvaliador,
                           DataDaAvaliacao = aprovacao.DataDaAvaliacao,
                           CodigoDaSituacao = aprovacao.CodigoDaSituacao,
                           Dados = aprovacao.Dados,
                           UsuarioSolicitante = new UsuarioBO { Id = aprovacao.IdUsuarioSolicitante, Nome = solicitante.Nome },
                           TimeStamp = aprovacao.TimeStamp
                       };
            }
        }

        public AprovacaoBO ConsultaAprovacao(int idAprovacao)
        {
            // Null when no approval has the id.
            return QueryAprovacoes.Where(a => a.Id == idAprovacao).FirstOrDefault();
        }

        public List<AprovacaoBO> ListaAprovacoesPendentes(int codigoDaOperacao, int idOrigem)
        {
            // Results come in ascending id order; the list is empty when the record has no pending
            // request.
            return QueryAprovacoes.Where(a => a.CodigoDaOperacao == codigoDaOperacao && a.IdOrigem == idOrigem && a.CodigoDaSituacao == SituacaoDeAprovacaoVO.Pendente)
                                  .OrderBy(a => a.Id).ToList();
        }

        public void IncluiAprovacao(AprovacaoBO aprovacao)
        {
            // Keeps an existing approval out of the insert path; SalvaAprovacao on its own would
            // update it.
            if (aprovacao.Id != 0)
                throw new Exception("Aprovação já incluída!");
            SalvaAprovacao(aprovacao);
        }

        public void SalvaAprovacao(AprovacaoBO aprovacao)
        {
            var tabela = Db.GetTable<AprovacaoEntity>();
            AprovacaoEntity entity;
            if (aprovacao.Id == 0)
            {
                entity = new AprovacaoEntity();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<AprovacaoEntity>().Where(a => a.Id == aprovacao.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception("Registro da aprovação não encontrado!");
                // Only updates copy the TimeStamp; a new entity gets none from the business
                // object.
                Copia(aprovacao.TimeStamp, entity.TimeStamp);
            }
            // Every field except Id is overwritten, so a caller updating a row must pass all
            // values, not only the changed ones.
            entity.CodigoDaOperacao = aprovacao.CodigoDaOperacao;
            entity.IdOrigem = aprovacao.IdOrigem;
            entity.IdEmpresa = aprovacao.IdEmpresa;
            entity.IdUsuarioSolicitante = aprovacao.IdUsuarioSolicitante;
            entity.DataDaSolicitacao = aprovacao.DataDaSolicitacao;
            entity.IdUsuarioAvaliador = aprovacao.IdUsuarioAvaliador;
            entity.DataDaAvaliacao = aprovacao.DataDaAvaliacao;
            entity.CodigoDaSituacao = aprovacao.CodigoDaSituacao;
            entity.Dados = aprovacao.Dados;
            // From here on the business object's EntityChanged listens to the entity, for inserts
            // and updates alike.
            entity.PropertyChanged += aprovacao.EntityChanged;
        }
    }
}
