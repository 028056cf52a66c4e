/*
 * Reads e-mail accounts through one shared query that maps each account row to a DTO, password and
 * token included. The two public methods only add a sort or an id filter to that query, and it
 * runs when they materialise it.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ContaDeEmailReader : BasicReader
    {
        private IQueryable<ContaDeEmailDTO> QueryContas
        {
            get
            {
                // Only the query is built here. Each caller gets a fresh query, so the filters and
                // sorts it adds never leak into another call.
                return Db.GetTable<ContaDeEmailEntity>().Cast<ContaDeEmailEntity>().Select(c => new ContaDeEmailDTO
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
                });
            }
        }

        /// <summary>
        /// Every account, by description.
        /// </summary>
        public List<ContaDeEmailDTO> ListaContas()
        {
            return QueryContas.OrderBy(c => c.Descricao).ToList();
        }

        /// <summary>
        /// Returns null when no account has this id.
        /// </summary>
        public ContaDeEmailDTO ConsultaConta(int idConta)
        {
            // The id filter runs in the database, and FirstOrDefault fetches the first match only.
            return QueryContas.Where(c => c.Id == idConta).FirstOrDefault();
        }
    }
}
