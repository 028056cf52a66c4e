/*
 * Reads, saves and deletes email accounts that hold SMTP settings. SalvaConta inserts when Id is 0
 * and otherwise requires the row to exist. Writes only change the shared Db context and take
 * effect at its next submit.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class ContaDeEmailRepository : RepositoryBase, IContaDeEmailRepository
    {
        public ContaDeEmailBO ConsultaConta(int idConta)
        {
            // Returns null when no account has this id.
            return Db.GetTable<ContaDeEmailEntity>().Cast<ContaDeEmailEntity>().Where(c => c.Id == idConta).Select(c => new ContaDeEmailBO
            {
                Id = c.Id,
                Descricao = c.Descricao,
                ServidorSMTP = c.ServidorSMTP,
                Porta = c.Porta,
                Dominio = c.Dominio,
                Usuario = c.Usuario,
                Senha = c.Senha,
                IsSslHabilitado = c.IsSslHabilitado,
                Token = c.Token,
                EmailParaResposta = c.EmailParaResposta,
                TimeStamp = c.TimeStamp
            }).FirstOrDefault();
        }

        public void SalvaConta(ContaDeEmailBO conta)
        {
            var tabela = Db.GetTable<ContaDeEmailEntity>();
            ContaDeEmailEntity entity;
            if (conta.Id == 0)
            {
                entity = new ContaDeEmailEntity();
                // The new entity is queued before its fields are set. This works because LINQ to
                // SQL sends the values the entity holds at submit time.
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<ContaDeEmailEntity>().Where(c => c.Id == conta.Id).FirstOrDefault();
                // An unknown id throws before any field of the row is written.
                if (entity == null)
                    throw new Exception("Conta não encontrada!");
                Copia(conta.TimeStamp, entity.TimeStamp);
            }
            // Both paths share the same field copy below. Id and TimeStamp are not assigned here.
            entity.Descricao = conta.Descricao;
            entity.ServidorSMTP = conta.ServidorSMTP;
            entity.Porta = conta.Porta;
            entity.Dominio = conta.Dominio;
            entity.Usuario = conta.Usuario;
            entity.Senha = conta.Senha;
            entity.IsSslHabilitado = conta.IsSslHabilitado;
            entity.Token = conta.Token;
            entity.EmailParaResposta = conta.EmailParaResposta;
            entity.PropertyChanged += conta.EntityChanged;
        }

        /// <summary>
        /// Unlike ContaAReceberRepository.Exclui, this method throws when the id has no row instead
        /// of ignoring it. It only queues the delete.
        /// </summary>
        public void ExcluiConta(int idConta)
        {
            var tabela = Db.GetTable<ContaDeEmailEntity>();
            var entity = tabela.Cast<ContaDeEmailEntity>().Where(c => c.Id == idConta).FirstOrDefault();
            if (entity == null)
                throw new Exception("Conta não encontrada!");
            tabela.DeleteOnSubmit(entity);
        }
    }
}
