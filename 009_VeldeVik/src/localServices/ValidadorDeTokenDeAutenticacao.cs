using DataAccess.Context;
using Domain.Integracao;
using System;

namespace VeldeVik.localServices
{
  public class ValidadorDeTokenDeAutenticacao
  {
    // Runs before any unit of work: the token is what tells which database to open. So
    // Repositorio.TokensDeAutenticacao.Consulta does not use the thread's unit; it looks for the
    // token in each configured database (SelleZa.xml's DatabaseName entries) and answers the one
    // that holds it.
    public string ValidaToken(string token)
    {
      TokenDeAutenticacaoBO tokenExistente = new Repositorio().TokensDeAutenticacao.Consulta(token);

      // A null token is rejected only after the lookup has already run. An unknown token is
      // rejected with the same message.
      if (token == null || tokenExistente == null)
      {
        throw new Exception("Token inválido!");
      }
      return tokenExistente.NomeDoBancoDeDados;
    }
  }
}
