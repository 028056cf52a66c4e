/*
 * Provides the authentication token repository, constructed on the first read of
 * TokensDeAutenticacao and reused afterwards from the tokensDeAutenticacao field.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private TokenDeAutenticacaoRepository tokensDeAutenticacao;

        public ITokenDeAutenticacaoRepository TokensDeAutenticacao
        {
            get
            {
                return tokensDeAutenticacao ?? (tokensDeAutenticacao = new TokenDeAutenticacaoRepository());
            }
        }
    }
}
