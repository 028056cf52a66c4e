using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using Domain.Integracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The integrators' tokens. ValidadorDeTokenDeAutenticacao asks for a token before any unit
    /// of work is open (the token is what tells which database to open), so Consulta does not use
    /// the thread's unit: it looks for the token in each configured database (SelleZa.xml's
    /// DatabaseName entries, in their order), each through a context of its own, and answers the
    /// first database whose TokenDeAutenticacao table holds it. A token found in none gives null.
    /// </summary>
    public class TokenDeAutenticacaoRepository : ITokenDeAutenticacaoRepository
    {
        public TokenDeAutenticacaoBO Consulta(string token)
        {
            foreach (string nomeDoBancoDeDados in AppDataContext.Parameters.DatabaseNames)
            {
                var db = new AppDataContext(nomeDoBancoDeDados);
                var conexao = db.Connection;
                try
                {
                    TokenDeAutenticacaoBO encontrado = (from t in db.GetTable<TokenDeAutenticacaoEntity>()
                                                        where t.Token == token
                                                        select new TokenDeAutenticacaoBO
                                                        {
                                                            Id = t.Id,
                                                            Token = t.Token,
                                                            TimeStamp = t.TimeStamp
                                                        }).FirstOrDefault();
                    if (encontrado != null)
                    {
                        encontrado.NomeDoBancoDeDados = nomeDoBancoDeDados;
                        return encontrado;
                    }
                }
                finally
                {
                    db.Dispose();
                    conexao.Dispose();
                }
            }
            return null;
        }
    }
}
